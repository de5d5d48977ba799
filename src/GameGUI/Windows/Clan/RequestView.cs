/*
 * A list view of clan join requests that builds each row from a prefab and sends a row's accept or
 * deny up through onStatusChange, then closes the open context menu. setDataSource also shows a
 * placeholder when there are no requests.
 */
using Data.GameObjects.Clan;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
    public class RequestView : UserView<RequestElement, GOClanRequest> {
        public event Action<string, bool> onStatusChange;

        [SerializeField] private RequestElement _requestItemPrefab;
        [SerializeField] private GameObject _requestEmpty;

        public override ICarouselItem<GOClanRequest> Create(RectTransform parent)
        {
            RequestElement item = _requestItemPrefab.gameObject.InstantiateInParent<RequestElement>(parent);
            item.SetEnvironment(activateContext, deactivateLastContext);

            item.onStatusChangeClick += (id, isAccept) =>
                {
                    if (onStatusChange != null)
                    {
                        onStatusChange(id, isAccept);
                    }
                    deactivateLastContext();
                };
            userElements.Add(item);
            return item;
        }

        /// <summary>
        /// Hides the base method of the same name; expects a non-null list and updates the
        /// placeholder before handing the list to the base view.
        /// </summary>
        public void setDataSource(List<GOClanRequest> dataSource)
        {
            _requestEmpty.SetActive(dataSource.Count == 0);
            base.setDataSource(dataSource);
        }
    }
}
