/*
 * Drives the battle preparation window. init loads the window, gives the model its enemies, wires
 * view and model events, then pushes the models, button visibility, autobattle button, difficulty,
 * modifier, buffs and price before showing the window. Team edits from the view go to the model
 * and then refresh the difficulty display. Attacking sets _isAttacking and closes the view. On
 * closing, the model saves the team, and its completion callback chooses onAutoBattle, onNext or
 * onClose. The lock state is stored so that a tactics window opened later starts with the same
 * lock.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Quest;
using Game.TechTree;
using GameGUI.Other;
using UnityEngine;

namespace GameGUI.Windows
{
    public class BattlePreparePresenter : IGUIMediatorState, ILockableView
    {
        private readonly IGUIManager _guiManager;
        private readonly IPlayerState _playerState;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly IBattleParameters _battleParameters;
        private readonly ITechTreeModel _techTreeModel;

        /// <summary>
        /// Stays null until init runs, so loaded, the lock methods and the setters must be called
        /// only after init.
        /// </summary>
        private IBattlePrepareView _view;
        private IBattlePrepareModel _model;
        private TacticWindowPresenter _tacticsPresenter;
        /// <summary>
        /// Set only by the attack paths. It tells the close callback whether to start a battle or
        /// to just close.
        /// </summary>
        private bool _isAttacking;
        private bool _isAutobattleActive;
        private bool _isAutobattleEnabled;

        private string _lockedText;
        private LockReason _lockedReason;

        public BattlePreparePresenter(
            IGUIManager guiManager,
            IPlayerState playerState,
            IEventDispatcher eventDispatcher,
            ISmartFactory<IBattlePrepareModel> modelFactory,
            IBattleParameters battleParameters,
            ITechTreeModel techTreeModel)
        {
            _guiManager = guiManager;
            _playerState = playerState;
            _eventDispatcher = eventDispatcher;
            _battleParameters = battleParameters;
            _techTreeModel = techTreeModel;
            _model = (IBattlePrepareModel) modelFactory.create();
        }


        public event Action onNext;
        public event Action<bool> onAutoBattle;
        public event Action onClose;

        public bool loaded
        {
            get { return _view.isLoaded(); }
        }

        /// <summary>
        /// No container is exposed; locking goes through lockMe and unlockMe.
        /// </summary>
        public LockableContainer locker { get { return null; } }

        public void init(GOHero[] enemies, RecompenseHelper price, bool isAutoBattleActive, bool isAutoBattleEnabled, RecompenseHelper autobattlePrice, string modifier, Dictionary<string, float> enemyBuffs)
        {
            _isAutobattleActive = isAutoBattleActive;
            _isAutobattleEnabled = isAutoBattleEnabled;
            _view = _guiManager.loadWindow<BattlePrepareWindow>();
            _model.updateEnemies(enemies);

            // When the server reports that hero stamina time was skipped, the view switches to the
            // Effective tab.
            _model.onHeroStaminaSkipped += () => { _view.currentTab = global::GameGUI.Windows.BattlePrepareWindow.Tabs.Effective; };
            _model.onHeroesChanged += refreshDifficulty;
            _view.onAttack += onAttack;
            _view.onClosing += onClosing;
            _view.onHeroesSwap += teamChanged;
            _view.onOpenTactics += openTacticsWindow;
            // Removing heroes is wired only after the tutorial is finished. Before that, clicking
            // a team hero removes nothing.
            if (_playerState.state.getGlobalFlag(GlobalFlags.tutorial_finished))
            {
                _view.onHeroRemove += removeHero;
            }

            _view.setModels(_model.teamHeroesModel, _model.inventoryHeroesModel, _model.enemiesHeroesModel);
            _view.tacticsButtonVisibility = _model.isTacticsEnabled;
            _view.battleButtonVisibility = _model.isBattleEnabled;


            _view.setAutoBattleButton(autobattlePrice, isAutoBattleActive);
            // The first difficulty display is set instantly rather than animated.
            refreshDifficulty(true);
            _view.setModifier(modifier);

            // Each tech-tree buff that is not locked contributes its value at its current level,
            // keyed by buff type. The result is shown next to the enemyBuffs passed in.
            // current_lvl must be a valid index into levels.
            var enemyBuffsForView = new Dictionary<string, float>();
            var buffsNames = _techTreeModel.getCurrentBuffs();
            for(var i = 0; i < buffsNames.Count; i++)
            {
                TechTreeBuffWrapper buff = _techTreeModel.getBuff(buffsNames[i]);
                if (buff.playerBuffData.status == TechTreeBuffStatus.locked) continue;
                enemyBuffsForView.Add(buff.buffData.type, buff.buffData.levels[buff.playerBuffData.current_lvl]);
            }

            _view.setBuffs(enemyBuffsForView, enemyBuffs);

            _view.battlePrice = price;
            _view.show();
        }

        /// <summary>
        /// The text and reason are kept so that a tactics window opened after locking gets them
        /// through init.
        /// </summary>
        public void lockMe(string lockedText, LockReason reason)
        {
            _lockedText = lockedText;
            _lockedReason = reason;

            _view.lockMe(_lockedText, _lockedReason);

            if (_tacticsPresenter != null)
            {
                _tacticsPresenter.lockMe(_lockedText, _lockedReason);
            }
        }

        public void unlockMe()
        {
            _lockedText = null;

            _view.unlockMe();
            if (_tacticsPresenter != null)
            {
                _tacticsPresenter.unlockMe();
            }
        }

        /// <summary>
        /// Unsubscribing means later hero-state updates from the server no longer overwrite the
        /// boss difficulty shown.
        /// </summary>
        public void setBossWeight(string bossName)
        {
            _model.onHeroesChanged -= refreshDifficulty;
            _view.setBossDifficulty(bossName);
        }

        public void setTimer(int timeLeft)
        {
            _view.setTimer(timeLeft);
        }

        private void openTacticsWindow()
        {
            // A new tactics presenter is created on each opening, and the field holds the latest
            // one. Its two callbacks set the view's autobattle choice before running the same
            // attack path as the main button.
            _tacticsPresenter = IoCHelper.instantiate<TacticWindowPresenter>();
            _tacticsPresenter.init(
                _model.teamHeroesModel.current,
                _isAutobattleActive,
                _isAutobattleEnabled,
                _view.battlePrice,
                _view.autobattlePrice,
                () =>
                {
                    _view.isAutoBattle = false;
                    onAttack();
                },
                () =>
                {
                    _view.isAutoBattle = true;
                    onAttack();
                }, _lockedText, _lockedReason);
        }

        private void teamChanged(string heroClickedIdent, string draggingHero)
        {
            _model.swapHeroes(heroClickedIdent, draggingHero);
            refreshDifficulty();
            // Listeners receive the team ids in on-screen order after the swap.
            _eventDispatcher.executeEvent("preview_team_change", _model.teamHeroesModel.current.ConvertAll(hero => hero.id).ToArray());
        }

        private void removeHero(string clickedHeroId)
        {
            _model.removeTeamHero(clickedHeroId);
            refreshDifficulty();
        }

        /// <summary>
        /// A parameterless overload so the method fits the Action signature of onHeroesChanged.
        /// </summary>
        private void refreshDifficulty()
        {
            refreshDifficulty(false);
        }

        private void refreshDifficulty(bool instant = false)
        {
            BattleDifficultyResult diff = _model.getDifficulty();
            _view.setDifficulty(diff.battleDifficulty, Utils.roundDouble(diff.playerWeight), instant);
        }

        /// <summary>
        /// During the tutorial, closing happens without checking the team. Otherwise the effective
        /// heroes are counted. With 0 a warning is shown and the window stays open. With 1 or 2,
        /// for example a team of two effective heroes, the window closes only after the player
        /// confirms with OK. With 3 or more it closes at once.
        /// </summary>
        private void onAttack()
        {
            if (!_playerState.state.getGlobalFlag(GlobalFlags.tutorial_finished))
            {
                // The window queue is blocked before closing so nothing else opens while the
                // battle starts.
                _guiManager.blockWindowQueue = _isAttacking = true;
                _view.close(true);
                return;
            }

            int effectiveHeroes = 0;
            foreach (PlayerHero playerHero in _model.teamHeroesModel.current)
            {
                if (playerHero.isEffective())
                {
                    effectiveHeroes++;
                }
            }
            if (effectiveHeroes == 0)
            {
                SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.NoHeroes, null);
            }
            else if (effectiveHeroes < 3)
            {
                MessageBoxWindow messageBoxWindow = SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.NotMaximumHeroes, null);
                if(messageBoxWindow != null)
                    messageBoxWindow.onOk += () =>
                                             {
                                                 _isAttacking = _guiManager.blockWindowQueue = true;
                                                 _view.close(true);
                                             };
            }
            else
            {
                _guiManager.blockWindowQueue = _isAttacking = true;
                _view.close(true);
            }
        }

        /// <summary>
        /// Dispose runs right after saveChanges is started, not inside its callback. The outcome is
        /// decided only once the save completes.
        /// </summary>
        private void onClosing(IGUIView a)
        {
            _model.saveChanges(() =>
            {
                if (_isAttacking)
                {
                    // The debug autobattle flag passes true. A normal autobattle passes false.
                    if ((_view.isAutoBattle || _view.isAutoBattleDebug) && onAutoBattle != null)
                        onAutoBattle(_view.isAutoBattleDebug ? true : false);
                    else if (onNext != null)
                        onNext();
                }
                else
                {
                    // A close without an attack fires interact_with_zoomed_stop immediately, then
                    // onClose.
                    _eventDispatcher.executeEventImmediately("interact_with_zoomed_stop", null);
                    if (onClose != null)
                        onClose();
                }

                if (_tacticsPresenter != null)
                {
                    _tacticsPresenter.shutdown();
                }
            });
            _model.Dispose();
        }

        public void hideAutoButton()
        {
            _view.hideAutoButton();
        }
    }
}
