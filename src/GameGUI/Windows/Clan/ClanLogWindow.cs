/*
 * Clan log dialog with a clan-info header, a filter dropdown and a list of log rows. setLogList
 * loads the full log into the view model, and changeLogsData narrows it with a predicate for the
 * current filter. Changing logFilter repeats that narrowing once a model exists. Each row is bound
 * through onSetData, which hands the current filter to the row before its data.
 */
using Common;
using Core;
using Game;
using GameGUI.ListView;
using GameGUI.Panels.Transition;
using Data.GameObjects.Clan;
using GameGUI.Notification;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
  public class ClanLogWindow : GUIDialog, IPointerClickHandler
  {
    [SerializeField]
    private ClanInfoView _clanInfo;

    [SerializeField]
    private ItemsListView _logs;

    [SerializeField]
    private GameObject _empty;

    [SerializeField]
    private ButtonExtended _mainBtn;

    [SerializeField]
    private Text _mainTxt;

    [SerializeField]
    private RectTransform _icon;

    [SerializeField]
    private GameObject _filterItems;

    [SerializeField]
    private GUILocalized _guiLocalized;

    [SerializeField]
    private TransitionSubbutton[] _filterBtns;

    /// <summary>
    /// Indexed by the filter's integer value in the logFilter setter to pick the dropdown label
    /// key.
    /// </summary>
    private List<string> filterNames = new List<string> { "log_stash", "log_rating", "log_members" };

    private List<GOClanLog> clanLogList = new List<GOClanLog>();

    private ClanLogFilter _logFilter;
    private ItemsListViewModel<GOClanLog> _logViewModel;

    protected override void Awake()
    {
        base.Awake();
        // The filter is copied into each row before SetData because ClanLogElement chooses its
        // layout from it.
        _logs.onSetData = (data, obj) =>
        {
            GOClanLog itemData = data as GOClanLog;
            ClanLogElement clanMembersObj = obj.GetComponent<ClanLogElement>();
            clanMembersObj.logFilter = _logFilter;
            clanMembersObj.SetData(itemData);
            clanMembersObj.gameObject.SetActive(true);
        };

        _mainBtn.onClick.AddListener(() => {
            _filterItems.SetActive(!_filterItems.activeSelf);
        });

        foreach (var button in _filterBtns) {
            button.changeSelected(false);
            button.initMonoChromeEffect();
        }
    }

    /// <summary>
    /// Any click that reaches the window closes an open dropdown.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_filterItems.activeSelf)
        {
            _filterItems.gameObject.SetActive(false);
        }
    }

    public ClanLogFilter logFilter
    {
       set {
            _guiLocalized.translate(filterNames[(int)value], _mainTxt);
            _logFilter = value;

            // Until setLogList supplies a model, the setter only stores the filter and label;
            // filtering happens when the data arrives.
            if (_logViewModel != null)
            {
                changeLogsData();
            }
        }
    }

    /// <summary>
    /// Used by the filter buttons: the int is cast straight to ClanLogFilter, then the dropdown
    /// closes.
    /// </summary>
    public void filterChange(int index)
    {
        logFilter = (ClanLogFilter)index;
        _filterItems.SetActive(false);
    }



    public void setClanData(string clanId, GOInnerClanInfo clanDataInfo, int clanMembers, int online = -1)
    {
       _clanInfo.update(clanId, clanDataInfo.name, clanDataInfo.avatar, -1, false);

       _clanInfo.updateMembersCount(clanMembers, online);
    }

    public void setLogsModel(ItemsListViewModel<GOClanLog> logs)
    {
        _empty.SetActive(logs.count == 0);

        _logs.viewModel = logs;
    }

    public void setLogList(List<GOClanLog> logs, ItemsListViewModel<GOClanLog> logViewModel)
    {
        clanLogList = logs;

        // replace loads every entry before filtering, so later filter switches work on the full
        // list.
        logViewModel.replace(logs);
        _logViewModel = logViewModel;
        changeLogsData();
    }

    public void changeLogsData()
    {
        if (_logViewModel != null)
        {
            _logs.scrollOnStart();
            // The stash filter covers the event filter's types plus salary and war_start; a filter
            // value not listed here makes no filter call.
            switch (_logFilter)
            {
                case ClanLogFilter.clan_event_log:
                    _logViewModel.filter(x => x.type == ClanLogType.boss || x.type == ClanLogType.war_finish || x.type == ClanLogType.@event);
                    break;
                case ClanLogFilter.clan_stash_log:
                    _logViewModel.filter(x => x.type == ClanLogType.boss || x.type == ClanLogType.war_finish || x.type == ClanLogType.salary || x.type == ClanLogType.war_start || x.type == ClanLogType.@event);
                    break;
                case ClanLogFilter.clan_member:
                    _logViewModel.filter(x => x.type == ClanLogType.join || x.type == ClanLogType.kick || x.type == ClanLogType.leave || x.type == ClanLogType.promote || x.type == ClanLogType.reduce);
                    break;

            }
            _logViewModel.refresh(false);
            setLogsModel(_logViewModel);
        }
    }
  }
}
