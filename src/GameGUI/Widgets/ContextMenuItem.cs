/*
 * Context menu entry that forwards clicks to onContextItemClick when unlocked. When locked, it
 * greys out and shows a tooltip with the lock reason, filled with an optional injection.
 */
using System;
using Core;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Widgets
{
    public class ContextMenuItem : MonoBehaviour
    {
        [SerializeField] private Color iconColor = Color.white;
        [SerializeField] private Image icon;
        public Text label;
        public event Action onContextItemClick;
        [SerializeField] private Button btn;

        /// <summary>
        /// Lock state, reason and injection are set together by lockContextMenu and read by the
        /// click handler.
        /// </summary>
        private bool _isLocked;
        private string _lockedReason;
        private object _toolTipInjection;

        public void Start() {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>  {
                // With no subscriber, a click does nothing at all, and even the locked tooltip is
                // not shown.
                if (onContextItemClick != null)
                {
                    if (_isLocked)
                    {
                        // Without an injection the reason is shown as a plain tooltip key. With
                        // one, a settings object carries it for formatting.
                        if (_toolTipInjection == null)
                            Tooltip.show(_lockedReason, label.transform);
                        else
                        {
                            var setting = new Tooltip.Settings() {appendToGO = label.gameObject, state = _lockedReason,
                                injections = new[] {_toolTipInjection}};
                            Tooltip.show(setting, label.transform);
                        }
                    }
                    else
                        onContextItemClick();
                }
            });
        }

        public void lockContextMenu(string lockReason, object toolTipInjection = null)
        {
            label.color = GUIConstant.ColorPaltry;
            if(icon != null)
                icon.color = GUIConstant.ColorPaltry;
            _isLocked = true;
            _lockedReason = lockReason;
            _toolTipInjection = toolTipInjection;
        }

        /// <summary>
        /// Restores the label to white and the icon to its serialized colour. The old reason and
        /// injection stay stored but are unused until the next lock.
        /// </summary>
        public void unlockContextMenu()
        {
            label.color = Color.white;
            if (icon != null)
                icon.color = iconColor;
            _isLocked = false;
        }
    }
}
