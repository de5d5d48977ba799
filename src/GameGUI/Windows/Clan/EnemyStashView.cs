/*
 * Shows another clan's stash: the total clan points and the amount that can be captured, each in
 * its own reward panel in the action colour. Start loads the background sprite from the "Stash"
 * bundle. When a localizer is assigned, it also translates the subtitle and resizes the header to
 * fit.
 */
using Data;
using Game.Auxiliary;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class EnemyStashView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI subName;
        [SerializeField]
        private RectTransform headBackRect;

        [SerializeField]
        private Image backImg;
        [SerializeField]
        private RewardPanel fillAmount;
        [SerializeField]
        private RewardPanel captureAmount;
        [SerializeField]
        private GUILocalized guiLocalized;

        //------------------------------------------------------------------------------------------------------------//
        readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        //------------------------------------------------------------------------------------------------------------//

        public void Start()
        {
            backImg.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "Stash", "Stash_bkg");
            // The localizer and header rect are optional; without the localizer the subtitle is
            // left as is.
            if (guiLocalized != null)
            {
                guiLocalized.translate("enemy", subName);
                if (headBackRect != null)
                {
                    GUIUtils.updateTitleSize(headBackRect, subName);
                }
            }
        }

        /// <summary>
        /// Both values are wrapped as clan points so the reward panels draw them with the clan
        /// points presentation.
        /// </summary>
        public void setStashData(int allStash ,int captureStash)
        {
            fillAmount.setRewards(new RecompenseHelper {clan_points = allStash}, item=> item.additionalTextColor = GUIConstant.ColorAction);
            captureAmount.setRewards(new RecompenseHelper {clan_points = captureStash}, item => item.additionalTextColor = GUIConstant.ColorAction);
        }
    }
}
