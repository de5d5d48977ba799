/*
 * Points a tutorial hand at the portrait of the first available hero whose faction ability targets
 * a faction in the last enemy party, as a quest action. Execute subscribes to "hand_remove".
 * actionStart runs showHand as a coroutine on the home-thread helper. After a short real-time
 * delay, showHand performs the base start, reads the enemy party from the global buffer and scans
 * the available heroes. It then attaches a TutorialHand named with handId under the matching
 * portrait. A "hand_remove" event carrying that id shuts the action down, and shutdownActions
 * destroys the hand and removes the listener.
 */
using Platform;
using System.Collections;
using GameGUI;
using Data.GameObjects;
using System;

namespace Game.Quest
{
    [ActionData("prepare_hate_hand", "UI/Battle Prepare Hate Hand")]
    public class BattlePrepareHateHandActionData : BaseActionData
    {
        [ActionField("Id:")]
        public string handId;

        [ActionField("Animation Type:", 1)]
        public TutorialHand.HandAnimation animationType = TutorialHand.HandAnimation.LongClick;

        [ActionField("Hand Offset:", 2)]
        public Data.Position2D handOffset = new Data.Position2D();

        /// <summary>
        /// Always false for this action.
        /// </summary>
        public override bool isActionAutoEnd
        {
            get
            {
                return false;
            }
        }

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("prepare_hate_hand")]
    public class BattlePrepareHateHandAction : BaseAction<BattlePrepareHateHandActionData>
    {
        private Core.IGlobalBuffer _globalBuffer;
        private IPlayerState _playerState;
        private IGUILoader _guiLoader;
        private Core.IEventDispatcher _eventDispatcher;
        private IHomeThreadHelper _homeThreadHelper;
        private TutorialHand _hand;

        public BattlePrepareHateHandAction(ILog log, Core.IGlobalBuffer globalBuffer, IPlayerState playerState, IGUILoader guiLoader, Core.IEventDispatcher eventDispatcher, IHomeThreadHelper homeThreadHelper)
            : base(log)
        {
            _globalBuffer = globalBuffer;
            _playerState = playerState;
            _guiLoader = guiLoader;
            _eventDispatcher = eventDispatcher;
            _homeThreadHelper = homeThreadHelper;
        }

        override public void Execute(object actionData)
        {
            base.Execute(actionData);

            _eventDispatcher.addEventListener("hand_remove", onTutorialHandRemove);
        }

        override protected void actionStart()
        {
            // The base actionStart is deferred into the coroutine rather than called here.
            _homeThreadHelper.executeCoroutine(showHand());
        }

        private IEnumerator showHand()
        {
            // WaitForSecondsRealtime counts unscaled time, so the delay still passes when
            // Time.timeScale is zero.
            yield return new UnityEngine.WaitForSecondsRealtime(0.01f);
            base.actionStart();
            GOHero[] enemies = _globalBuffer.getDataOfType<GOHero[]>(Core.GlobalBufferType.LastEnemyParty);
            // Nothing is shown and actionEnd is not called when the buffer has no enemies, or when
            // the first entry's type is exactly GOHeroUnknown. Only the first entry is checked.
            if (enemies != null && enemies.Length > 0 && enemies[0].GetType() != typeof(GameGUI.GOHeroUnknown))
            {
                // Copies all heroes in the player state, then narrows the list to those whose
                // status is available.
                PlayerHero[] availableHeroes = new PlayerHero[_playerState.state.heroes.by_id.Count];
                _playerState.state.heroes.by_id.Values.CopyTo(availableHeroes, 0);

                availableHeroes = Array.FindAll(availableHeroes, delegate (PlayerHero hero)
                {
                    return hero.status == GOHeroStatus.available;
                });

                int heroIndex = -1;
                for (int i = 0; i < availableHeroes.Length; i++)
                {
                    // Heroes with no ability of type Faction are skipped; the as cast also gives
                    // null when the found ability is not a GOHeroAbility.
                    GOHeroAbility hateAbility = availableHeroes[i].goHero.HeroAbilities.Find(delegate (GOHeroAbility ability) { return ability.AbilityType == AbilityType.Faction; }) as GOHeroAbility;
                    if (hateAbility == null)
                    {
                        continue;
                    }

                    // Example: a hero whose ability target_faction is F qualifies if any enemy has
                    // Faction F. The loop keeps the first such hero in availableHeroes order.
                    GOHero[] neededHeroes = Array.FindAll(enemies, delegate (GOHero enemy) { return enemy.Faction == hateAbility.target_faction; });
                    if (neededHeroes.Length > 0)
                    {
                        heroIndex = i;
                        break;
                    }
                }

                if (heroIndex > -1)
                {
                    string heroPortraitPrefix = string.Format("{0}{1}", "HeroPortrait_", availableHeroes[heroIndex].id);
                    // Searches under the global GUI canvas container for an object whose name
                    // starts with "HeroPortrait_" followed by the hero id.
                    UnityEngine.Transform heroPortrait = SceneUtils.findChild(SceneObjects.SceneObjectInstance<GUICanvasGlobalContainer>.instance.transform, predicate: delegate (UnityEngine.Transform item)
                    {
                        return item.name.StartsWith(heroPortraitPrefix);
                    });
                    if (heroPortrait != null)
                    {
                        _hand = _guiLoader.loadWidget<TutorialHand>(heroPortrait, false);
                        _hand.show(data.animationType, TutorialHand.AnchorsPosition.Center, data.handOffset.toVector());
                        // The hand object takes the configured id as its name, the same id that
                        // "hand_remove" payloads are compared against.
                        _hand.gameObject.name = data.handId;
                    }
                    // Reached whenever a matching hero exists, even if no portrait object was
                    // found and no hand was shown.
                    actionEnd();
                }
            }
        }

        private void onTutorialHandRemove(object handName)
        {
            // Only a "hand_remove" payload equal to this action's handId shuts it down; other
            // hands are ignored.
            if (data.handId == (handName as string))
            {
                hardShutdown();
            }
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            // Null when no matching hero or portrait was found.
            if (_hand != null)
            {
                UnityEngine.Object.Destroy(_hand.gameObject);
            }
            _eventDispatcher.removeEventListener("hand_remove", onTutorialHandRemove);
        }
    }
}
