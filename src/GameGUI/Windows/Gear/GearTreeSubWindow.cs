/*
 * A crafting tree view that shows a target gear item, up to three recipe ingredient slots with
 * owned/required counts, and a history of items shown earlier. show pushes the previous target
 * onto a stack unless the target is unchanged or the new item is already in history. Each history
 * entry also gets a GearItem child under the history parent, kept in stack order. Clicking a
 * craftable ingredient, a history item or the back button raises onClicked with that wrapper.
 * History clicks also pop entries down to and including the clicked one. The gear model is
 * resolved lazily to wrap recipe entries with status.
 */
using System;
using System.Collections.Generic;
using Common;
using Game.Gear;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace GameGUI.Windows.Gear
{
    public class GearTreeSubWindow : MonoBehaviour
    {
        private const string LogTag = "GearTree";
        /// <summary>
        /// Only this many of the most recent history items stay visible.
        /// </summary>
        private const int ViewableHistoryCount = 2;
        [SerializeField] private Transform _itemHistoryParent;
        [SerializeField] private Transform _itemTargetParent;
        [SerializeField] private Transform _recipeLayout;
        [SerializeField] private Transform _itemOneParent;
        [SerializeField] private Transform _itemTwoParent;
        [SerializeField] private Transform _itemThreeParent;
        [SerializeField] private Image _recipePartsLink;
        [SerializeField] private RectTransform _craftArrow;
        [SerializeField] private Button _backHistoryButton;
        private GearItem _itemTarget;
        private GearItem _gearItemPrefab;
        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<IGearModel> _gearModel = new LazyInjection<IGearModel>();
        private readonly Stack<GearWrapper> _history = new Stack<GearWrapper>();
        private readonly List<GearItem> _recipeItems = new List<GearItem>(); 

        public event Action<GearWrapper> onClicked;
        /// <summary>
        /// The item currently shown as the target; null until the first show.
        /// </summary>
        private GearWrapper wrapper { get; set; }


        void Awake()
        {
            _gearItemPrefab = GearItem.prefab();
            _itemTarget = GUIUtils.dupe(_gearItemPrefab).defaults(_itemTargetParent) as GearItem;
            _recipeItems.Add(GUIUtils.dupe(_gearItemPrefab).defaults(_itemOneParent) as GearItem);
            _recipeItems.Add(GUIUtils.dupe(_gearItemPrefab).defaults(_itemTwoParent) as GearItem);
            _recipeItems.Add(GUIUtils.dupe(_gearItemPrefab).defaults(_itemThreeParent) as GearItem);
            _itemTarget.showSelected();
            _backHistoryButton.onClick.AddListener(() =>
            {
                // Back goes to the most recent entry, which is the top of the stack.
                var wrapper = _history.Peek();
                onClicked(wrapper);
                popHistory(wrapper);
            });
            toggleHistory();
        }


        public void show(GearWrapper wrapper)
        {
            var recipe = wrapper.templateTier.craft.reciped();
            if (this.wrapper != null && this.wrapper.inventoryId != wrapper.inventoryId && !Utils.has(_history, item => item.inventoryId == wrapper.inventoryId))
            {
                pushToHistory(this.wrapper);
            }
            this.wrapper = wrapper;
            _itemTarget.update(wrapper);
            updateRecipe(recipe);
            gameObject.SetActive(true);
        }


        /// <summary>
        /// Plays the crafted animation on the target, or on a history item, whose id matches.
        /// initAnimation runs first so the Animator is enabled. An unmatched id is ignored.
        /// </summary>
        public void showCrafted(string inventoryId)
        {
            GearItem found;
            if (_itemTarget.inventoryId == inventoryId)
            {
                found = _itemTarget;
            }
            else
            {
                var items = _itemHistoryParent.GetComponentsInChildren<GearItem>();
                found = Utils.find(items, item => item.inventoryId == inventoryId);
            }

            if (found == null)
            {
                return;
            }
            
            found.initAnimation();
            found.play(GearItem.Animation.Crafted);
        }


        private void pushToHistory(GearWrapper wrapper)
        {
            if (wrapper == null)
            {
                return;
            }
            _history.Push(wrapper);
            // History items are appended as the last child, so child order follows stack order
            // with the top last.
            var item = GUIUtils.dupe(_gearItemPrefab).defaults(_itemHistoryParent) as GearItem;
            appendArrow(item);
            item.update(wrapper);
            // Captures this wrapper so the click pops history down to and including it.
            item.onClick += () =>
            {
                onClicked(wrapper);
                popHistory(wrapper);
            };
            toggleHistory();
        }


        private void appendArrow(GearItem target)
        {
            var arrow = GUIUtils.dupe(_craftArrow);
            arrow.SetParent(target.transform, false);
        }


        /// <summary>
        /// Pops entries, destroying the last history child for each, until the given wrapper has
        /// been removed. DestroyImmediate keeps childCount correct inside the loop. For example,
        /// history A, B, C with C on top and wrapper B removes C and B, leaving A.
        /// </summary>
        private void popHistory(GearWrapper wrapper)
        {
            while (_history.Count > 0)
            {
                bool found = _history.Pop() == wrapper;
                var onePositionDown = _itemHistoryParent.childCount - 1;
                var target = _itemHistoryParent.GetChild(onePositionDown);
                DestroyImmediate(target.gameObject);
                if (found)
                {
                    break;
                }
            }
            toggleHistory();
        }


        private void toggleHistory()
        {
            bool visible = _history.Count > 0;
            _itemHistoryParent.gameObject.SetActive(visible);
            _backHistoryButton.gameObject.SetActive(visible);
            var historyCount = _history.Count;
            // For example, 3 entries give beginFrom 1, hiding child 0 and showing children 1 and
            // 2; with two or fewer entries, beginFrom is not positive and all are shown.
            var beginFrom = historyCount - ViewableHistoryCount;
            for (var i = 0; i < historyCount; i++)
            {
                var child = _itemHistoryParent.GetChild(i);
                child.gameObject.SetActive(i >= beginFrom);
            }
        }


        /// <summary>
        /// The recipe must have at most three entries, one for each slot created in Awake.
        /// </summary>
        private void updateRecipe(List<GearDataWithCount> recipe)
        {
            for (var i = 0; i < recipe.Count; i++)
            {
                var item = _recipeItems[i];
                var data = _gearModel.instance.wrapGear(recipe[i], -1, true);
                item.update(data);
                item.showCount(data.count, data.required);
                if (data.craftable)
                {
                    // The closure captures this iteration's data, because data is declared inside
                    // the loop.
                    item.onClick = () => { onClicked(data); };
                    item.button.interactable = true;
                }
                else
                {
                    item.button.interactable = false;
                }
            }
            foreach (Transform child in _recipeLayout)
            {
                // n recipe entries keep the first 2n-1 layout children active; for example, 2
                // entries show children 0 to 2.
                var active = child.transform.GetSiblingIndex() < recipe.Count * 2 - 1;
                child.gameObject.SetActive(active);
            }
            // The link graphic appears only when there are at least two ingredients.
            _recipePartsLink.gameObject.SetActive(recipe.Count > 1);
        }
    }
}
