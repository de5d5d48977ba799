/*
 * Special gesture contract plus a quick battle type enum. A gesture takes parameters, meta and a
 * time; it can be reset, started, stopped, paused and resumed, animates its show and hide, and
 * reports completion, extra data and the end of hiding through events.
 */
using System;
using Data.Battle;
using UnityEngine;

namespace Game.Battle
{
    /// <summary>
    /// QuickPvp is the only quick battle type.
    /// </summary>
    public enum QuickBattleType
    {
        QuickPvp
    }

    public interface ISpecialGesture
    {
        /// <summary>
        /// Its float matches IBattleController.onGestureComplete and the result taken by
        /// generateBattleStepWithResult.
        /// </summary>
        event Action<float> onGestureComplete;
        event Action<object> onGestureData;
        event Action<ISpecialGesture> onHideComplete;

        ParticleSystem successParticle { get; }
        ParticleSystem failParticle { get; }
        RectTransform gestureRectTransform { get; }
        float getDefaultDuration { get; }

        bool isActive { get; }

        void setParameters(object parameters);
        void setMeta(GestureChangedMeta meta);
        void setGestureTime(float time);
        void resetGesture();
        void startGesture();
        void stopGesture();
        void animateShow();
        void animateHide();

        void pause();
        void resume();
    }
}
