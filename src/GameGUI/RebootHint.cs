/*
 * Shows the reboot countdown widget either pinned to the top centre or centred with an image. A
 * GUI timer keeps the text updated with the remaining time, and only the centred variant can be
 * dismissed by a click.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI
{
    public class RebootHint : GUIView, IPointerClickHandler
    {
        public enum Position
        {
            Top,
            Center
        }

        [SerializeField]
        private Image _reconnectImage;

        [SerializeField]
        private Text _reconnectText;
        /// <summary>
        /// The localized text of _reconnectText is read on the first show and reused as the format
        /// for every later timer update.
        /// </summary>
        private string _reconnectFormat;

        private Position _position;
        private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

        public void show(Position position, long secondsLeft)
        {
            _position = position;
            if (position == Position.Center)
            {
                showCenter(secondsLeft);
            }
            else
            {
                showTop(secondsLeft);
            }
        }

        /// <summary>
        /// Hints pinned to the top, as used in battle, ignore clicks.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_position == Position.Center)
            {
                hide();
            }
        }

        private void showTop(long secondsLeft)
        {
            var rt = GetComponent<RectTransform>();
            rt.pivot = new Vector2(0.5f, 1);
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1);
            // Pivot and anchor sit at the top centre, so the widget hangs from the top edge and is
            // shifted 20 units up.
            rt.anchoredPosition = new Vector2(0, 20);
            innerShow(false, secondsLeft);
        }

        private void showCenter(long secondsLeft)
        {
            var rt = GetComponent<RectTransform>();
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = new Vector2(0, 0);
            innerShow(true, secondsLeft);
        }

        private void innerShow(bool showImage, long secondsLeft)
        {
            if (_reconnectFormat == null)
            {
                _reconnectFormat = localization.localized(_reconnectText);
            }

            // Each timer tick puts the long-formatted remaining time into the cached format's {0}.
            _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(_reconnectText, secondsLeft).apply(span => string.Format(_reconnectFormat, TimeFormatter.formatTimeLong(span))));

            // The image is shown only in the centred layout.
            _reconnectImage.gameObject.SetActive(showImage);

            show();
        }
    }
}
