/*
 * Drives the on-map label for an encounter. update hides the object entirely for Invisible.
 * Otherwise it caches locked, cooldown, completed and extra flags, picks the icon through setIcon,
 * colors the backgrounds, and writes the localized name and an episode progress string. It also
 * runs the cooldown timer from the encounter's remaining time. For a main encounter that is the
 * last episode of its parent mission, setIcon may swap in the picture of the region's completion
 * quest, found through the mission, region and quest libraries. visibleElements then combines the
 * cached flags with the screen-range state to toggle each element and scales that special icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;
using Data.GameObjects;
using System.Collections.Generic;
using System.Linq;
using Data;
using Game.MapObjects;
using Game.MapObjects.Data;
using Game.MapObjects.Library;
using Game.Quest;
using GameGUI;
using UnityEngine.EventSystems;

namespace Game.MapObjects.Labels
{
    public class Encounter : LabelWithPointer
    {
        [SerializeField]
        private GameObject _lastRegionIcon;

        [SerializeField]
        private Image _labelBackground;

        [SerializeField]
        private Image _iconBackground;

        [SerializeField]
        private Text _encounterName;

        [SerializeField]
        private Text _encounterProgress;

        [SerializeField]
        private Sprite _encounterMainSprite;

        [SerializeField]
        private Sprite _encounterExtraSprite;

        [SerializeField]
        private GameGUI.TimerRound _timer;

        private bool _isLocked;
        private bool _isCooldown;
        private bool _isCompleted;
        private bool _isLastRegion;
        private bool _isExtraEncounter;
        private string _parentID;
        /// <summary>
        /// Captured once in Awake, so the on-screen scaling in visibleElements always starts from
        /// the original size and never compounds.
        /// </summary>
        private Vector2 _orgIconSize;
        private LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public override GameGUI.Notification.NotificationType? notificationType
        {
            get
            {
                return GameGUI.Notification.NotificationType.RegionExtraEncounter;
            }
        }

        void Awake()
        {
            Image[] images = { _labelBackground };

            Material sharedMaterial = labelMaterialInstance;

            _iconBackground.material = sharedMaterial;
            _timer.OnPointerClick += OnPointerClick;
            _timer.showBack(GUIConstant.ColorCooldown);

            foreach (Image item in images)
            {
                item.material = sharedMaterial;
            }

            _pointerBackground.material = labelMaterialInstance;

            _orgIconSize = _icon.rectTransform.rect.size;
        }

        public override void update(MapObject dataObj)
        {
            MapObjectEncounter objEncounter = (MapObjectEncounter)dataObj;
            if (objEncounter.state == MapObjectEncounter.State.Invisible)
            {
                // The early return leaves all cached flags from the previous update in place.
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            _isExtraEncounter = objEncounter.isExtraEncounter;
            _isCompleted = (objEncounter.state == MapObjectEncounter.State.Finished);
            _isLocked = (objEncounter.state == MapObjectEncounter.State.Locked);
            _isCooldown = (objEncounter.state == MapObjectEncounter.State.OnCooldown);
            _parentID = objEncounter.parentId;

            setIcon();
            // Priority is locked, then cooling down, then extra, then the normal action color.
            Color mainLabelColor = _isLocked ? GUIConstant.ColorPaltry : _isCooldown ? GUIConstant.ColorCooldown : _isExtraEncounter ? GUIConstant.ColorActionExtra : GUIConstant.ColorAction;
            colorizeLabel(_labelBackground, mainLabelColor);
            colorizeShield(_iconBackground, mainLabelColor);

            _encounterName.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.EncounterName(gameObject.name));

            // During cooldown the timer takes the icon's place, so the icon and its shield are
            // hidden.
            _icon.gameObject.SetActive(!_isCooldown);
            _iconBackground.gameObject.SetActive(!_isCooldown);

            // With 2 of 5 episodes finished, this shows "(2/5)".
            _encounterProgress.text = _isCooldown ? string.Empty : string.Format("({0}/{1})", objEncounter.finishedEpisodes, objEncounter.episodesCount);

            if (_isCooldown)
            {
                _timer.showRemaining(objEncounter.cooldownRemaining(), objEncounter.cooldownDuration);
            }
            else
            {
                _timer.hide();
            }

            _encounterProgress.gameObject.SetActive(!_isCompleted);
        }

        /// <summary>
        /// Extra encounters always use the extra sprite. Main encounters use the completion-quest
        /// picture when one is found and fall back to the main sprite otherwise; only the first
        /// case sets _isLastRegion.
        /// </summary>
        void setIcon()
        {
            Sprite sprite = null;
            _isLastRegion = false;

            if (_isExtraEncounter)
            {
                sprite = _encounterExtraSprite;
            }
            else
            {
                sprite = tryGetLastRegionEncounterIcon();

                if (sprite == null)
                {
                    sprite = _encounterMainSprite;
                }
                else
                {
                    _isLastRegion = true;
                }
            }

            _icon.sprite = sprite;

            _lastRegionIcon.SetActive(!_isCompleted && _isLastRegion);
        }

        Sprite tryGetLastRegionEncounterIcon()
        {
            ISimpleLibrary<GOMissionTemplate> lib = TheGame.ioc.getClass<ISimpleLibrary<GOMissionTemplate>>(false);

            GOMissionTemplate regionMissionTemplate = lib.itemById(_parentID);
            if (regionMissionTemplate == null || regionMissionTemplate.episodes == null)
            {
                return null;
            }

            List<string> keys = regionMissionTemplate.episodes.Keys.ToList();

            // Keys sort as strings, so "ep10" comes before "ep2"; the last key after sorting
            // counts as the final episode.
            keys.Sort();
            // в случае, если квест основной и он последний,
            // то выбираем иконку из квеста завершения локации
            if (!keys.Contains(gameObject.name) || (keys.IndexOf(gameObject.name) != (keys.Count - 1)))
            {
                // Only the encounter whose GameObject name is the last sorted episode key goes on
                // to the region lookup; any other, or one absent from the episodes, keeps the
                // normal sprite.
                return null;
            }

            ISimpleLibrary<RegionTemplate> regionsLib = TheGame.ioc.getClass<ISimpleLibrary<RegionTemplate>>(false);

            string regionId = null;
            // The region searched for is the one whose root mission is this encounter's parent
            // mission template.
            regionsLib.find(template => template.root_mission == regionMissionTemplate.id,
                out regionId);

            if (string.IsNullOrEmpty(regionId))
            {
                return null;
            }

            RegionTemplate region = regionsLib.itemById(regionId);
            if (string.IsNullOrEmpty(region.complete_quest))
            {
                return null;
            }

            IQuestLibrary questLib = TheGame.ioc.getClass<IQuestLibrary>(false);
            QuestTemplate regionQuest = questLib.getQuest(region.complete_quest);
            if (regionQuest == null || string.IsNullOrEmpty(regionQuest.picture))
            {
                return null;
            }

            // Loads every sprite under that Resources path on each call and picks one by name; if
            // none matches, null is returned and setIcon falls back to the main sprite.
            List<Sprite> sprites = new List<Sprite>(Resources.LoadAll<Sprite>("GUI/Sprites/achievements"));
            Sprite iconSprite = sprites.Find(item => item.name == regionQuest.picture);
            return iconSprite;
        }

        override protected bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            base.visibleElements(targetViewportPos, fieldOfView);

            _animatorPreserves.SetBool(_isInCloseRangeParameter, fieldOfView < 23f);

            bool needShow = false;

            // On screen and not cooling down, the icon shows unless completed; otherwise it shows
            // only in pointer mode.
            visible(_icon, !_isCooldown && isInScreenRange ? !_isCompleted : isPointerMode, ref needShow);
            visible(_labelBackground, !_isCompleted && isInScreenRange, ref needShow);
            visible(_iconBackground, !_isCooldown && !_isCompleted && isInScreenRange, ref needShow);
            // Extra encounters never get an off-screen pointer, and neither do locked, cooling or
            // completed ones.
            visible(_pointerBackground, !_isExtraEncounter && !_isCompleted && !isInScreenRange && !(_isLocked || _isCooldown), ref needShow);
            visible(_encounterName, isInScreenRange, ref needShow);
            visible(_timer, _isCooldown && isInScreenRange, ref needShow);

            // The arrow container is toggled only for extra encounters and left as it is for main
            // ones.
            if (_isExtraEncounter)
            {
                visible(_labelArrowContainer, isInScreenRange, ref needShow);
            }

            visible(_lastRegionIcon.transform, !_isCompleted && _isLastRegion && isInScreenRange, ref needShow);

            if (_isLastRegion && _icon.gameObject.activeSelf)
            {
                // On screen the last-region icon is drawn at 80 percent of its original size, so a
                // 100 by 100 icon becomes 80 by 80; off screen it returns to full size.
                GUIUtils.setSize(_icon.rectTransform, _orgIconSize * (isInScreenRange ? 0.8f : 1f));
            }

            return needShow;
        }
    }
}
