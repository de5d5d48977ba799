/*
 * Opens the clan log window, fills its header from the player's clan state and loads the log. The
 * list is filled only after both the member-info event and the clan-info event have arrived since
 * the last load. Each log update from the model repeats the load, and closing the window removes
 * every handler.
 */
using Core;
using Game;
using GameGUI.ListView;
using Server;
using Data;
using Data.GameObjects.Clan;
using GameGUI.Notification;

namespace GameGUI.Windows.Clan
{
  public class ClanLogPresenter
  {
    private const string LogTag = "ClanLogPresenter";
    private readonly ILog _log;
    private readonly IClanLogModel _clanLogModel;
    private readonly IClanModel _clanModel;
    private readonly IGUIManager _guiManager;
    private readonly IServer _server;
    private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
    private readonly ItemsListViewModel<GOClanLog> _clanLogs = new ItemsListViewModel<GOClanLog>();
    private ClanLogWindow _clanLogWindow;
    private bool _isUseresLoaded = false;
    private bool _isClanInfoLoaded = false;

    public ClanLogPresenter(ILog log, IClanLogModel clanLogModel, IGUIManager guiManager, IServer server, IClanModel clanModel)
    {
      _log = log;
      _clanLogModel = clanLogModel;
      _guiManager = guiManager;
      _server = server;
      _clanModel = clanModel;

      // showClanLog creates the window, so it must run before anything uses _clanLogWindow,
      // setFilter included.
      showClanLog();
      _clanLogModel.onClanLogUpdate += refreshLog;
    }

    private void shutdown(IGUIView a)
    {
      _clanLogModel.onClanLogUpdate -= refreshLog;
      _clanLogModel.onUsersInfoLoad -= userInfoLoaded;
      _clanModel.onClanInfoReceived -= clanInfoLoaded;
    }

    public void setFilter(ClanLogFilter filter )
    {
      _clanLogWindow.logFilter = filter;
    }

    private void showClanLog()
    {
      _clanLogWindow = _guiManager.loadWindow<ClanLogWindow>();
      setClanData();
      _clanLogWindow.show();
      _clanLogWindow.onClosing += shutdown;
      refreshLog();
    }

    private void refreshLog()
    {
        // Clearing both flags makes each load wait for fresh events; removing each handler before
        // adding it keeps repeated refreshes from subscribing twice.
        _clanLogWindow.loadingActive = true;
        _isUseresLoaded = false;
        _isClanInfoLoaded = false;
        _clanLogModel.onUsersInfoLoad -= userInfoLoaded;
        _clanLogModel.onUsersInfoLoad += userInfoLoaded;
        _clanModel.onClanInfoReceived -= clanInfoLoaded;
        _clanModel.onClanInfoReceived += clanInfoLoaded;

        _clanLogModel.loadClanLog();
    }

    private void userInfoLoaded()
    {
        _isUseresLoaded = true;
        logInfoLoaded();
    }
    private void clanInfoLoaded()
    {
        _isClanInfoLoaded = true;
        logInfoLoaded();
    }
    /// <summary>
    /// Runs on each event but fills the list only when both flags are set; the handlers stay
    /// subscribed, so later events of either kind fill it again.
    /// </summary>
    private void logInfoLoaded()
    {
        if(_isUseresLoaded && _isClanInfoLoaded)
        {
            _clanLogWindow.loadingActive = false;
            // The same _clanLogs view model is reused on every fill.
            _clanLogWindow.setLogList(_clanLogModel.getMyClanLog(), _clanLogs);
        }
    }

    private void setClanData()
    {
      GOClan clanInfo = _playerState.instance.state.clan;
      int online = ClanGOHelper.onlineUsersCount;
      _clanLogWindow.setClanData(clanInfo.id, clanInfo.info, clanInfo.members.Count, online);
    }
  }
}
