/*
 * A list and carousel row that shows one clan's meta data: avatar, name, member count, score and
 * league, on a background tinted by whether it is the player's clan. Init routes through SetData,
 * which is the only place the view is refreshed.
 */
using System;
using Controls;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using GameGUI;
using GameGUI.Widgets;
using UnityEngine;
using UnityEngine.UI;

public class ClanElement : ListViewItem<GOClanMeta>, ICarouselItem<GOClanMeta>, IDisposable
{
    #region FIELDS

    [SerializeField]
    protected GUILocalized guiLocalized;

    [SerializeField]
    private Image elementBack;
    
    [SerializeField]
    private ClanInfoView clanInfo;

    [SerializeField]
    private Text clanRaiting;
    
    [SerializeField]
    private Button _ratingIcon;
    
    protected LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

    public GOClanMeta Data { get; set; }

    public RectTransform Rect
    {
        get { return transform as RectTransform; }
    }

    #endregion

    #region METHODS

    public void Init(GOClanMeta data)
    {
        SetData(data);
    }

    public override void SetData(GOClanMeta data)
    {
        Data = data;
        
        // With no rating icon assigned, only Data is stored and none of the widgets are updated.
        if (_ratingIcon == null)
            return;
        
        // Listeners are cleared first so that a reused row opens the tooltip once per click, not
        // once per earlier SetData call.
        _ratingIcon.onClick.RemoveAllListeners();
        _ratingIcon.onClick.AddListener(()=> {Tooltip.show("clan_rating", _ratingIcon);});
        
        clanInfo.update(data.id.ToString(), data.name, data.avatar, data.user_count, false);
        clanRaiting.text = data.score.ToString();
        elementBack.color = data.isPlayerClan ? GUIConstant.PlayerClanColor : GUIConstant.OtherOurClanColor;
        clanInfo.setLeagueInfo(data.league);
    }

    public void Clear()
    {
    }

    public void Dispose()
    {
    }

    #endregion
}
