/*
 * Carousel view of the donors to a hero request. It creates one DonatorsElement per slot, gives
 * each the current player's id, and shows a placeholder when the list is empty. User info that
 * arrives later goes to the element whose user_id matches.
 */
using System.Collections.Generic;
using GameGUI;
using GameGUI.Windows.Clan;
using Data;
using Data.GameObjects;
using Game;
using Data.GameObjects.Clan;
using UnityEngine;

public class DonatorView : UserView<DonatorsElement, GODonatorsInfo>
{
    #region FIELDS

    [SerializeField] private GameObject     _donatorsEmpty;
    [SerializeField] private DonatorsElement _donatorItemPrefab;

    private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();

    #endregion
    #region CTOR

    public DonatorView()
    {
    }

    #endregion

    #region OVERRIDES

    public override ICarouselItem<GODonatorsInfo> Create(RectTransform parent)
    {
        // Each new element is added to userElements so that setUpdateUsers can find it later.
        var requestElement = _donatorItemPrefab.gameObject.InstantiateInParent<DonatorsElement>(parent, false);
        requestElement.playerId = _playerState.instance.id;

        userElements.Add(requestElement);

        return requestElement;
    }

    public void setDataSource(List<GODonatorsInfo> dataSource)
    {
        _donatorsEmpty.SetActive(dataSource.Count == 0);
        base.setDataSource(dataSource);
    }

    protected override void setUpdateUsers(string userId, GOUserInfo userInfo)
    {
        // Find returns the first element with this id; when no element has it, the update is
        // dropped.
        DonatorsElement targetUser = userElements.Find(x => x.user_id == userId);
        if (targetUser != null)
        {
            targetUser.setUserInfo(userId, userInfo);
        }
    }
    #endregion
}
