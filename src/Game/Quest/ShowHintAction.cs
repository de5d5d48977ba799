/*
 * Shows a tutorial hint widget with localized text on top of the current window, or the current
 * screen if there is no window. The widget is loaded under the global canvas, anchored and offset,
 * then reparented to that view and activated. Clicking it destroys it. When the view is the PVP
 * building window, the hint is hidden while that window's info sub-window is visible, and this is
 * checked again on each onReady.
 */
using Data;
using Data.Settings;
using GameGUI;
using GameGUI.Windows.PVPBuilding;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Quest
{
    [ActionData("hint", "UI/Show/Hint", "Show hint window (head: h1_title, text: h1_desc, image: h1_img)")]
    public class ShowHintActionData : BaseActionData
    {
        [ActionField("Description locale id:")]
        public string descLocaleId;

        [ActionField("Screen center offset:", 1)]
        public Position2D positionOffset = new Position2D();


        [ActionField("Screen anchor:", 2)]
        public Position2D screenAnchor = new Position2D(0.75f, 0f);

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("hint")]
    public class ShowHintAction : BaseAction<ShowHintActionData>
    {
        private readonly IGUILoader _guiLoader;
        private readonly IGUIManager _guiManager;
        private readonly ILocalization _localization;

        public ShowHintAction(ILog log, IGUILoader guiLoader, IGUIManager guiManager, ILocalization localization) :
            base(log)
        {
            _guiLoader = guiLoader;
            _guiManager = guiManager;
            _localization = localization;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            //dirty hack to find the scene
            var scene = (_guiManager.currentWindow as Component ?? _guiManager.currentScreen as Component);
            if (scene == null)
            {
                _log.LogError(LogTag, "couldn't find neither window nor screen to attach to");
                return;
            }

            var hint =
                _guiLoader.load("TutorialHint", UIType.Widget, GUICanvasGlobalContainer.globalCanvas.transform);
            hint.GetComponent<Button>().onClick
                .AddListener(() => { UnityEngine.Object.Destroy(hint.gameObject); });

            var rt = hint.GetComponent<RectTransform>();
            // Setting anchorMin and anchorMax to one point pins the hint to a spot instead of
            // stretching it. The default anchor (0.75, 0) lies three quarters across the bottom
            // edge, and positionOffset is measured from that point.
            rt.anchorMin = rt.anchorMax = data.screenAnchor.toVector();
            rt.anchoredPosition = data.positionOffset.toVector();
            // SetParent without a second argument keeps the world position computed under the
            // global canvas and adjusts the local values for the new parent.
            rt.SetParent(scene.transform);
            hint.gameObject.SetActive(true);
            hint.GetComponentInChildren<Text>().text = _localization.localizedOrKey(data.descLocaleId);


            var possibleBuildingWindow = scene as PVPBuildingWindow;
            if (possibleBuildingWindow != null)
            {
                // The null check covers a hint already destroyed by its click, since Unity's
                // overloaded == reports a destroyed object as null.
                System.Action<IGUIView> windowReady = (IGUIView x) =>
                {
                    if (hint != null)
                        hint.gameObject.SetActive(!possibleBuildingWindow.infoSubWindowVisible);
                };
                possibleBuildingWindow.onReady += windowReady;
                // Runs the check once now, so the hint starts hidden if the info sub-window is
                // already visible.
                windowReady(null);
            }

            actionEnd();
        }
    }
}
