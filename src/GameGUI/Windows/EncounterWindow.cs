/*
 * View for one encounter: title, description, enemy portraits, progress, rewards, cooldown timer,
 * fight button and lock overlay. Awake reads the tutorial_finished flag once. Before the tutorial
 * is finished, the close button is hidden and the portraits are not interactive; afterwards, the
 * portraits share one info menu. Pressing the fight button disables it and raises onAttack. lockMe
 * builds its LockableContainer on first use, and its button shows the cooldown tooltip only while
 * the timer is visible.
 */
using System;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using Game.Mission;
using Game.Quest;
using TMPro;
using GameGUI.ListView;
using GameGUI.Other;
using GameGUI.Widgets;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows {
    public class EncounterWindow : GameplayWindow, IEncounterView {
        [SerializeField] private TextMeshProUGUI _missionName;
        [SerializeField] private GameObject _missionLocked;
        [SerializeField] private Text missionDescription;
        [SerializeField] private ItemsListView enemiesList;
        [SerializeField] private GameObject _rewardsText;
        [SerializeField] private RewardPanel _rewardPanel;
        [SerializeField] private Button fightButton;
        [SerializeField] private GameObject _encounterProgressText;
        [SerializeField] private TimerRound _cooldownTimer;
        
        private ProgressPanelEncounter _progressEncounter;
        private HeroPortraitInfoMenu _heroInfoMenu;

        public LockableContainer locker { get; private set; }

        public event Action onAttack;

        protected override void Awake() {
            base.Awake();
            
            var tutorialFinished = TheGame.ioc.getClass<IPlayerState>().state.getGlobalFlag(GlobalFlags.tutorial_finished);
            _closeButton.gameObject.SetActive(tutorialFinished);
            
            // Runs for each bound portrait; the first portrait loads the HeroPortraitInfoMenu, and
            // every later portrait is appended to that same menu.
            enemiesList.onSetData += delegate(object data, GameObject go) {
                var item = go.GetComponent<HeroPortrait>();
                
                item.initFromCast(data, HeroPortrait.HeroPortraitSize.MediumNormal);
                
                if (tutorialFinished) {
                    _heroInfoMenu = _heroInfoMenu ?? HeroPortraitInfoMenu.load(item);
                    HeroPortraitInfoMenu.append(item, _heroInfoMenu);
                } else {
                    item.interactable = false;
                }
            };

            fightButton.onClick.AddListener(() => {
                // Disabled before raising onAttack, so repeated presses cannot start another
                // attack while the window closes.
                fightButton.interactable = false;
                onAttack();
            });

            _cooldownTimer.showBack(GUIConstant.ColorCooldown);
        }

        #region Data update

        public string title {
            set { _missionName.text = value; }
        }
        
        public string description {
            set { missionDescription.text = value; }
        }
        
        public bool fightButtonActive {
            set { fightButton.gameObject.SetActive(value); }
        }

        public void setProgress(Progress progress) {
            // Called on every update with a ref to the cached panel field, which receives the
            // panel.
            ProgressPanelEncounter.load(_encounterProgressText.transform, ref _progressEncounter);

            if (progress != null) {
                _progressEncounter.gameObject.SetActive(true);
                _progressEncounter.show(progress.max, progress.current);
            } else {
                // A null progress hides both the text holder and the panel; the non-null branch
                // only activates the panel.
                _encounterProgressText.SetActive(false);
                _progressEncounter.gameObject.SetActive(false);
            }
        }

        public void setRewards(RecompenseHelper rewards) {
            var info = RecompenseHelperInfo.getInfo(rewards);
            // Only the rewards label depends on emptiness; the panel is always given the rewards.
            _rewardsText.gameObject.SetActive(!info.isEmpty);
            _rewardPanel.setRewards(rewards);
        }

        public void setEnemies(GOHero[] enemies) {
            // A null or empty array hides the list; otherwise each call installs a new view model.
            if (enemies == null || enemies.Length == 0) {
                enemiesList.gameObject.SetActive(false);
                return;
            }
            
            enemiesList.viewModel = new ItemsListViewModel<GOHero>(enemies);
            enemiesList.gameObject.SetActive(true);
        }

        public void setCooldownTimer(long cooldownRemainTime, int cooldownDuration) {
            // A zero duration hides the timer whatever the remaining time is. EncounterPresenter
            // passes 0 and 0 when there is no cooldown info.
            if (cooldownDuration == 0) {
                _cooldownTimer.hide();
            } else {
                // Moving the timer to the last sibling draws it above the other children of its
                // parent.
                _cooldownTimer.transform.SetAsLastSibling();
                _cooldownTimer.showRemaining(cooldownRemainTime, cooldownDuration);
            }
        }

        #endregion

        #region Encounter lock

        /// <summary>
        /// The container is initialised once with the locked marker and the fight button. Every
        /// call locks again with the new text and reason and registers the button callback again.
        /// </summary>
        public void lockMe(string lockedText, LockReason reason) {
            if (locker == null) {
                locker = new LockableContainer();
                locker.init(new[] {_missionLocked}, new [] {fightButton.gameObject});
            }
            
            locker.lockMe(this, fightButton.transform.parent, lockedText, null, reason);
            locker.onButtonClicked(() => {
                // activeSelf is checked, so the tooltip opens only while the timer itself is
                // turned on.
                if (_cooldownTimer.gameObject.activeSelf) {
                    _cooldownTimer.showTooltip();
                }
            });
        }

        public void unlockMe() {
            locker.unlockNotNull();
        }

        #endregion
    }
}
