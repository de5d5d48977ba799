/*
 * Each frame, lets the owner label grow toward its preferred width, but only into the space the
 * container leaves after reserving fixed minimum widths for the title, the ellipsis and the close
 * button. The title's preferred width follows its text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Other.TextEllipsis
{
    public class TextEllipsisLayoutGroup : MonoBehaviour
    {
        private const int TitleMinWidth            = 250;
        private const int CloseButtonMinWidth    = 100;
        private const int EllipsisPlusSpace        = 90;

        [SerializeField] private LayoutElement titleLayout;
        [SerializeField] private TextMeshProUGUI title;

        [SerializeField] private LayoutElement ownerLayout;
        [SerializeField] private TextMeshProUGUI owner;

        private float _allButOwnerMinWidth;

        #region LifeCycle
        private void Start()
        {
            titleLayout.minWidth    = TitleMinWidth;
            _allButOwnerMinWidth = TitleMinWidth + EllipsisPlusSpace + CloseButtonMinWidth;
        }

        private void Update()
        {
            owner.CalculateLayoutInputHorizontal();
            title.CalculateLayoutInputHorizontal();

            titleLayout.preferredWidth = title.preferredWidth;

            var freeSpace = GetComponent<RectTransform>().rect.width - _allButOwnerMinWidth;

            // For example, in a container 600 wide, 600 minus 440 leaves 160, so an owner that
            // prefers 220 gets a minimum width of 160.
            ownerLayout.minWidth = Mathf.Min(owner.preferredWidth, freeSpace);
        }
        #endregion
    }
}
