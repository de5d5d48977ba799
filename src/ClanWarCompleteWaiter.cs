/*
 * Waits for a clan war end, then shows the war result once the game is idle and fresh data has
 * arrived. warEnd stores the war id and asks the base watcher to run. momentCame passes only while
 * an id is stored and the game mode reports an idle moment. onMomentCame then starts two requests,
 * clan data and user profiles, and counts down as each reports back. When both have answered, it
 * unsubscribes and starts a coroutine that clears the stored id, waits five frames and opens
 * ClanWarEndPresenter for that war.
 */
using System.Collections;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Game;
using Game.Clan.ClanWar;
using GameGUI;
using GameGUI.Windows;

public class ClanWarCompleteWaiter : GameModeWatcherInstance
{
    private readonly IGUIManager _guiManager;
    private readonly IPlayerState _playerState;
    private readonly IClanWarModel _clanWarModel;

    /// <summary>
    /// Number of data callbacks still awaited; a value above zero means a fetch is already running.
    /// </summary>
    private int _clanWarStartCounter;
    private string _endWarId = string.Empty;

    public ClanWarCompleteWaiter(IGameModeWatcher gameModeWatcher, IGUIManager guiManager, IClanWarModel clanWarModel, IPlayerState playerState) : base(gameModeWatcher)
    {
        _guiManager = guiManager;
        _clanWarModel = clanWarModel;
        _playerState = playerState;

        // The matching unsubscribe is in Dispose.
        _clanWarModel.onClanWarEnd += warEnd;
    }

    public override int order => 4;

    public override void Dispose()
    {
        base.Dispose();
        _clanWarModel.onClanWarEnd -= warEnd;
    }

    public void warEnd(string endWarId)
    {
        _endWarId = endWarId;
        runWhenPossible();
    }

    protected override bool needUpdates()
    {
        return true;
    }

    protected override bool momentCame()
    {
        return !string.IsNullOrEmpty(_endWarId) && _gameModeWatcher.idleMoment();
    }

    protected override void onMomentCame()
    {
        var model = TheGame.ioc.getClass<IClanWarModel>();
        // Blocks a second fetch while the first is still counting down.
        if(_clanWarStartCounter > 0) return;

        // Two, because clanWarDataReceived is called by both the onClanDataReceived event and the
        // getUsers callback.
        _clanWarStartCounter = 2;

        // Removes before adding so the handler is never attached twice.
        model.onClanDataReceived -= clanWarDataReceived;
        model.onClanDataReceived += clanWarDataReceived;
        var playersData = model.getPlayersData();
        var usersForGet = new List<string>(playersData.Keys);
        model.getClanData();
        TheGame.ioc.getClass<IUsersLibrary>().getUsers(usersForGet.ToArray(), clanWarDataReceived);
    }

    private void clanWarDataReceived()
    {
        _clanWarStartCounter--;

        // Example: the first reply takes the counter from 2 to 1 and stops here; the second takes
        // it to 0 and continues.
        if (_clanWarStartCounter != 0) return;
        
        var model = TheGame.ioc.getClass<IClanWarModel>();
        model.onClanDataReceived -= clanWarDataReceived;
        TheGame.ioc.getClass<IHomeThreadHelper>().executeCoroutine(showWarEnd());
    }

    private IEnumerator showWarEnd()
    {
        string endWarId = _endWarId;
        // Clearing the id makes momentCame false again, so the same war is not shown twice.
        _endWarId = string.Empty;
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        ClanWarEndPresenter warEndPresenter = Core.IoCHelper.instantiate<ClanWarEndPresenter>();
        warEndPresenter.init(endWarId);
    }
}
