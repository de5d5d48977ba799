/*
 * Chat button that dims its icon while chat is unavailable and, on click, raises onChatClick when
 * enabled or shows the empty-rooms tooltip otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class ChatButton : MonoBehaviour
    {
        private const float DisableAlpha = 0.5f;
        [SerializeField] private Button _chatBtn;
        [SerializeField] private Transform _chatTooltipAnchor;
        [SerializeField] private Image _iconImage;

        public bool isActive;

        public event Action onChatClick;
        
        /// <summary>
        /// Null until the first tryChangeChatState call, so that call always reports a change and
        /// applies the alpha.
        /// </summary>
        private bool? _isEnabled;
    
        public void Start()
        {
            _chatBtn.onClick.RemoveAllListeners();
            _chatBtn.onClick.AddListener(openChat);
        }

        /// <summary>
        /// Returns true if chat state is changed.
        /// </summary>
        public bool tryChangeChatState(bool isEnabled)
        {
            // Repeating the current state is a no-op that returns false and leaves the icon
            // untouched.
            if (_isEnabled != null && isEnabled == _isEnabled)
                return false;
            _isEnabled = isEnabled;
            _iconImage.color = _iconImage.color.alphaTo(_isEnabled.Value ? 1 : DisableAlpha);
            return true;
        }

        private void openChat()
        {
            // Reading Value requires tryChangeChatState to have been called before the first
            // click.
            if (_isEnabled.Value)
            {
                if (onChatClick != null)
                    onChatClick();
            }
            else
                Tooltip.show("chat_rooms_empty", _chatTooltipAnchor);
        }
    }
}
