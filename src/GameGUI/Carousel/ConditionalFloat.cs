/*
 * Serializable pair of a flag and a float, defaulting to false and zero.
 */
using System;

namespace GameGUI.Carousel {
    [Serializable]
    public class ConditionalFloat {
        public bool Condition = false;
        public float Value = 0.0f;
    }
}
