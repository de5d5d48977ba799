/*
 * Runs the hero request flow through three windows. showRequestWindow lists the heroes from
 * getHeroToRequests, sorted by rarity, faction and id, and starts a request when one is picked.
 * showRequestCompleteWindow marks a finished request as shown and displays it, with a link to
 * showDonatorWindow, which lists either the completed request's donors or the player's own donors.
 */
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game;
using GameGUI;
using GameGUI.Windows.Clan;
using GameGUI.Windows.Chat;
using JetBrains.Annotations;
using Server;
using UnityEngine;
using System;
using System.Collections.Generic;

public class RequestHeroPresenter
{
    #region Fields

    private const string LogTag = "RequestHeroPresenter";

    private const string DefaultChatRoom = "dev:dev";

    private readonly ILog _log;

    private readonly IGUIManager _guiManager;

    private readonly IRequestHeroModel _requestModel;

    private readonly IServer _server;

    private GameGUI.Windows.Chat.RequestHeroWindow _requestWindow;
    private RequestHeroCompleteWindow              _requestFinishedWindow;
    private RequestHeroCompleteWindow              _requestComplete;
    private GameGUI.Windows.Chat.DonatorsWindow    _donatorsWindow;

    private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();

    #endregion

    #region Behaviour

    public RequestHeroPresenter(ILog log, IGUIManager guiManager, IServer server, IRequestHeroModel requestModel)
    {
        _log = log;
        _guiManager = guiManager;
        _server = server;
        _requestModel = requestModel;
    }

    public void shutDown(IGUIView view)
    {
    }

    #endregion

    #region METHODS

    public void showRequestWindow()
    {
        _requestWindow = _guiManager.loadWindow<RequestHeroWindow>();
        
        _requestWindow.show();
        var heroes = _requestModel.getHeroToRequests();
        
        // The list is sorted in place with the comparator below before the carousel is filled.
        heroes.Sort(compareActivatableRarityFactionIdent);

        _requestWindow.writeRequestList(heroes);
        _requestWindow.onRequestHeroCLick += requestCard;
        _requestWindow.onClosing += shutDown;
    }

    public void showRequestCompleteWindow(string requestId)
    {
        _requestComplete = _guiManager.loadWindow<RequestHeroCompleteWindow>();

        var 
        requestData = _requestModel.getRequestCompleteDataById(requestId);
        // The record is marked shown before display; RequestHeroCompleteWaiter only schedules
        // records whose isShow is false.
        requestData.isShow = true;
        _requestComplete.show(requestData);
        // The hero is looked up in the player's state by the request's hero id to build the card.
        _requestComplete.setRequestCard(_playerState.instance.state.heroes.by_id[requestData.hero]);
        _requestComplete.onShowDonators += () => { showDonatorWindow(requestId, true);};
    }

    public void showDonatorWindow(string requestId, bool isComplete = false)
    {
        _donatorsWindow = _guiManager.loadWindow<DonatorsWindow>();
        _donatorsWindow.show();

        var requestDataSource = new List<GODonatorsInfo>();
        // isComplete is true when called from the completion window, which reads the completed
        // request's donors; false reads getMyDonators.
        requestDataSource = isComplete ? _requestModel.getCompleteDonators(requestId) : _requestModel.getMyDonators(requestId);
        _donatorsWindow.setDonatorsDataSource(requestDataSource);
    }

    private void requestCard(string id)
    {
        // The model starts the request for the picked hero id, and then the selection window
        // closes.
        _requestModel.initRequest(id);
        _requestWindow.close();
    }

    private int compareActivatableRarityFactionIdent(PlayerHero first, PlayerHero second)
    {
        // Delegates to GOUtils, passing the rarity, faction and id of both heroes.
        return GOUtils.compareRarityFactionIdent(first.goHero.Rarity, second.goHero.Rarity, first.goHero.Faction, second.goHero.Faction, first.id, second.id);
    }

    #endregion
}
