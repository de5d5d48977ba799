/*
 * Colours and fills a region label from the region's state. It hides the label entirely while
 * invisible and colours it by lock or mission state. It also writes the localized name and
 * completed/total main quests. Visibility then depends only on the label's own three elements,
 * each shown only while in screen range.
 */
using Common;
using Data;
using Game.MapObjects.Data;
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.MapObjects.Labels
{
    /// <summary>
    /// Label of a region on the global map: its name and how many of its main quests are done.
    /// </summary>
    public class Region : Label
    {
        [SerializeField]
        private Image _labelBackground;
        [SerializeField]
        private Text _regionName;
        [SerializeField]
        private Text _regionProgress;

        private bool _isLocked;
        private LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public override void update(MapObject dataObj)
        {
            var region = (MapObjectRegion)dataObj;
            // An Invisible region deactivates the whole GameObject. All other states keep it
            // active.
            gameObject.SetActive(region.state != MapObjectRegion.State.Invisible);
            _isLocked = region.state == MapObjectRegion.State.Locked;

            // Locked gives ColorPaltry, MissionInactive ColorAction, MissinoActive
            // ColorActionExtra, and any other state ColorInfo.
            var color = _isLocked ? GUIConstant.ColorPaltry
                : region.state == MapObjectRegion.State.MissionInactive ? GUIConstant.ColorAction
                : region.state == MapObjectRegion.State.MissinoActive ? GUIConstant.ColorActionExtra
                : GUIConstant.ColorInfo;
            colorizeLabel(_labelBackground, color);
            // When region.id is null, the GameObject's name builds the localization path instead.
            _regionName.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.RegionName(region.id ?? gameObject.name));
            // With 3 of 5 main quests done this reads "3/5". A locked region shows no progress.
            _regionProgress.text = _isLocked ? string.Empty : string.Format("{0}/{1}", region.mainQuestsCompleted, region.mainQuestsCount);
        }

        protected override bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            // The base return value is discarded. Only the three elements below decide needShow.
            base.visibleElements(targetViewportPos, fieldOfView);

            bool needShow = false;
            visible(_labelBackground, isInScreenRange, ref needShow);
            visible(_regionName, isInScreenRange, ref needShow);
            // Progress stays hidden on locked regions, matching the empty text set in update.
            visible(_regionProgress, isInScreenRange && !_isLocked, ref needShow);
            return needShow;
        }
    }
}
