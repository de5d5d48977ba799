/*
 * Drives the tournament windows from the player's tournament state. On construction it subscribes
 * to tournament and hero-collection changes, picks the current tournament, and shows the info
 * window for an Active tournament, the preview window for any other status, or an error when
 * nothing can be shown. Each later tournament change rebuilds the wrapper and, while a window is
 * visible, swaps or refreshes the windows through updateWindows. Closing either window runs
 * shutdown, which undoes the subscriptions, cancels the scheduled preliminary-end task, clears
 * new-tournament notifications and stores the player's place and the active tournament id in the
 * model.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.GameObjects.Tournament;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.PvP.Tournaments;
using Game.Requirements;
using GameGUI.Notification;
using GameGUI.Windows.HeroCollection;
using GameGUI.Windows.Tournament;
using Platform;
using Server;

namespace GameGUI.Windows.Tournament
{
    public class TournamentPresenter
    {
        private const string LogTag = "TournamentPresenter";
        private readonly ILog _log;

        private readonly IScheduler _scheduler;
        private readonly IServerTime _serverTime;
        private readonly IGUIManager _guiManager;
        private readonly IPlayerState _playerState;
        private readonly IHeroCollectionModel _heroCollectionModel;
        private readonly IGUINotificationAggregator _notificationAggregator;
        private readonly ISimpleLibrary<TournamentTemplate> _tournamentsLibrary;

        private ITournamentPreviewWindow _previewWindow;
        private ITournamentInfoWindow _infoWindow;

        private ITournamentModel _model;

        private TournamentWrapper _wrapper;

        /// <summary>
        /// Scheduler task that switches an Available tournament to PreliminaryEnd;
        /// setPreliminaryEnd replaces it and shutdown removes it.
        /// </summary>
        private ISchedulerTask _preliminaryEnd;

        public TournamentPresenter(ILog _log, IScheduler _scheduler, IServerTime _serverTime,
                                   IGUIManager _guiManager, IPlayerState _playerState, IHeroCollectionModel _heroCollectionModel,
                                   IGUINotificationAggregator _notificationAggregator, ISimpleLibrary<TournamentTemplate> _tournamentsLibrary,
                                   ITournamentModel _model)
        {
            this._log = _log;
            this._scheduler = _scheduler;
            this._serverTime = _serverTime;
            this._guiManager = _guiManager;
            this._playerState = _playerState;
            this._notificationAggregator = _notificationAggregator;
            this._heroCollectionModel = _heroCollectionModel;
            this._tournamentsLibrary = _tournamentsLibrary;

            this._model = _model;

            _model.onTournamentChange += update;
            _heroCollectionModel.onHeroUpdated += updateCollectionWeight;
            // No window is loaded yet, so update only fills _wrapper here; if nothing is found it
            // calls shutdown, which drops the two handlers just added before the error box is
            // shown.
            update();

            if (_wrapper != null)
            {
                if (_wrapper.status == TournamentStatus.Active) loadInfo().show();
                else loadPreview().show();
            }
            else MessageBoxWindow.showError("message/tournaments_unavailable");
        }

        /// <summary>
        /// The argument is ignored; the signature matches the windows' onClosed event, and update
        /// also calls it with null.
        /// </summary>
        private void shutdown(IGUIView _)
        {
            _model.onTournamentChange -= update;
            _heroCollectionModel.onHeroUpdated -= updateCollectionWeight;

            _scheduler.remove(_preliminaryEnd);

            _notificationAggregator.removeNotifications(NotificationType.TournamentNew);

            // Storing the player's current place lets wrapUsers compare it with the new place the
            // next time the tournament is shown.
            if (_wrapper != null && _wrapper.status == TournamentStatus.Active)
            {
                GOTournamentUser user = _wrapper.data.userById(_playerState.id);
                if (user != null) _model.place(_wrapper.id, user.place);
            }

            // The saved id comes from a fresh search of the player state, not from _wrapper, so a
            // Finished wrapper still saves the Active tournament if one exists, or null if none
            // does.
            TournamentWrapper wrapper = findTournament(_playerState.state.tournaments, TournamentStatus.Active);
            if (wrapper != null) _model.save(new[]{wrapper.id});
            else _model.save(null);
        }

        #region UPDATES

        /// <summary>
        /// Three outcomes: a tournament is found (refresh windows only if one is visible), none is
        /// found but a Disabled one exists while a window is visible (keep the windows and wait for
        /// the next change), or nothing usable remains (tear down).
        /// </summary>
        private void update()
        {
            _wrapper = getCurrentTournament(_playerState.state.tournaments);

            bool wasShowing = (_previewWindow != null && _previewWindow.isLoaded() && _previewWindow.isShowed) ||
                              (_infoWindow != null && _infoWindow.isLoaded() && _infoWindow.isShowed);

            if (_wrapper != null)
            {
                if (wasShowing) updateWindows();
            }
            else if (wasShowing && findTournament(_playerState.state.tournaments, TournamentStatus.Disabled) != null)
            {
                _log.LogError(LogTag, "waiting for server would be ready...");
            }
            else
            {
                _log.LogError(LogTag, "no viewable tournaments found");
                shutdown(null);
            }
        }

        /// <summary>
        /// The changed heroes are not used; only the aggregated collection weight is pushed to the
        /// preview window.
        /// </summary>
        private void updateCollectionWeight(PlayerHero from, PlayerHero to)
        {
            if (_previewWindow.isLoaded()) _previewWindow.updateCollectionWeight(_heroCollectionModel.collectionWeight);
        }

        /// <summary>
        /// Called directly from update and as the onShow handler of both windows; in the second
        /// case openingWindow is the window being shown.
        /// </summary>
        private void updateWindows(IGUIDialog openingWindow = null)
        {
            IGUIDialog shouldOpen = _wrapper.status == TournamentStatus.Active ? (IGUIDialog) _infoWindow : _previewWindow;
            IGUIDialog shouldClosed = _wrapper.status == TournamentStatus.Active ? (IGUIDialog)_previewWindow : _infoWindow;

            bool showed = shouldClosed.isLoaded();
            if (shouldClosed.isLoaded())
            {
                // Detaching shutdown first keeps this close from tearing down the whole presenter
                // when the window is only being swapped.
                shouldClosed.onClosed -= shutdown;
                shouldClosed.close(true, false);
            }

            if (!shouldOpen.isLoaded())
                shouldOpen = _wrapper.status == TournamentStatus.Active ? loadInfo() : loadPreview();

            if (_wrapper.status == TournamentStatus.Active) _infoWindow.update(_wrapper);
            else
            {
                _previewWindow.update(_wrapper);
                _previewWindow.updateCollectionWeight(_heroCollectionModel.collectionWeight);
            }

            // Skipping openingWindow avoids calling show on a window from inside its own onShow
            // event.
            if (shouldOpen != openingWindow  && shouldOpen != shouldClosed) shouldOpen.show();
        }

        #endregion

        #region LOAD

        /// <summary>
        /// Enter goes straight to the model; claim goes to the model with a callback that shows the
        /// reward animation starting at the claim button.
        /// </summary>
        private IGUIDialog loadPreview()
        {
            _previewWindow = _guiManager.loadWindow<TournamentPreviewWindow>();
            _previewWindow.onEnter += _model.enter;

            System.Action<RecompenseHelper> finallyCallback =
                recompense => RewardBlender.load().showUI(_previewWindow.claimButtonPosition, recompense);

            _previewWindow.onClaim += id => _model.claim(id, finallyCallback);
            _previewWindow.onShow += updateWindows;
            _previewWindow.onClosed += shutdown;

            return _previewWindow;
        }

        private IGUIDialog loadInfo()
        {
            _infoWindow = _guiManager.loadWindow<TournamentInfoWindow>();
            _infoWindow.onAttack += onAttackUser;
            _infoWindow.onShow += updateWindows;
            _infoWindow.onClosed += shutdown;

            return _infoWindow;
        }

        #endregion

        #region DATA

        /// <summary>
        /// Priority is Finished, then Active, then Available, so an unclaimed finished tournament
        /// is shown before a running one. Getting an Available wrapper also schedules its
        /// preliminary end, and getting an Active one builds its user list.
        /// </summary>
        private TournamentWrapper getCurrentTournament(GOTournaments tournaments)
        {
            if (tournaments.available == null || tournaments.available.Count == 0) return null;

            TournamentWrapper wrapper = findTournament(tournaments, TournamentStatus.Finished)
                                        ?? findTournament(tournaments, TournamentStatus.Active)
                                        ?? findTournament(tournaments, TournamentStatus.Available);

            if (wrapper == null || wrapper.data == null || wrapper.template == null) return null;

            wrapper.status = wrapper.data.statused();

            if (wrapper.status == TournamentStatus.Available) setPreliminaryEnd(wrapper, ref _preliminaryEnd);
            else if (wrapper.status == TournamentStatus.Active) wrapUsers(wrapper);

            return wrapper;
        }

        /// <summary>
        /// Returns the first entry in dictionary enumeration order whose status matches and whose
        /// template type is "place"; other template types are skipped.
        /// </summary>
        private TournamentWrapper findTournament(GOTournaments tournaments, TournamentStatus status)
        {
            if (tournaments == null || tournaments.available == null) return null;

            foreach (KeyValuePair<string, GOTournamentData> pair in tournaments.available)
            {
                GOTournamentData data = pair.Value;
                if (data.statused() != status) continue;

                string id = pair.Key;
                TournamentTemplate template = _tournamentsLibrary.itemById(data.ident);
                if (template.type != "place") continue;

                return new TournamentWrapper(id, data, template);
            }

            return null;
        }

        /// <summary>
        /// If the player state no longer marks the tournament active, the info window closes with a
        /// message; otherwise a PvP mediator is created through the IoC container with the
        /// tournament id, opponent id and template ident, with the replay button turned off.
        /// </summary>
        private void onAttackUser(string id)
        {
            if (!_playerState.state.tournaments.tournamentActive(_wrapper.id))
            {
                _infoWindow.close(true, true);
                MessageBoxWindow.showMessage("pvp/tournament/message/over_message");
            }
            else
            {
                var guiPresenter = IoCUtility.instantiateWithDependencies<GUIPVPMediator>(TheGame.ioc,
                                                                                          _wrapper.id, id, _wrapper.data.ident, 
                    new BattleFlowParameters { isReplayButtonAvailable = false });
            }
        }

        /// <summary>
        /// The delay is in seconds until 300 seconds before timeEnd. Example: timeEnd 10000 and now
        /// 9500 give 200, scheduled as 200000 ms; now 9800 gives -100, so the status changes at
        /// once and nothing is scheduled.
        /// </summary>
        private void setPreliminaryEnd(TournamentWrapper wrapper, ref ISchedulerTask current)
        {
            int delay = (int)(wrapper.timeEnd - _serverTime.nowTimestamp - 300L);
            if (delay < 0)
            {
                wrapper.status = TournamentStatus.PreliminaryEnd;
                return;
            }

            // Only one pending task is kept; the old one is removed before the ref field is
            // overwritten.
            if (current != null) _scheduler.remove(current);

            current = _scheduler.schedule(delay * 1000, x =>
                                                        {
                                                            wrapper.status = TournamentStatus.PreliminaryEnd;

                                                            if (_previewWindow.isLoaded()) _previewWindow.update(wrapper);
                                                        });
        }

        /// <summary>
        /// The model's stored place for this tournament is compared with the player's place in the
        /// current data. Example: current place 3 against stored 5 gives a negative delta; the
        /// delta is null when no place is stored or the player is not in the list.
        /// </summary>
        private void wrapUsers(TournamentWrapper wrapper)
        {
            string id = _playerState.id;

            GOTournamentUser userOld = wrapper.data.userById(id);
            int? movement = _model.place(wrapper.id);
            int? delta = movement.HasValue && userOld != null ? userOld.place.CompareTo(movement.Value) : (int?) null;

            wrapper.users = wrapper.data.usersWrapped(id, delta);
        }

        #endregion
    }
}
