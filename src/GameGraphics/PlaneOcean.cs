using System;
using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// The sea surface: a plane at this object's height. The shore map covers the sailable area,
    /// its bounds relative to this object.
    /// </summary>
    public class PlaneOcean : MonoBehaviour
    {
        [Serializable]
        public class ShoremapSettings
        {
            public Bounds shoremapBounds;
        }

        public ShoremapSettings shoremapSettings = new ShoremapSettings();
    }
}
