/*
 * Builds a row of tab buttons from a hidden prefab and tracks the selected tab by index, raising
 * onSelected when the selection changes. After init, refresh applies the optional activity check
 * and moves the selection to the first enabled tab when needed. It also hides the whole row unless
 * at least two tabs are enabled. TabPanel<T> wraps a TabPanel so that enum values can address
 * tabs.
 */
using System;
using System.Collections.Generic;
using Platform;

namespace GameGUI
{
    using System;
    using System.Linq;
    using Common;
    using Data;
    using UnityEngine;
    using UnityEngine.UI;
    
	public class TabPanel : GUIView
	{
        /// <summary>
        /// Marks "no tab selected yet": _current starts with it, and changeCurrentTab skips
        /// deselecting while it holds it.
        /// </summary>
        private const int FakeStartTab = 999;

        public event Action<int> onSelected;

        private List<TabButton> _tabs;
        private int _current = FakeStartTab;

        private Func<int, bool> _isActiveCheck;


        [SerializeField]
        private TabButton _prefab;

        public int current
        {
            get { return _current; }
            set { changeCurrentTab(value); }
        }

        protected override void Awake()
        {
            base.Awake();
            // The prefab is only a template for duplicates, so it stays hidden.
            _prefab.gameObject.SetActive(false);
        }

        /// <summary>
        /// Finds the child "Divider" recursively, loads the widget into the divider's parent and
        /// places it right after the divider.
        /// </summary>
        public static TabPanel createAfterDivider(GameObject parent)
        {
            Transform divider = Platform.SceneUtils.findChildRecursive<Transform>(parent, "Divider");

            TabPanel resTab = TheGame.ioc.getClass<IGUILoader>(false).loadWidget<TabPanel>(divider.parent, false);
            resTab.transform.SetSiblingIndex(divider.GetSiblingIndex() + 1);
            resTab.name = "Tabs";
            return resTab;
        }

        /// <summary>
        /// Creates one button per name, with its index equal to its position in the array. No tab
        /// is selected until refresh runs or current is set.
        /// </summary>
        public TabButton[] init(string[] tabNames, Func<int, bool> isActiveCheck = null)
        {
            _tabs = new List<TabButton>();
            _isActiveCheck = isActiveCheck;
            for (int i = 0; i < tabNames.Length; i++)
            {
                TabButton resTabl = GUIUtils.dupe(_prefab);
                resTabl.name = resTabl.text.text = tabNames[i];
                resTabl.setSelected(false);

                // All closures share one for-loop variable, so without this copy every listener
                // would see tabNames.Length.
                int tabNumberSave = i;
                resTabl.button.onClick.AddListener(delegate
                {
                    changeCurrentTab(tabNumberSave);
                });

                resTabl.gameObject.SetActive(true);
                _tabs.Add(resTabl);
            }

            return _tabs.ToArray();
        }

        /// <summary>
        /// GetNames and GetValues return the same order, so tab i maps to values[i]. Each label is
        /// then translated by the GUILocalized found in a parent.
        /// </summary>
        public TabPanel<T> init<T>(Func<T, bool> isActiveCheck = null) where T : struct, IConvertible
        {
            string[] names = Enum.GetNames(typeof(T));
            var values = Enum.GetValues(typeof(T)) as T[];
            if (isActiveCheck == null)
            {
                init(names, null);
            }
            else
            {
                init(names, (index) => isActiveCheck(values[index]));
            }

            var localization = GetComponentInParent<GUILocalized>();
		    for (int j = 0; j < names.Length; j++)
		    {
		        localization.translate(_tabs[j]);
		    }

            return new TabPanel<T>(this);
        }

        public TabButton tabButton(int index)
        {
            return _tabs[index];
        }

        public void refresh()
        {
            refreshActiveTab();
            refreshEnabled();
        }

        private void refreshActiveTab()
        {
            if (_isActiveCheck != null)
            {
                for (int i = 0; i < _tabs.Count; i++)
                {
                    _tabs[i].isEnabled = _isActiveCheck(i);
                }
            }

            // When nothing is selected yet or the current tab is disabled, the first enabled tab
            // is selected. If no tab is enabled, the selection is left as it is.
            if (current == FakeStartTab || !_tabs[current].isEnabled)
            {
                int? tab = firstActiveTab();
                if (tab != null) current = tab.Value;
            }
        }

        private void refreshEnabled()
        {
            // With one enabled tab or none, the whole row is hidden.
            bool enable = _tabs.FindAll(item => item.isEnabled).Count > 1;
            gameObject.SetActive(enable);
        }

        private void changeCurrentTab(int current)
        {
            // Selecting the current index again does nothing and raises no event.
            if (_current != current)
            {
                if (_current != FakeStartTab) _tabs[_current].isSelected = false;
                _tabs[current].isSelected = true;
                _current = current;

                if (onSelected != null) onSelected(current);
            }
        }

        private int? firstActiveTab()
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                if (_tabs[i].isEnabled) return i;
            }
            return null;
        }
    }

    public class TabPanel<T> where T : struct, IConvertible
    {
        private readonly TabPanel _donor;
        private readonly T[] _tabsEnum;

        public TabPanel(TabPanel donor)
        {
            _tabsEnum = Utils.getEnumValues<T>();

            _donor = donor;
            _donor.onSelected += delegate(int s)
            {
                if (onSelected != null) onSelected(_tabsEnum[s]);
            };
        }

        public event Action<T> onSelected;

        public TabButton tabButton (T value)
        {
            // The index is Convert.ToInt16(value), so the enum's numeric values must be 0..n-1 in
            // declaration order for values and indices to agree.
            return _donor.tabButton(Convert.ToInt16(value));
        }

	    public T currentTab
	    {
	        // Valid only after a tab is selected; until then the donor holds the FakeStartTab
	        // sentinel.
	        get { return _tabsEnum[_donor.current]; }
            set { _donor.current = Convert.ToInt16(value); }
	    }

        public GameObject gameObject
        {
            get { return _donor.gameObject; }
        }
        public void refresh()
        {
            _donor.refresh();
        }
    }
}
