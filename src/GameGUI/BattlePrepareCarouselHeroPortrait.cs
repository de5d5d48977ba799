/*
 * Hero portrait for the battle-preparation carousel that adds a stamina widget, status colouring
 * and optional hold and animator callbacks to the base selectable portrait. SetEnvironment stores
 * the callbacks, and Init then reads them, so SetEnvironment has to run before Init for the
 * hate-animator check and the animator-ready callback to fire. Init may run many times on one
 * portrait, and it reuses the same stamina instance each time.
 */
using System;
using Common;
using Data;
using Data.GameObjects;
using Game;
using GameGUI.Animations;
using GameGUI.ListView;
using GameGUI.Widgets;
using UnityEngine;

namespace GameGUI
{
    public class BattlePrepareCarouselHeroPortrait : HeroCarouselSelectablePortrait
    {
        protected override void Awake()
        {
            base.Awake();
            // The stamina prefab is fetched once per portrait, so each Init only has to duplicate
            // or reset it.
            _portraitStaminaPrefab = HeroPortraitStamina.prefab();
        }

        public void SetEnvironment(ItemsListViewModel<PlayerHero> teamViewModel,
            Action<object> onClicked, Action<object> onItemDoubleClicked, 
            Action<GameObject, object> onItemHeld, Action<GameObject, object> onItemHeldCancel, 
            Action<object, GameObject> addUpgradeNotification,
            Action<GameObject> checkAddHateAnimator, Action<HeroPortrait> onAnimatorReady)
        {
            SetEnvironment(teamViewModel, onClicked, onItemDoubleClicked, addUpgradeNotification);
            _checkAddHateAnimator = checkAddHateAnimator;
            _onAnimatorReady = onAnimatorReady;
            var button = GetComponent<ButtonExtended>();
            // Hold and hold-cancel handlers are attached only when the click type flags include
            // Hold. The lambdas read Data when they fire, so they report the hero bound by the
            // latest Init rather than the one bound at setup.
            if (Utils.checkFlag(clickableItem, ItemsListView.ClickType.Hold))
            {
                button.onHold += () => onItemHeld(button.gameObject, Data);
                button.onHoldCancel += () => onItemHeldCancel(button.gameObject, Data);
            }
        }

        public override void Init(PlayerHero data)
        {
            base.Init(data);
            // The first Init duplicates the prefab, and later Inits clear the existing widget, so
            // rebinding never stacks stamina widgets.
            if (stamina == null)
                stamina = _portraitStaminaPrefab.dupe();
            else
                stamina.Clear();
            stamina.init(this, false, 4);

            // An open hero is tinted white with its level progress, and an on-duty hero is frozen
            // at full fill. Any other status leaves the colour from the previous binding
            // untouched.
            if (Data.status == GOHeroStatus.open)
                colorize(Color.white, Data.levelProgressNormalized());
            else if (Data.status == GOHeroStatus.on_duty)
                colorize(GUIConstant.ColorFreeze, 1f);
            if (_checkAddHateAnimator != null)
                _checkAddHateAnimator.Invoke(gameObject);
            // The callback is deferred until the animator reports ready, so the receiver never
            // sees a portrait whose animator is not set up yet.
            if (_onAnimatorReady != null)
                animator.onReady(() => _onAnimatorReady(this));
        }

        private Action<GameObject> _checkAddHateAnimator;
        private Action<HeroPortrait> _onAnimatorReady;
        private HeroPortraitStamina _portraitStaminaPrefab;
    }
}
