/*
 * Carousel view of clan candidates. It creates CandidateElements, passes its context-menu
 * callbacks to them, and raises their invite clicks again as onInviteUser.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.GameObjects.Clan;
using GameGUI.Carousel;
using GameGUI.Widgets;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    using Platform;

    public class CandidatesView : UserView<CandidateElement, GOClanCandidates>
    {
        #region FIELDS

        [SerializeField] private CandidateElement _candidateItemPrefab;
        
        [SerializeField] private GameObject _candidateEmpty;
        
        public event Action<string> onInviteUser;

        #endregion
    
        #region OVERRIDES

        public override ICarouselItem<GOClanCandidates> Create(RectTransform parent)
        {

            CandidateElement candidateElement = _candidateItemPrefab.gameObject.InstantiateInParent<CandidateElement>(parent, false);
            candidateElement.SetEnvironment(activateContext, deactivateLastContext);

            // After the invite is forwarded, deactivateLastContext closes the open context menu.
            candidateElement.onInviteClick += (id) =>
            {
                onInviteUser?.Invoke(id);
                deactivateLastContext();
            };
            // The element is kept in userElements so that user updates from the base view can
            // reach it.
            userElements.Add(candidateElement);

            return candidateElement;
        }

        public void setDataSource(List<GOClanCandidates> dataSource)
        {
            // The empty placeholder is toggled before the base class binds the data, and an empty
            // list shows it.
            _candidateEmpty.SetActive(dataSource.Count == 0);
            base.setDataSource(dataSource);
        }

        #endregion
    }
}
