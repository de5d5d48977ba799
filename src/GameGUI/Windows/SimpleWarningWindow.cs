/*
 * Shows one shared warning dialog for a fixed set of shortage and clan situations, keyed by
 * ResourceType. The main show picks the buttons, title and localized text for the type, and for
 * some types makes OK open a store category. It also pushes the type on a static stack that is
 * popped when the dialog closes, so the same warning cannot open on top of itself. On the region
 * screen, the two hero warnings get an extra button that opens the hero store. A second show
 * overload displays parameters built by the caller and skips all of this bookkeeping.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Core;
using Game.Mission;
using Game.Store;
using GameGUI.Windows;
using Game;

namespace GameGUI.Windows
{
    public class SimpleWarningWindow: MessageBoxWindow
    {
        private const string LogTag = "SimpleWarningWindow";

        public enum ResourceType
        {
            NoHeroes,
            NotMaximumHeroes,
            NoGold,
            NoPremium,
            NoVIP,
            NoTechPoints,
            NoBattlePoints,
            NoAutoBattlePoints,
            NoClanPoints,
            NoStashPoints,
            DeleteClan,
            DeleteClanLead,
            ChangeClanLead,
            NoCurrency,
            NoCurrencyPremium,
            NoCurrencyGold,
            BuyShip,
        }

        /// <summary>
        /// Holds the types of the warnings opened through the main show that are still open, newest
        /// on top. It is static, so it is shared by every window instance and lasts as long as the
        /// process; each push is paired with a pop in that dialog's onClosed handler.
        /// </summary>
        private static Stack<ResourceType> _messageStack = new Stack<ResourceType>();

        /// <summary>
        /// Always false for this window, so whatever the base class does when hidePrevious is true
        /// does not happen when a warning opens.
        /// </summary>
        public override bool hidePrevious
        {
            get { return false; }
        }

        /// <summary>
        /// Checks only the top of the stack. With NoGold open, a second NoGold is a duplicate. A
        /// NoGold opened over NoVIP, which sits over another NoGold, is not, because NoVIP is on
        /// top. An empty stack never counts as a duplicate.
        /// </summary>
        public static bool isDuplicateMessageBox(ResourceType errorType)
        {
            if (!_messageStack.Any())
            {
                return false;
            }

            return _messageStack.Peek() == errorType;
        }

        /// <summary>
        /// Returns null instead of a window when the same warning is already on top, so callers
        /// must handle a null result.
        /// </summary>
        public static MessageBoxWindow show(ResourceType errorType, MessageBoxWindow.Params parameters = null)
        {
            if(isDuplicateMessageBox(errorType))
            {
                return null;
            }

            // Pushed before the window is built; the matching pop only runs once the dialog has
            // subscribed to onClosed further down.
            _messageStack.Push(errorType);

            IGUIManager guiManager = TheGame.ioc.getClass<IGUIManager>(false);
            SimpleWarningWindow messageBox = guiManager.loadWindow<SimpleWarningWindow>();
            Action onOk = null;

            // These defaults of OK and Cancel with an error title hold for any type whose case
            // does not change them. Examples are NoGold and DeleteClan.
            MessageBoxWindow.ButtonsType buttonType = ButtonsType.OkCancel;
            MessageBoxWindow.TitleType titleType = TitleType.error;

            switch(errorType)
            {
            case ResourceType.NoHeroes:
                buttonType = ButtonsType.Ok;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NotMaximumHeroes:
                titleType = TitleType.message;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoGold:
                onOk = ()=>
                {
                    StoreHelper.showStore(ProductCategory.gold);
                };
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoPremium:
                onOk = ()=>
                {
                    StoreHelper.showStore(ProductCategory.premium);
                };
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoTechPoints:
                onOk = ()=>
                {
                    StoreHelper.showStore(ProductCategory.tech_points);
                };
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoVIP:
                buttonType = ButtonsType.Ok;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoBattlePoints:
                buttonType = ButtonsType.Ok;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoAutoBattlePoints:
                buttonType = ButtonsType.Ok;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoClanPoints:
                buttonType = ButtonsType.Ok;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoStashPoints:
                buttonType = ButtonsType.Ok;
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.DeleteClan:
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.DeleteClanLead:
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.ChangeClanLead:
                translateDescriptionAndOk(errorType, messageBox);
                break;
            case ResourceType.NoCurrency:
                onOk = ()=>
                {
                    StoreHelper.showAnyCategoryStore();
                };
                translateDescriptionAndOk(errorType, messageBox);
                break;
            // Both currency variants reuse the NoCurrency texts but open different store
            // categories: premium here, gold below. Plain NoCurrency opens the store without
            // picking a category.
            case ResourceType.NoCurrencyPremium:
                onOk = ()=>
                {
                    StoreHelper.showStore(ProductCategory.premium);
                };
                translateDescriptionAndOk(ResourceType.NoCurrency, messageBox);
                break;
            case ResourceType.NoCurrencyGold:
                onOk = ()=>
                {
                    StoreHelper.showStore(ProductCategory.gold);
                };
                translateDescriptionAndOk(ResourceType.NoCurrency, messageBox);
                break;
            // Only BuyShip forwards the caller's pathinjections, which are formatted into the
            // localized description.
            case ResourceType.BuyShip:
                translateDescriptionAndOk(ResourceType.BuyShip, messageBox, parameters != null ? parameters.pathinjections : null);
                break;
            // An unknown type is only logged. The window is still pushed, shown and popped on
            // close, with default texts and no OK action.
            default:
                TheGame.ioc.getClass<ILog>(false).LogErrorFormat(LogTag, "uknown resource type '{0}'", errorType);
                break;
            }
            
            // Parameters given by a caller win completely: the buttonType and titleType chosen in
            // the switch are used only when no parameters were passed in.
            if(parameters == null)
            {
                parameters = new MessageBoxWindow.Params()
                {
                    okButtonLocale = null, 
                    descriptionLocale = null, 
                    titleType = titleType, 
                    buttonType = buttonType
                };
            }

            messageBox.onOk += onOk;
            // The pop happens on close whatever button was used, so the next identical warning can
            // open again.
            messageBox.onClosed += (IGUIView _) => { _messageStack.Pop(); };
            messageBox.show(parameters);

            // The extra hero store button is added only for the two hero types and only when the
            // current screen is a RegionScreen.
            bool appendHeroesButtonInRegionOnlyCase = errorType == ResourceType.NoHeroes || errorType == ResourceType.NotMaximumHeroes;
            if (appendHeroesButtonInRegionOnlyCase && guiManager.currentScreen as RegionScreen != null)
            {
                appendHeroesStoreButton(messageBox);
            }
                
            return messageBox;
        }

        /// <summary>
        /// This overload pushes nothing onto the stack and adds no close handler, so its windows
        /// are never deduplicated and never change isDuplicateMessageBox results.
        /// </summary>
        public static MessageBoxWindow show(MessageBoxWindow.Params parameters, Action onOK)
        {
            IGUIManager guiManager = TheGame.ioc.getClass<IGUIManager>(false);
            SimpleWarningWindow messageBox = guiManager.loadWindow<SimpleWarningWindow>();
            messageBox.onOk += onOK;
            messageBox.show(parameters);
            return messageBox;
        }

        /// <summary>
        /// Both texts come from the window's GUILocalized component and use the enum name as the
        /// key, so the component must exist on the dialog. When injections are given, the
        /// translated description is used as a format string. For example, a text "Buy {0}?" with
        /// injections ["X"] becomes "Buy X?".
        /// </summary>
        private static void translateDescriptionAndOk(ResourceType errorType, MessageBoxWindow redirectDialog, object[] injections = null)
        {
            GUILocalized localized = redirectDialog.gameObject.GetComponent<GUILocalized>();

            TextMeshProUGUI descriptionLabel = localized.translate(errorType.ToString(), redirectDialog.descriptionLabel);
            if(injections != null)
            {
                redirectDialog.descriptionLabel.text = string.Format(descriptionLabel.text, injections);
            }

            localized.translate(errorType.ToString(), redirectDialog.okButtonLabel);
        }

        /// <summary>
        /// Builds an action button with localized text in the same parent as the OK button.
        /// Clicking it closes the dialog, which runs its close handlers and pops the stack, and
        /// then opens the hero store.
        /// </summary>
        static void appendHeroesStoreButton(MessageBoxWindow redirectDialog)
        {
            string additionalButtonText = redirectDialog.gameObject.GetComponent<GUILocalized>().localized("dialog/heroes_collection/button/get_new");
            var additionalButton = GUIUtils.createButton(GUIConstant.ButtonAction, additionalButtonText);
            // Shares the dialog's safeTimer with the new button.
            additionalButton.safeTimer = redirectDialog.safeTimer;
            additionalButton.onClick.AddListener(()=>
            {
                redirectDialog.close();
                StoreHelper.showStore(ProductCategory.heroes);
            });

            GUIUtils.defaults(additionalButton, redirectDialog.okButton.transform.parent);

            // Takes over the OK button's sibling index, which moves OK one place later, so the new
            // button sits just before OK in the layout order.
            additionalButton.transform.SetSiblingIndex(redirectDialog.okButton.transform.GetSiblingIndex());
        }
    }
}
