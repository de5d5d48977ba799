/*
 * Exposes two Unity sliders as the float values firstValue and secondValue behind
 * ISimpleProgressBar; each value is read from and written straight to its slider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Widgets
{
    public class SimpleProgressBar : MonoBehaviour, ISimpleProgressBar
    {
        public Slider first;
        public Slider second;

        public float firstValue
        {
            get { return first.value; }
            set { first.value = value; }
        }

        public float secondValue
        {
            get { return second.value; }
            set { second.value = value; }
        }
    }
}
