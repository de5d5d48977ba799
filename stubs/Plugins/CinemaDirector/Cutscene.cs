// Plug-in stand-in (stubs/Plugins/CinemaDirector): Cinema Director's cutscene and its camera shots.
using System;
using UnityEngine;

namespace CinemaDirector {
    /// <summary>A cutscene on the timeline; RunningTime is where it stands, in seconds.</summary>
    public class Cutscene : MonoBehaviour {
        public float RunningTime;
    }

    /// <summary>
    /// A camera shot that covers [Firetime, Firetime + Duration) of its parent cutscene: onTrigger
    /// fires when the cutscene's running time enters that span, onEnd when it leaves it.
    /// </summary>
    public class CinemaShot : MonoBehaviour {
        public Camera shotCamera;
        public float Firetime;
        public float Duration;

        public event Action<CinemaShot> onTrigger;
        public event Action<CinemaShot> onEnd;

        private Cutscene _cutscene;
        private bool _running;

        public Cutscene Cutscene {
            get {
                if (_cutscene == null) {
                    _cutscene = GetComponentInParent<Cutscene>();
                }
                return _cutscene;
            }
        }

        private void Update() {
            if (Cutscene == null) {
                return;
            }
            float time = Cutscene.RunningTime;
            bool inside = time >= Firetime && time < Firetime + Duration;
            if (inside == _running) {
                return;
            }
            _running = inside;
            Action<CinemaShot> handler = inside ? onTrigger : onEnd;
            if (handler != null) {
                handler(this);
            }
        }
    }
}
