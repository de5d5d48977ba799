/*
 * Places a tutorial hand widget on one battle portrait and keeps it on a suitable portrait while
 * the battle changes. Execute takes the chosen side's portraits from the scene's
 * HeroesHealthPanel, listens for hand_remove, places the hand and calls actionEnd; actionEnd does
 * not remove the hand. When the portrait holding the hand is destroyed, becomes inactive on the
 * player side, or gets its special active, the handlers detach and showHand picks the next
 * qualifying portrait. The hand is destroyed only through destroyCurrentHand, which showHand and
 * shutdownActions call.
 */
using System;
using System.Collections.Generic;
using Core;
using Data;
using Data.Settings;
using GameGUI;
using UnityEngine;


namespace Game.Quest
{
    
    [ActionData("show_battle_portrait_hand", "UI/Show Battle Portrait Hand", "")]
    public class ShowBattlePortraitHandActionData : BaseActionData
    {
        [ActionField("Id:")]
        public string handId;
        
        [ActionField("Heroes Side:", 1)]
        public global::Data.GameObjects.HeroSide side;
        
        [ActionField("Animation Type:", 2)]
        public TutorialHand.HandAnimation animationType;
        
        /// <summary>
        /// When true, only hated portraits qualify and the special-active filter is skipped. When
        /// false, any portrait whose special is active is skipped.
        /// </summary>
        [ActionField("Only Hated Portrait:", 3)]
        public bool onlyHatedPortraits;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }

        public override bool isActionAutoEnd
        {
            get { return false; }
        }
    }

    [ActionAttribute("show_battle_portrait_hand")]
    public class ShowBattlePortraitHandAction : BaseAction<ShowBattlePortraitHandActionData>
    {
        private IGUILoader _guiLoader;
        /// <summary>
        /// _hand and _currentPortrait describe the single hand shown now and the portrait it sits
        /// on. _battlePortraits is fetched once in Execute and scanned again by every showHand
        /// call.
        /// </summary>
        private TutorialHand _hand;
        private BattlePortrait _currentPortrait;
        private List<BattlePortrait> _battlePortraits;
        private IEventDispatcher _eventDispatcher;
        
        public ShowBattlePortraitHandAction(ILog log, IGUILoader guiLoader, IEventDispatcher eventDispatcher) : base(log)
        {
            _guiLoader = guiLoader;
            _eventDispatcher = eventDispatcher;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);

            var healthPanel = Platform.SceneUtils.objectOfType<HeroesHealthPanel>();
            // Any side value other than Player selects the enemy portraits.
            _battlePortraits = healthPanel.getBattlePortraits(data.side == global::Data.GameObjects.HeroSide.Player ? global::Data.GameObjects.HeroSide.Player : global::Data.GameObjects.HeroSide.Enemy);

            // This listener is still registered after actionEnd, so a later hide_hand action with
            // the same id can remove this hand.
            _eventDispatcher.addEventListener("hand_remove", onTutorialHandRemove);
            
            showHand();

            actionEnd();
        }

        private void showHand()
        {
            // Removing the previous hand first keeps at most one hand per action.
            destroyCurrentHand();
            
            // Takes the first portrait in list order that passes every filter, then stops. If none
            // passes, no new hand is created.
            for (int i = 0; i < _battlePortraits.Count; i++)
            {
                var portrait = _battlePortraits[i];
                if (portrait.isDestroyed)
                    continue;
                if (data.onlyHatedPortraits)
                {
                    if (!portrait.isHated)
                    {
                        continue;
                    }
                }
                else if (portrait.isSpecialActive)
                {
                    continue;
                }

                // Only the player side filters on isPortraitActive; enemy portraits skip this
                // check.
                if (data.side == global::Data.GameObjects.HeroSide.Player && !portrait.isPortraitActive)
                {
                    continue;
                }

                _currentPortrait = portrait;
                _hand = _guiLoader.loadWidget<TutorialHand>(_currentPortrait.transform);
                _hand.show(data.animationType, TutorialHand.AnchorsPosition.Center, Vector2.zero);
                _hand.gameObject.name = data.handId;
                // These three handlers are attached only to the chosen portrait.
                // unSubscribePortrait must detach them before _currentPortrait is replaced, or the
                // old portrait would keep calling back.
                _currentPortrait.onAnimateDestroy += portraitDestroyed;
                _currentPortrait.onSetIsPortraitActive += onSetIsPortraitActive;
                _currentPortrait.onSetSpecialActive += onSetSpecialActive;

                break;
            }
        }

        private void portraitDestroyed(BattlePortrait portrait)
        {
            currentPortraitStateChanged();
        }
        
        /// <summary>
        /// Only a player-side portrait turning inactive moves the hand, matching the showHand
        /// filter. Turning active again is ignored.
        /// </summary>
        private void  onSetIsPortraitActive(BattlePortrait portrait, bool isActive)
        {
            if (data.side == global::Data.GameObjects.HeroSide.Player && isActive == false)
                currentPortraitStateChanged();
        }
        
        /// <summary>
        /// A special turning active moves the hand only when hated-only mode is off, mirroring the
        /// filter in showHand.
        /// </summary>
        private void  onSetSpecialActive(BattlePortrait portrait, bool isActive)
        {
            if (!data.onlyHatedPortraits && isActive == true)
                currentPortraitStateChanged();
        }

        /// <summary>
        /// Detaching must come before showHand, because showHand overwrites _currentPortrait and
        /// the old subscriptions could then no longer be removed.
        /// </summary>
        private void currentPortraitStateChanged()
        {
            unSubscribePortrait();
            showHand();
        }
        
        private void onTutorialHandRemove(object handName)
        {
            // The payload is compared as a string. A non-string payload becomes null and matches
            // only a null handId.
            if (data.handId == handName as string)
                hardShutdown();
        }

        private void destroyCurrentHand()
        {
            if (_hand != null)
                UnityEngine.Object.Destroy(_hand.gameObject);
        }
        /// <summary>
        /// Teardown removes the visible hand and detaches the portrait handlers. Without the
        /// detach, a later portrait event would call showHand and create a new hand.
        /// </summary>
        protected override void shutdownActions()
        {
            base.shutdownActions();
            destroyCurrentHand();
            unSubscribePortrait();
        }

        private void unSubscribePortrait()
        {
            if (_currentPortrait != null)
            {
                _currentPortrait.onAnimateDestroy -= portraitDestroyed;
                _currentPortrait.onSetIsPortraitActive -= onSetIsPortraitActive;
                _currentPortrait.onSetSpecialActive -= onSetSpecialActive;
            }

        }
    }
}
