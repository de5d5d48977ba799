/*
 * Watches for finished hero requests and shows the completion window once the game is idle. A
 * pending request id comes either at construction, from the first entry of requests_finalize, or
 * from the model's onRequestCompleted event. momentCame then waits for a non-empty id and an idle
 * moment, and onMomentCame shows the window and clears the id.
 */
using Common;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game;
using GameGUI;
using GameGUI.Windows.Clan;
using UnityEngine;

public class RequestHeroCompleteWaiter : GameModeWatcherInstance
{
    #region FIELDS
    
    private readonly IGUIManager _guiManager;
    private readonly IRequestHeroModel _requestHeroModel;
    private readonly IPlayerState      _playerState;
    
    private string _requestId;
    
    #endregion
    
    #region OVERRIDES

    public override int order
    {
        get
        {
            return 7; 
        }
    }

    public RequestHeroCompleteWaiter(IGameModeWatcher gameModeWatcher, IGUIManager guiManager,
        IRequestHeroModel requestHeroModel, IPlayerState playerState) : base(gameModeWatcher)
    {
        _guiManager = guiManager;
        _requestHeroModel = requestHeroModel;
        _playerState = playerState;
        
        _requestHeroModel.onRequestCompleted += requestCompleted;
        
        // Requests finalized before this watcher existed are queued at once, but only the key
        // returned by first() is taken.
        if (_playerState.state.clan.requests_finalize.Count > 0)
        {
            _requestId = _playerState.state.clan.requests_finalize.first().Key;
            runWhenPossible();
        }
    }
    
    public override void Dispose()
    {
        base.Dispose();
        
        // Unsubscribes the handler added in the constructor.
        _requestHeroModel.onRequestCompleted -= requestCompleted;
    }

    #endregion

    #region METHODS

    public void requestCompleted(string requestId)
    {
        if (_playerState.state.clan.requests_finalize.ContainsKey(requestId))
        {
            var requestData = _playerState.state.clan.requests_finalize[requestId];
            
            // Records already shown are ignored. A new id replaces any pending one, so only the
            // latest is shown.
            if (!requestData.isShow)
            {
                _requestId = requestId;
                runWhenPossible();
            }
        }
    }

    protected override bool needUpdates()
    {
        return true;
    }
    
    protected override bool momentCame()
    {
        return !string.IsNullOrEmpty(_requestId) && _gameModeWatcher.idleMoment();
    }
    
    protected override void onMomentCame()
    {
        RequestHeroPresenter requestPresenter = IoCHelper.instantiate<RequestHeroPresenter>();
        requestPresenter.showRequestCompleteWindow(_requestId);
        
        // Clearing the id makes momentCame false again until another request arrives.
        _requestId = null;
    }
    
    #endregion
}
