/*
 * Serializable gesture settings, plus a variant that also records whether position, scale,
 * duration and acceleration were changed.
 */
using UnityEngine;
using System;

namespace Data.Battle {
    [Serializable()]
    public class GestureMeta {
        public string gestureName;
        public Vector2 gesturePosition;
        public Vector3 gestureScale = new Vector3(1f, 1f, 1f);
        public float gestureDuration;
        public int accelerationPow;
        public bool useUnityTime;
    }

    [Serializable()]
    public class GestureChangedMeta : GestureMeta {
        public bool positionChanged;
        public bool scaleChanged;
        public bool durationChanged;
        public bool accelerationChanged;

        public GestureChangedMeta() {}

        /// <summary>
        /// Copies every GestureMeta field and leaves the four changed flags false, so a fresh copy
        /// reports nothing changed. Vector2 and Vector3 are structs, so position and scale are
        /// copied by value.
        /// </summary>
        public GestureChangedMeta(GestureMeta gesture) {
            this.gestureName = gesture.gestureName;
            this.gesturePosition = gesture.gesturePosition;
            this.gestureScale = gesture.gestureScale;
            this.gestureDuration = gesture.gestureDuration;
            this.accelerationPow = gesture.accelerationPow;
            this.useUnityTime = gesture.useUnityTime;
        }
    }
}
