/*
 * A clickable portrait tile that exposes its background and portrait images and passes click
 * subscriptions straight to its Button. It also shows or hides a selection marker, popping the
 * marker in with a scale animation when turned on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameGUI.Windows.Profile
{
    public class ProfileAvatar : MonoBehaviour
    {
        #region Class Variables

        [SerializeField] private Image      _back;
        [SerializeField] private Image      _avatar;
        [SerializeField] private Button     _button;

        [SerializeField] private GameObject toggle;

        /// <summary>
        /// Resting background colour, set by the owner so the background can be restored after the
        /// selection highlight replaces it.
        /// </summary>
        public Color backColor;

        #endregion

        #region Properties

        public event UnityAction onClick
        {
            add    { _button.onClick.AddListener(value);    }
            remove { _button.onClick.RemoveListener(value); }
        }

        public Image back   { get { return _back; } }
        public Image avatar { get { return _avatar; } }

        #endregion

        #region Class Methods

        public void setToggle(bool toggled)
        {
            if (toggled)
            {
                // Starting at zero scale before activation makes the 0.35 s ease-out-back tween
                // grow the marker from nothing with a slight overshoot; ignoreTimeScale keeps it
                // independent of Time.timeScale.
                toggle.transform.localScale = Vector3.zero;
                toggle.SetActive(true);
                iTween.ScaleTo(toggle, iTween.Hash(
                    "scale", Vector3.one, "time", 0.35f,
                    "easeType", iTween.EaseType.easeOutBack, "ignoreTimeScale", true));
            }
            else
                toggle.SetActive(false);
        }

        #endregion
    }
}
