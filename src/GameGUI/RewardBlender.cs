/*
 * Shows a short reward popup that either follows a world position on screen or sits above a UI
 * position. It destroys itself once its panel animation reaches "Done", whenever it is disabled,
 * or straight away when there is nothing to show.
 */
using Game;
using Game.Auxiliary;
using UnityEngine;
using UnityEngine.UI;
using GameGUI;
using System.Collections;
using Platform;
using Core;

namespace GameGUI
{
    public class RewardBlender : GUIView
    {
        [SerializeField]
        private RectTransform _container;

        [SerializeField]
        private RewardPanel _rewardPanel;

        [SerializeField]
        private Animator _rewardPanelAnimator;

        private RectTransform _rootCanvas
        {
            get
            {
                if (__rootCanvas == null)
                {
                    __rootCanvas = SceneUtils.findRoot<Canvas>(gameObject).GetComponent<RectTransform>();
                }
                return __rootCanvas;
            }
        }

        private RectTransform __rootCanvas;
        /// <summary>
        /// Set only by showWorld; while it is null, LateUpdate leaves the container where it is.
        /// </summary>
        Vector3? _worldPosition;

        void Start()
        {
            GUIUtils.sort(_rewardPanel.GetComponent<Canvas>(), GUIConstant.Sorting.CurrencyDiff);
        }

        void LateUpdate()
        {
            if (!_worldPosition.HasValue)
            {
                return;
            }

            var camera = Camera.main;
            if (camera == null)
            {
                return;
            }

            var pos = camera.WorldToViewportPoint(_worldPosition.Value);
            // Points behind the camera have a negative z; multiplying by its sign flips them so
            // that the projection stays on the visible side.
            pos = pos * Mathf.Sign(pos.z); // only +z

            // Viewport coordinates run from 0 to 1, so scaling by the root canvas size gives
            // canvas units. For example, (0.25, 0.5) on a 1920x1080 canvas becomes (480, 540).
            float x = pos.x * _rootCanvas.rect.width;
            float y = pos.y * _rootCanvas.rect.height;
            _container.anchoredPosition = new Vector2(x, y);
        }

        /// <summary>
        /// Any disable, including a parent being hidden, destroys the popup, so an instance is
        /// never reused.
        /// </summary>
        void OnDisable()
        {
            gameObject.disableDestroy();
        }

        public static RewardBlender load()
        {
            return TheGame.ioc.getClass<IGUILoader>().loadWidget<RewardBlender>();
        }

        public void showWorld(Vector3 worldPosition, RecompenseHelper recompense)
        {
            _worldPosition = worldPosition;
            // Anchoring at the bottom-left corner makes the anchoredPosition set in LateUpdate
            // count from the canvas origin.
            _container.anchorMin = _container.anchorMax = new Vector2(0, 0);
            show(recompense);
        }

        public void showUI(Vector3 uiPosition, RecompenseHelper recompense)
        {
            // Places the popup 40 units above the given UI point; it does not follow it
            // afterwards.
            transform.position = uiPosition + new Vector3(0, 40);
            show(recompense);
        }

        private void show(RecompenseHelper recompense)
        {
            if (recompense == null)
            {
                gameObject.disableDestroy();
                return;
            }

            // Negative amounts are clamped to zero, so a loss alone counts as an empty reward.
            var rewardInfo = new RecompenseHelper
            {
                exp = recompense.exp > 0 ? recompense.exp : 0,
                gold = recompense.gold > 0 ? recompense.gold : 0,
                premium = recompense.premium > 0 ? recompense.premium : 0,
                vip_points = recompense.vip_points > 0 ? recompense.vip_points : 0,
                tech_points = recompense.tech_points > 0 ? recompense.tech_points : 0,
                autobattle_points = recompense.autobattle_points > 0 ? recompense.autobattle_points : 0,
            };
            var info = RecompenseHelperInfo.getInfo(rewardInfo);

            if (info.isEmpty)
            {
                gameObject.disableDestroy();
                return;
            }

            _rewardPanel.setRewards(rewardInfo);
            show();
            StartCoroutine(waitAnimationAndDestroy());
        }

        /// <summary>
        /// Polls the animator's base layer once per frame until it enters the "Done" state.
        /// </summary>
        IEnumerator waitAnimationAndDestroy()
        {
            while (!_rewardPanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("Done"))
            {
                yield return null;
            }
            gameObject.disableDestroy();
        }
    }
}
