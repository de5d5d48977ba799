/*
 * Shows a reusable modal message or error box that is configured by a Params object. The static
 * show helpers each fill a Params and pass it to showWith, which loads the window through the GUI
 * manager, swaps known server-style keys for localization keys, then calls the instance show
 * method. show picks either a plain OK button or a pay button, sets the button, title and
 * description texts, and adds the callbacks to the dialog's ok and cancel events. OK clicks and
 * successful pays both end in okHandle, which behaves according to closeOnOk from the last show.
 */
namespace GameGUI {
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    using Game.Auxiliary;

    public class MessageBoxWindow : GUIDialog {
        /// <summary>
        /// Maps raw message keys to localization keys; a key not listed here is used unchanged as a
        /// localization key. Both already_in_game and connection_error point to the same text.
        /// </summary>
        private static readonly Dictionary<string, string> KnownMessage = new Dictionary<string, string> {
            { "tournament_is_finished", "pvp/tournament_is_finished" },
            { "tournament_is_full", "pvp/tournament_is_full" },
            { "duplicate_found", "error/duplicate_user_found" },
            { "already_in_game", "error/connection_error" },
            { "name_is_already_use", "dialog/message/description/clanname_is_busy" },
            { "user_is_already_on_clan", "dialog/message/description/user_in_clan" },
            { "user_is_banned", "dialog/message/description/user_is_banned" },
            { "not_in_game", "error/not_in_game" },
            { "connection_error", "error/connection_error" },
        };

        /// <summary>
        /// Settings for one showing of the box. Only one of descriptionLocale and
        /// descriptionLocales is displayed, and descriptionLocale wins when it is not empty.
        /// </summary>
        public class Params {
            public string titleLocale;
            public string descriptionLocale;
            public string[] descriptionLocales;
            public object[] pathinjections;
            public string okButtonLocale = OkButtonLocale;
            /// <summary>
            /// The pay button label defaults to the same OK key, not a separate pay key.
            /// </summary>
            public string payButtonLocale = OkButtonLocale;
            public string cancelButtonLocale = CancelButtonLocale;
            /// <summary>
            /// OkCancel makes show activate the cancel button, and an active cancel button is also
            /// what lets the back button act.
            /// </summary>
            public ButtonsType buttonType = ButtonsType.Ok;
            public TitleType titleType = TitleType.message;
            public bool isSimpleText;
            public Game.Auxiliary.RecompenseHelper price;
            public Game.Auxiliary.RecompenseHelper recompense;
            public Action onOK;
            public Action onCancel;
            /// <summary>
            /// When false, pressing OK skips the base dialog's ok handling and only runs the ok
            /// event.
            /// </summary>
            public bool closeOnOk = true;
        }

        public enum ButtonsType {
            Ok = 0,
            OkCancel = 1
        }

        public enum TitleType {
            message = 0,
            error = 1
        }

        public Text titleLabel;
        public TextMeshProUGUI descriptionLabel;
        public Text descriptionLabelText;
        public Text okButtonLabel;
        public Image okButtonImg;
        public Text payButtonLabel;

        public Text cancelButtonLabel;
        public ButtonExtended okButton;
        public PayElement payButton;
        public ButtonExtended cancelButton;
        public RewardPanel rewardPanel;
        /// <summary>
        /// Copied from Params.closeOnOk on every show and read in okHandle.
        /// </summary>
        private bool _closeOnOk = true;
        /// <summary>
        /// Set through lockedOkBtn; it blocks OK only while _closeOnOk is true.
        /// </summary>
        private bool _lockedOkBtn;
        public const string OkButtonLocale = "dialog/button/ok";
        public const string CancelButtonLocale = "dialog/button/cancel";

        protected override void Awake() {
            base.Awake();
            // OK and a successful pay both call okHandle, so a price changes only which button is
            // visible, not what confirming does.
            okButton.onClick.AddListener(okHandle);
            payButton.onClickedCheckSuccess += okHandle;
            cancelButton.onClick.AddListener(cancelHandle);
            // Cancel and OK both take the dialog's safeTimer, so all three share one value.
            cancelButton.safeTimer = okButton.safeTimer = safeTimer;

            gameObject.GetComponent<Canvas>().sort(GUIConstant.Sorting.MessageBoxWindow);
        }

        public static void showMessage(string messageLocale) {
            var parameters = new Params { descriptionLocale = messageLocale, };
            showWith(parameters);
        }

        /// <summary>
        /// Write-only. Besides storing the flag, it swaps the OK button sprite between the locked
        /// and action sprites, so the button looks different while it blocks.
        /// </summary>
        public bool lockedOkBtn {
            set {
                _lockedOkBtn = value;
                okButtonImg.sprite = _lockedOkBtn ? GUIConstant.ButtonLocked : GUIConstant.ButtonAction;
            }
        }

        public static void showError(string[] errorLocales) {
            var parameters = new Params { titleType = TitleType.error, descriptionLocales = errorLocales, };
            showWith(parameters);
        }

        public static void showMessage(string messageLocale, Action onOK, bool showCancel) {
            var parameters = new Params {
                descriptionLocale = messageLocale,
                onOK = onOK,
                buttonType = showCancel ? ButtonsType.OkCancel : ButtonsType.Ok,
            };
            showWith(parameters);
        }

        public static void showMessage(string messageLocale, Action onOK, Action onCancel) {
            var parameters = new Params {
                descriptionLocale = messageLocale,
                onOK = onOK,
                onCancel = onCancel,
                buttonType = ButtonsType.OkCancel
            };
            showWith(parameters);
        }

        /// <summary>
        /// OkCancel is chosen if showCancel is set or onCancel is given, so passing a cancel
        /// callback alone is enough to show the cancel button.
        /// </summary>
        public static void showMessage(string messageLocale, string okButtonLocale,
                                       Action onOK, Action onCancel, bool showCancel = false) {
            var parameters = new Params {
                descriptionLocale = messageLocale,
                okButtonLocale = okButtonLocale,
                onOK = onOK,
                onCancel = onCancel,
                buttonType = (showCancel || onCancel != null) ? ButtonsType.OkCancel : ButtonsType.Ok
            };
            showWith(parameters);
        }

        public static void showError(string errorLocale) {
            var parameters = new Params { titleType = TitleType.error, descriptionLocale = errorLocale, };
            showWith(parameters);
        }

        public static void showError(string errorLocale, string okButtonLocale, Action onOK, bool closeOnOk = true) {
            var parameters = new Params {
                titleType = TitleType.error,
                descriptionLocale = errorLocale,
                okButtonLocale = okButtonLocale,
                onOK = onOK,
                closeOnOk = closeOnOk
            };
            showWith(parameters);
        }

        public static void showError(string[] errorLocales, string okButtonLocale, Action onOK, bool closeOnOk = true) {
            var parameters = new Params {
                titleType = TitleType.error,
                descriptionLocales = errorLocales,
                okButtonLocale = okButtonLocale,
                onOK = onOK,
                closeOnOk = closeOnOk
            };
            showWith(parameters);
        }

        /// <summary>
        /// Returns the loaded window so callers can change it after it is shown, for example
        /// through lockedOkBtn.
        /// </summary>
        public static MessageBoxWindow showWith(Params parameters) {
            var gui = TheGame.ioc.getClass<IGUIManager>(false);
            var self = gui.loadWindow<MessageBoxWindow>();
            // The key rewrite happens before show, so show only ever sees localization keys.
            // descriptionLocales is rewritten element by element in place, which also changes the
            // array the caller passed.
            tryReplaceWithKnownMessage(ref parameters.descriptionLocale);
            if(parameters.descriptionLocales != null)
                for(var i = 0; i < parameters.descriptionLocales.Length; i++)
                    tryReplaceWithKnownMessage(ref parameters.descriptionLocales[i]);

            self.show(parameters);
            return self;
        }

        /// <summary>
        /// Rewrites the referenced string only when it is a listed key; null, empty or unknown
        /// values are left as they are. Example: "user_is_banned" becomes
        /// "dialog/message/description/user_is_banned".
        /// </summary>
        private static void tryReplaceWithKnownMessage(ref string message) {
            string newMessage;
            if(!string.IsNullOrEmpty(message) && KnownMessage.TryGetValue(message, out newMessage))
                message = newMessage;
        }

        /// <summary>
        /// Sets every visible part from the parameters. Labels and panels whose scene reference is
        /// null are skipped by the checks below.
        /// </summary>
        public virtual void show(Params parameters) {
            show(true);
            if(cancelButton != null)
                cancelButton.gameObject.SetActive(parameters.buttonType == ButtonsType.OkCancel);
            // A price counts only when RecompenseHelperInfo reports it as non-empty; an empty
            // price falls through to the normal OK button.
            if(parameters.price != null && !RecompenseHelperInfo.getInfo(parameters.price).isEmpty) {
                payButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(false);

                payButton.required = parameters.price;
            } else {
                okButton.gameObject.SetActive(true);
                // getOrAddComponent keeps repeated shows from adding a second DefaultButton to the
                // same object.
                Platform.SceneUtils.getOrAddComponent<DefaultButton>(okButton.gameObject);
                if(payButton != null)
                    payButton.gameObject.SetActive(false);
            }

            // The callbacks are added to the dialog's events with +=, and a null callback adds
            // nothing.
            onOk += parameters.onOK;
            onCancel += parameters.onCancel;
            _closeOnOk = parameters.closeOnOk;
            // An empty button key leaves the label text from the previous show or from the prefab.
            if(!string.IsNullOrEmpty(parameters.okButtonLocale))
                okButtonLabel.text = localization.localized(parameters.okButtonLocale);
            if(payButtonLabel != null && !string.IsNullOrEmpty(parameters.payButtonLocale))
                payButtonLabel.text = localization.localized(parameters.payButtonLocale);
            if(cancelButtonLabel != null && !string.IsNullOrEmpty(parameters.cancelButtonLocale))
                cancelButtonLabel.text = localization.localized(parameters.cancelButtonLocale);

            var descriptionLocales = parameters.descriptionLocales;
            var descriptionLabelText = "";
            // Example: descriptionLocales {"a","b"} with no descriptionLocale gives the localized
            // text of a, a blank line, then the localized text of b.
            if(!string.IsNullOrEmpty(parameters.descriptionLocale)) {
                descriptionLabelText = localization.localized(parameters.descriptionLocale);
            } else if(descriptionLocales != null) {
                for(var i = 0; i < descriptionLocales.Length; i++) {
                    if(i > 0)
                        descriptionLabelText += "\n\n";
                    descriptionLabelText += localization.localized(descriptionLocales[i]);
                }
            }

            // isSimpleText chooses between the plain Text label and the TextMeshPro label, and
            // only the chosen one is made active.
            if(this.descriptionLabelText != null)
                this.descriptionLabelText.gameObject.SetActive(parameters.isSimpleText);

            if(descriptionLabel != null)
                descriptionLabel.gameObject.SetActive(!parameters.isSimpleText);

            // When the result is empty no text is written, so the active label keeps whatever it
            // held before.
            if(!string.IsNullOrEmpty(descriptionLabelText)) {
                if(parameters.isSimpleText) {
                    this.descriptionLabelText.text = descriptionLabelText;
                } else {
                    descriptionLabel.text = descriptionLabelText;
                }
            }

            // An explicit titleLocale wins; otherwise the title comes from titleType through
            // localization.translate.
            if(titleLabel != null) {
                if(parameters.titleLocale != null)
                    titleLabel.text = localization.localized(parameters.titleLocale);
                else
                    localization.translate(titleLabel, parameters.titleType);
            }

            // The reward panel is shown only for a non-empty recompense and is hidden otherwise,
            // so it never keeps rewards from an earlier show.
            if(rewardPanel != null) {
                if(parameters.recompense != null && !RecompenseHelperInfo.getInfo(parameters.recompense).isEmpty) {
                    rewardPanel.gameObject.SetActive(true);
                    rewardPanel.setRewards(parameters.recompense);
                } else {
                    rewardPanel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Back acts as cancel only when the cancel button is active; in an Ok-only box the back
        /// button does nothing here.
        /// </summary>
        public override void onBackButton() {
            if(cancelButton != null && cancelButton.gameObject.activeInHierarchy)
                cancelButton.onClick.Invoke();
        }

        /// <summary>
        /// With closeOnOk, the press goes to the base handler unless the button is locked. Without
        /// closeOnOk, the lock is not checked and only executeOkEvent runs.
        /// </summary>
        public override void okHandle() {
            if(_closeOnOk) {
                if(!_lockedOkBtn)
                    base.okHandle();
            } else {
                executeOkEvent();
            }
        }
    }
}
