/*
 * Displays one person entry in a carousel: a profile view, power and rating, and an optional
 * context menu toggled by clicking the entry. Data arrives through Init or SetData, which rewire
 * the click handlers, and setUserInfo fills in the numbers and profile. The owning list supplies
 * item click and unfocus callbacks via SetEnvironment. Clicking the profile view, or an entry that
 * is not clickable, calls the unfocus callback. Backgrounds and borders switch to the player
 * colours when id equals the playerId set from outside.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameGUI.Windows {
    public class PersonElement<T> : MonoBehaviour, ICarouselItem<T>, IDisposable {
        [SerializeField]
        protected GUILocalized guiLocalized;

        [SerializeField]
        protected Image backImg;

        [SerializeField]
        protected Image backPositionImg;

        [SerializeField]
        protected ProfileView _profileView;

        [SerializeField]
        protected TextMeshProUGUI power;

        [SerializeField]
        protected TextMeshProUGUI score;

        [SerializeField]
        protected Button clickElement;

        [SerializeField]
        protected Image line;

        [SerializeField]
        protected GameObject context;

        [SerializeField]
        private Button _ratingIcon;

        [SerializeField]
        private Button _powerIcon;

        protected string id;

        [NonSerialized]
        public string user_id;

        private string personName;

        private Data.GameObjects.ProfileStatus personStatus;

        protected string _playerId;

        /// <summary>
        /// When false, clicking the entry does not open the context menu and instead calls the
        /// unfocus callback.
        /// </summary>
        protected bool contextClickable = true;

        private const string Collection_power = "collection_power";

        private const string Player_rating = "player_rating";

        public string playerId {
            set {
                _playerId = value;
            }
        }

        ///
        /// <summary>Item click events</summary>
        ///
        private event Action<string> _onItemClick;

        private event Action _onItemsUnfocus;

        #region ICarouselItem implemetation

        public T Data {
            get;
            set;
        }

        public RectTransform Rect {
            get {
                return (RectTransform)transform;
            }
        }

        /// <summary>
        /// Subscribes profile clicks to the unfocus callback; OnDestroy removes the same handler.
        /// </summary>
        public virtual void Start() {
            if(context != null) {
                context.SetActive(false);
            }
            _profileView.init(100f);
            _profileView.onProfileClick += unfocusContext;
        }

        public virtual void OnDestroy() {
            _profileView.onProfileClick -= unfocusContext;
        }

        /// <summary>
        /// Closes any open context menu before showing new data, so a reused item does not keep the
        /// previous person's menu open.
        /// </summary>
        public void Init(T data) {
            if(context != null) {
                context.SetActive(false);
            }
            SetData(data);
        }

        /// <summary>
        /// Override this method for current item references.
        /// </summary>
        /// <param name="data">Data.</param>.
        public virtual void SetData(T data) {
            Data = data;
            if(context != null) {
                // Listeners are cleared before adding, so repeated SetData calls on a reused item
                // leave one handler per button rather than a growing stack. The two icon buttons
                // follow the same pattern.
                clickElement.onClick.RemoveAllListeners();
                clickElement.onClick.AddListener(delegate {
                    // Toggles the context menu and reports this entry's id through the item click
                    // callback.
                    if(contextClickable) {
                        context.SetActive(!context.activeSelf);
                        if(_onItemClick != null) {
                            _onItemClick(id);
                        }
                    } else {
                        unfocusContext();
                    }
                });
            }
            if(_ratingIcon != null) {
                _ratingIcon.onClick.RemoveAllListeners();
                _ratingIcon.onClick.AddListener(delegate {
                    Tooltip.show(Player_rating, _ratingIcon);
                });
            }
            if(_powerIcon != null) {
                _powerIcon.onClick.RemoveAllListeners();
                _powerIcon.onClick.AddListener(delegate {
                    Tooltip.show(Collection_power, _powerIcon);
                });
            }
        }

        /// <summary>
        /// Replaces both callbacks. Until this is called, clicks raise nothing because each call
        /// site checks for null.
        /// </summary>
        public void SetEnvironment(Action<string> onItemClick, Action onItemsUnfocus) {
            _onItemClick = onItemClick;
            _onItemsUnfocus = onItemsUnfocus;
        }

        public void Clear() {
            // do nothing
        }

        public void Dispose() {
            //do nothing
        }

        #endregion

        public void setUserInfo(string userId, Data.GameObjects.GOUserInfo user) {
            if(power != null) {
                power.text = user.power.ToString();
            }
            if(score != null) {
                score.text = user.rating.ToString();
            }
            this.user_id = userId;
            this._profileView.update(user_id);
            // The border is ColorAction for the entry whose id matches the player id, and
            // ColorInfo for all others.
            this._profileView.updateСustomBorder(this.id == _playerId ? GUIConstant.ColorAction : GUIConstant.ColorInfo);
        }

        /// <summary>Close context menu</summary>
        public void closeSubMenu() {
            context.SetActive(false);
        }

        /// <summary>
        /// Applies the other-clan colours first, then overrides them with the player colours when a
        /// non-null player id equals this entry's id.
        /// </summary>
        protected void setCustomback() {
            backImg.color = GUIConstant.OtherOurClanColor;
            changeLineColor(GUIConstant.OtherOurClanColor);
            if(backPositionImg != null) {
                backPositionImg.color = GUIConstant.ColorInfo;
            }
            if(_playerId != null && id == _playerId) {
                backImg.color = GUIConstant.PlayerClanColor;
                changeLineColor(GUIConstant.PlayerClanColor);
                if(backPositionImg != null) {
                    backPositionImg.color = id == _playerId ? GUIConstant.ColorAction : GUIConstant.ColorInfo;
                }
            }
        }

        protected void setCustomProfileBorder(Color color) {
            backPositionImg.color = color;
            _profileView.updateСustomBorder(color);
        }

        /// <summary>Change col of content LINE</summary>
        private void changeLineColor(Color currentColor) {
            if(line != null) {
                line.color = currentColor;
                Color col = line.color;
                // Alpha is forced after copying the colour, so the line is opaque whatever alpha
                // the given colour carried.
                col.a = 255f;
                line.color = col;
            }
        }

        private void unfocusContext() {
            if(_onItemsUnfocus != null) {
                _onItemsUnfocus();
            }
        }
    }
}
