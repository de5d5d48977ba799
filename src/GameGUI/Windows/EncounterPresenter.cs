/*
 * Drives the encounter window for one map encounter: loads EncounterWindow, fills it, and reacts
 * to attack and close. The MapObjectEncounter overload maps the encounter state to data for the
 * full init, then adds lock text and, while the encounter is on cooldown, listens for map object
 * updates. When the window closes, the listener is removed, and either onNext or the
 * "interact_with_zoomed_stop" event fires. If the map updates this encounter while its window is
 * open, the window is closed and the encounter is handed back to RegionPresenter.
 */
using System;
using Data;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Mission;
using static Game.SceneObjects;
using Core;
using Game.MapObjects;
using Game.MapObjects.Data;
using GameGUI.Windows.Encounter;

namespace GameGUI.Windows {
    public class EncounterPresenter: IGUIMediatorState {
        private readonly IMapObjectAggregator _mapObjectAggregator;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly ILocalization _localization;
        private readonly IGUIManager _guiManager;
        private readonly Server.IServerTime _serverTime;

        private IEncounterView _view;
        private bool _isAttacking;
        private string _encounterId;
        
        public event Action onNext;

        public EncounterPresenter(IMapObjectAggregator mapObjectAggregator, IEventDispatcher eventDispatcher,
                                  ILocalization localization, IGUIManager guiManager, Server.IServerTime serverTime) {
            _mapObjectAggregator = mapObjectAggregator;
            _eventDispatcher = eventDispatcher;
            _localization = localization;
            _guiManager = guiManager;
            _serverTime = serverTime;
        }

        /// <summary>
        /// Cooldown and Locked states show placeholder heroes and differ in their lock text and
        /// reason. Finished passes only progress, so enemies are null and the fight button is
        /// hidden. Any other state throws ArgumentOutOfRangeException.
        /// </summary>
        public void init(MapObjectEncounter data) {
            switch (data.state) {
                case MapObjectEncounter.State.OnCooldown:
                    init(data.id, GOHeroUnknown.getThree(), null, null, null);
                    _view.lockMe(_localization.localizedOrKey("dialog/general/button/restarting"), LockReason.Temporary);
                    _view.setCooldownTimer(data.cooldownRemaining(), data.cooldownDuration);
                    // Subscribed only on cooldown, so the window can react when the map object
                    // changes; onClosing removes the subscription.
                    _mapObjectAggregator.onObjectUpdated += onMapObjectUpdated;
                    break;
                case MapObjectEncounter.State.Locked:
                    init(data.id, GOHeroUnknown.getThree(), null, null, null);
                    _view.lockMe(_localization.localizedOrKey("dialog/general/button/unlock_story"), LockReason.Requirement);
                    break;
                case MapObjectEncounter.State.Finished:
                    var id = data.id;
                    var progress = new Progress() { current = data.finishedEpisodes, max = data.episodesCount };
                    init(id, null, progress, null, null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each call loads a window and subscribes to it, replacing _view. The fight button is
        /// shown only for a non-empty enemies array.
        /// </summary>
        public void init(string encounterId, GOHero[] enemies, Progress progress, RecompenseHelper rewards, SideEncounterCooldownInfo cooldownInfo, bool? isMain = null) {
            _encounterId = encounterId;
            
            _view = _guiManager.loadWindow<EncounterWindow>();
            _view.onAttack += onAttack;
            _view.onClosed += onClosing;
            _view.title = _localization.localizedOrKey(LocPath.RegionObjects.EncounterName(encounterId));
            _view.description = _localization.localizedOrKey(LocPath.RegionObjects.EncounterDescription(encounterId)); 
            _view.fightButtonActive = enemies != null && enemies.Length > 0;
            _view.setEnemies(enemies);
            _view.setProgress(progress);
            _view.setRewards(rewards);
            // Appends "(Main)" or "(Side)" to the view's name only when isMain is given; with null
            // the name is unchanged.
            _view.name += isMain.HasValue ? (isMain.Value ? "(Main)" : "(Side)") : string.Empty;
            // The mission's cooldown info sets the timer; without it the timer starts hidden, and the
            // cooldown branch sets the real timer after this call returns.
            _view.setCooldownTimer(cooldownInfo == null ? 0 : cooldownInfo.cooldownEndTime - _serverTime.nowTimestamp,
                cooldownInfo == null ? 0 : cooldownInfo.cooldownTime);
            _view.show();
        }

        /// <summary>
        /// The flag is set before the forced close, so onClosing sees it; forcing the close
        /// bypasses the window's safe timer.
        /// </summary>
        private void onAttack() {
            _isAttacking = true;
            _view.close(true);
        }

        /// <summary>
        /// An attack with no onNext subscriber also takes the else branch and dispatches the stop
        /// event.
        /// </summary>
        private void onClosing(IGUIView a) {
            _mapObjectAggregator.onObjectUpdated -= onMapObjectUpdated;
            
            if (_isAttacking && onNext != null) {
                onNext();
            } else {
                // если это статичный сыщик, т.е. onNext == null, то нужно "сбросить" состояние сцены благодаря этому ивенту
                _eventDispatcher.executeEventImmediately("interact_with_zoomed_stop");
            }
        }
        
        /// <summary>
        /// Updates for other map objects are ignored.
        /// </summary>
        private void onMapObjectUpdated(string objectId) {
            if (objectId != _encounterId) {
                return;
            }
            
            _view.close(true);
            // Re-runs the region interaction with the same id after the forced close.
            Game.SceneObjects.RegionPresenter.instance.interact(_encounterId);
        }
    }
}
