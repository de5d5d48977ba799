/*
 * Connects the PvP building window to its model. Each model state change calls updatePreviewPage,
 * which reads lastState and sets the title, troops, owner profile, progress, rewards, statistics
 * and which action button is visible. The button handlers send requests to the model and report
 * errors through PvPBuildingHelper.onError. For an owner waiting on a reward, a one-second
 * repeating timer moves the progress bar between updates. shutdown detaches from the model,
 * disposes it and stops the timer.
 */
namespace GameGUI.Windows.PVPBuilding {
    using Common;
    using Core;
    using Data;
    using Data.GameObjects;
    using Game.Auxiliary;
    using Game.PvP.Building;
    using Platform;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class PvPBuildingPresenter {
        private const string LogTag = "PvPBuildingPresenter";

        private readonly IPvPBuildingView _view;
        private readonly IPvPBuildingModel _model;
        private readonly ILog _log;
        private readonly ITimer _timerManager;
        private readonly IPlatformTime _platformTime;
        private readonly ILocalization _localization;
        /// <summary>
        /// The last troop list sent to the view, kept so an unchanged list is not rebuilt.
        /// </summary>
        private List<GOMissionHero> _previousTroops;
        private ITimerTask _progressTimer;
        /// <summary>
        /// Set before an attack closes the window, so the closing handler does not raise
        /// interact_with_zoomed_stop.
        /// </summary>
        private bool _isAttacking;

        public PvPBuildingPresenter(IPvPBuildingView _view, IPvPBuildingModel model, ILog log, ITimer _timerManager, ILocalization localization, IPlatformStuff _platformTime) {
            this._view = _view;
            this._timerManager = _timerManager;
            this._platformTime = _platformTime;
            _model = model;
            _log = log;
            _localization = localization;
            _model.onPvpBuildingStateChanged += updatePreviewPage;
            _view.onClosing += _ => {
                if(!_isAttacking)
                {
                    var eventDispatcher = TheGame.ioc.getClass<IEventDispatcher>(false);
                    eventDispatcher.executeEventImmediately("interact_with_zoomed_stop");
                }
            };
            _view.onShow += dialog => {
                _view.updateCurrencyVisible();
            };

        }

        public void shutdown() {
            _model.onPvpBuildingStateChanged -= updatePreviewPage;
            _model.Dispose();
            stopProgressTimer();
        }

        /// <summary>
        /// Does nothing while the building is unavailable. Otherwise the window closes first, then
        /// a preview request runs, and the battle starts only if the preview succeeds.
        /// </summary>
        public void onAttackHandler() {
            if(!_model.lastState.available) {
                return;
            }
            _isAttacking = true;
            _view.close();
            _model.pvpBuildingPreview(() => {
                PvPBuildingHelper.startBattle(_model, null, PvPBuildingHelper.onError);
            }, PvPBuildingHelper.onError);
        }

        public void onClaimRewardHandler() {
            _model.pvpBuildingClaimRewards(delegate(RecompenseHelper recompense) {
                RewardBlender.load().showUI(_view.claimButtonPosition, recompense);
            }, PvPBuildingHelper.onError);
        }

        public void onEnhanceHandler() {
            _model.pvpBuildingEnhance(delegate() {
                /* do nothing */
            }, PvPBuildingHelper.onError);

        }

        public void onRegroupHandler() {
            _model.pvpBuildingRegroup(delegate() {
                /* do nothing */
            }, PvPBuildingHelper.onError);
        }

        /// <summary>
        /// The command argument is not read; the page is rebuilt from _model.lastState alone.
        /// </summary>
        public void updatePreviewPage(string command = null) {
            var state = _model.lastState;
            var userIsOwner = state.userIsOwner;
            var buildingData = state.building.building_data;
            var objectId = String.IsNullOrEmpty(state.inheritedBuildingId) ? _model.buildingType : state.inheritedBuildingId;

            _view.buildingId = _model.buildingType;
            _view.buildingObjectId = objectId;
            updateTroops(buildingData.closed);
            _view.setTitle(objectId);
            _view.ownerProfileVisible = !buildingData.closed;
            _view.progressTextVisibility = !buildingData.closed;
            _view.progressVisibility = !buildingData.closed;
            _view.showStatButtonVisibility = !buildingData.closed;

            if(!buildingData.closed) {
                _view.setOwnerProfile(userIsOwner, state.hasReward, buildingData.message, buildingData.owner);
                updateProgress(state);
            }

            _view.setRewards(state.template.rewards);
            var claimButtonVisible = _view.claimButtonVisibility = state.hasReward;
            var available = state.available;

            // The three buttons exclude each other in order: claim, then closed, then locked.
            // Example: a closed building with no reward shows closed and hides locked, while a
            // closed building with a reward shows only claim.
            _view.closedButtonVisibility = buildingData.closed && !claimButtonVisible;
            _view.lockedButtonVisibility = !_view.closedButtonVisibility && buildingData.locked && !claimButtonVisible;
            // This replaces the progress text visibility that was set from the closed flag above.
            _view.progressTextVisibility = !_view.lockedButtonVisibility
                                           && userIsOwner
                                           && !claimButtonVisible;

            // The start and stop conditions here are complementary. Each update therefore leaves
            // either a fresh timer, for an owner without a reward, or no timer at all.
            if(userIsOwner && !state.hasReward) {
                startProgressTimer(buildingData.timeTillRewardOwnerActual, state.template.rewards_duration);
            }

            _view.attackButtonVisibility = !claimButtonVisible && !userIsOwner && available;
            if(!userIsOwner || state.hasReward) {
                stopProgressTimer();
            }

            _view.updateName(userIsOwner, buildingData.locked);

            _view.setTopList(buildingData.stats.top);
            _view.setAttackStatistics(buildingData.stats.captures, buildingData.stats.attacks);
        }

        private void updateTroops(bool isClosed) {
            if(isClosed) {
                _previousTroops = null;
                _view.setTroopList(GOHeroUnknown.getThree());
            } else {
                var troops = _model.lastState.building.building_data.troops;
                // When the troops match the previous list, the view is left untouched. A closed
                // building resets the list to null, so the next open building rebuilds it.
                if(Utils.sequenceEqual(_previousTroops, troops)) {
                    return;
                }
                _previousTroops = troops;
                _view.setTroopList(PvPBuildingHelper.toGOHeroes(troops));
            }
        }

        private void updateProgress(PvPBuildingWrapper pvpBuilding) {
            var buildingData = pvpBuilding.building.building_data;
            var rewardDuration = pvpBuilding.template.rewards_duration;
            // A claimable reward counts as zero time left, which fills the bar. Example: a
            // duration of 3600 with 600 seconds left gives a value of 3000 out of 3600.
            var timeLeft = pvpBuilding.hasReward
                ? 0
                : pvpBuilding.userIsOwner
                    ? buildingData.timeTillRewardOwnerActual
                    : buildingData.time_left_until_reward;

            _view.progressMax = rewardDuration;
            _view.progressValue = rewardDuration - timeLeft;
            _view.progressBarText = getProgressText(pvpBuilding.hasReward, timeLeft);
        }

        /// <summary>
        /// Counts down from the platform clock instead of counting ticks, so a late tick still
        /// shows the correct time. Example: with 120 seconds left, the text shows 90 thirty seconds
        /// later. At zero the value equals maxTime and the task stops itself.
        /// </summary>
        private void startProgressTimer(int timeLeft, int maxTime) {
            stopProgressTimer();
            var startTime = _platformTime.now;
            _progressTimer = _timerManager.create(1 * 1000, true, delegate(ITimerTask timerTask) {
                int secondsLeft =  timeLeft - (int)(_platformTime.now - startTime).TotalSeconds;
                if(secondsLeft < 0)
                {
                    secondsLeft = 0;
                }
                _view.progressValue = maxTime - secondsLeft;
                _view.progressBarText = getProgressText(false, secondsLeft);
                if(secondsLeft == 0) {
                    timerTask.stop();
                }
            });
        }

        private void stopProgressTimer() {
            if(_progressTimer != null) {
                _progressTimer.stop();
                _progressTimer = null;
            }
        }

        /// <summary>
        /// The progress key is a format string whose first placeholder receives the long formatted
        /// time.
        /// </summary>
        private String getProgressText(bool hasReward, int timeUntilReward) {
            return hasReward
                ? _localization.localizedOrKey("dialog/pvp_building/progress_claim")
                : String.Format(_localization.localizedOrKey("dialog/pvp_building/progress"), TimeFormatter.formatTimeLong(timeUntilReward));
        }
    }
}
