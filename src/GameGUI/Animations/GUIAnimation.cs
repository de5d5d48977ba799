/*
 * Starts UI animations by putting a fresh animation component on a new child of the target. Each
 * public method picks the component type and hands the settings to that component's entry method.
 * Before the child is created, any component of the same type on the target's direct children is
 * force-completed.
 */
using UnityEngine;
using System;
using Platform;

namespace GameGUI.Animations
{
    public class GUIAnimation : IGUIAnimation
    {
        private const string LogTag = "GUIAnimation";

        private readonly ILog _log;
        private readonly IResourceManager _resourceManager;

        public GUIAnimation(ILog log, IResourceManager resourceManager)
        {
            _log = log;
            _resourceManager = resourceManager;
        }

        public void fadeObject(FaderSettings settings)
        {
            startingComponentRoutine<FaderComponent>(settings.target, fader => fader.fadeElement(settings));
        }

        public void changeNumber(NumberAdditionSettings settings)
        {
            startingComponentRoutine<NumberAdditionComponent>(settings.target, adder => adder.animateAdding(settings));
        }

        public void slideObject(SlidingSettings settings)
        {
            startingComponentRoutine<SlidingComponent>(settings.target, slider => slider.slideElement(settings));
        }

        public void scaleObject(ScalingSettings settings)
        {
            startingComponentRoutine<ScalingComponent>(settings.target, scaler => scaler.scaleTarget(settings));
        }

        public void stopAnimationRecursive(GameObject target)
        {
            // Reaches all descendants, though GetComponentsInChildren without arguments skips
            // inactive ones.
            var components = target.GetComponentsInChildren<BaseAnimationComponent>();
            foreach (var component in components)
            {
                component.stop();
            }
        }

        private void startingComponentRoutine<T>(GameObject target, Action<T> startAction) where T: BaseAnimationComponent
        {
            //тут при запуске предыдущий анимации сносятся
            if (target == null)
            {
                return;
            }

            var root = target.transform;
            // Only direct children are checked, which is where earlier animations of this type
            // were created.
            foreach (Transform child in root)
            {
                var animatorHelper = child.GetComponent<T>();
                if (animatorHelper != null)
                {
                    animatorHelper.forceComplete();
                }
            }

            var type = typeof(T);
            // The child is named after the component type, for example FaderComponent, and is
            // created with that component already attached.
            var animationGo = new GameObject(type.Name, type);
            var t = animationGo.transform;
            t.SetParent(root);
            startAction(t.GetComponent<T>());
        }
    }
}
