/*
 * Tracks integer watch flags for one Selectable and sets its interactable to the AND of them all,
 * so any single watch set to false disables it.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace GameGUI.Other
{
    /// <summary>
    /// Keeps a button interactable only while every one of its watches allows it.
    /// </summary>
    public class Disabler
    {
        private readonly Selectable _target;
        private readonly Dictionary<int, bool> _watches = new Dictionary<int, bool>();

        private Disabler(Selectable target)
        {
            _target = target;
        }

        public static Disabler init(Selectable target, params int[] watches)
        {
            var disabler = new Disabler(target);
            // Every listed watch starts allowed, but init does not touch the target, so its
            // interactable state only changes on the first toggle.
            foreach (var watch in watches) disabler._watches[watch] = true;
            return disabler;
        }

        public void toggle(int watch, bool allow)
        {
            // An id not given to init is added here and joins the AND from then on.
            _watches[watch] = allow;
            bool interactable = true;
            foreach (var value in _watches.Values) interactable &= value;
            if (_target != null) _target.interactable = interactable;
        }
    }
}
