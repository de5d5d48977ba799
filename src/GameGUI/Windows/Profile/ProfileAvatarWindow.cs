/*
 * A dialog for choosing a profile portrait and editing the player name. show builds one titled
 * container per avatar group by cloning hidden template objects, tints each tile's background by
 * group, greys out locked portraits and attaches requirement tooltips. Clicking an available tile
 * goes through setPlayerAvatar, which keeps one highlighted tile in _currentSelected and copies
 * its sprite into the large preview. profileAvatarImage reads and writes that selection by sprite
 * name, searching the ProfileAvatar components under _portraits. The apply button raises onApply.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.GameObjects;
using Data.Settings;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Profile
{
    public class ProfileAvatarWindow : GUIDialog, IProfileEditView
    {
        #region Inner types

        private const string LogTag = "ProfileAvatarWindow";

        #endregion

        #region Class Variables

        [SerializeField] private Image      _profileAvatar;
        [SerializeField] private InputField _profileName;
        [SerializeField] private Transform  _portraits;

        [SerializeField] private TextMeshProUGUI _groupNamePrefab;
        [SerializeField] private Transform       _groupContainerPrefab;
        [SerializeField] private ProfileAvatar   _avatarPrefab;

        [SerializeField] private Material _grayscaleMaterial;

        [SerializeField] private Button _applyButton;

        /// <summary>
        /// The single tile currently highlighted; null until the first selection.
        /// </summary>
        private ProfileAvatar _currentSelected;

        private readonly LazyInjection<ILog>   _log               = new LazyInjection<ILog>();
        #endregion

        #region Properties

        public string profileName
        {
            get { return _profileName.text;}
            set { _profileName.text = value; }
        }

        public string profileAvatarImage
        {
            // Returns the preview sprite's name, or an empty string before any portrait has been
            // chosen.
            get { return _profileAvatar.sprite == null ? string.Empty : _profileAvatar.sprite.name; }
            set
            {
                var avatars = _portraits.GetComponentsInChildren<ProfileAvatar>();
                // Matches on sprite name, the same value the getter returns, so a name read back
                // selects the same tile again.
                var found = Utils.find(avatars, avatar => avatar.avatar.sprite.name == value);
                if (found == null)
                {
                    _log.instance.LogErrorFormat(LogTag, "portrait picture '{0}' not found, setting first one", value);
                    // Falls back to the first tile so that the preview and the highlight still
                    // show a portrait.
                    found = avatars[0];
                }
                setPlayerAvatar(found);
            }
        }

        #endregion

        #region Events

        public event Action onApply;

        #endregion

        #region Unity lifecycle

        protected override void Awake()
        {
            base.Awake();

            // The prefab fields are hidden templates that show clones with dupe; deactivating them
            // keeps the originals from appearing as entries.
            _avatarPrefab.gameObject.SetActive(false);

            _groupNamePrefab.gameObject.SetActive(false);

            _groupContainerPrefab.gameObject.SetActive(false);

            // The lambda reads onApply at click time, so handlers subscribed after Awake are still
            // invoked.
            _applyButton.onClick.AddListener(() => { onApply(); });
        }

        #endregion

        #region Class Methods

        public void show(Dictionary<string, List<AvatarWrapper>> avatars)
        {
            // Background colour for every group other than "default" and "vip": the rare-rarity
            // level border colour.
            var color              = GUIConstant.settings.rarityColors(GOHeroRarity.rare).levelBorder;

            foreach (var group in avatars)
            {
                var groupName = group.Key;
                // The shared title template is translated in place and then cloned, so each clone
                // keeps its own group's title.
                localization.translate(_groupNamePrefab, groupName);
                _groupNamePrefab.dupe().gameObject.SetActive(true);

                var wrappers = group.Value;
                var container = _groupContainerPrefab.dupe();
                for (int i = 0; i < wrappers.Count; i++)
                {
                    var wrapper = wrappers[i];
                    var avatar  = _avatarPrefab.dupe();
                    var image   = GUIConstant.getAvatar(wrapper.template.image_id);
                    avatar.name         = wrapper.id;
                    avatar.avatar.sprite = image;
                    // Only available avatars get a selection handler. Locked ones are drawn with
                    // the grayscale material instead. Independently, any tile with an open_message
                    // gets a tooltip on click.
                    if (wrapper.available)
                        avatar.onClick += () => { setPlayerAvatar(avatar); };
                    else
                        avatar.avatar.material = _grayscaleMaterial;
                    if (!string.IsNullOrEmpty(wrapper.template.open_message))
                        appendRequirementsTooltip(avatar, wrapper.template.open_message);
                    // "default" gets white, "vip" gets the VIP rewards colour, and any other group
                    // gets the rare border colour. The value is stored in backColor so that
                    // setPlayerAvatar can restore it on deselection.
                    avatar.backColor    = groupName == "default" ? Color.white : groupName == "vip" ? GUIConstant.settings.miscellaniosColors.vipRewardsColor : color;
                    avatar.back.color   = avatar.backColor;
                    avatar.transform.SetParent(container);
                    avatar.gameObject.SetActive(true);
                }

                container.gameObject.SetActive(true);
            }

            base.show();
        }

        private void appendRequirementsTooltip(ProfileAvatar target, string pathInject)
        {
            // Built once per tile and reused by every click on it.
            var tooltipSettings = new Tooltip.Settings(Tooltip.Type.avatar_requirements, pathInject, target.gameObject);
            var button          = target.gameObject.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                // Each click loads a new tooltip panel under the tile's transform.
                var tooltip = guiLoader.instance.loadPanel<Tooltip>(target.transform);
                tooltip.show(tooltipSettings);
            });
        }

        private void setPlayerAvatar(ProfileAvatar donor)
        {
            // Clicking the current tile again does nothing, so its marker animation is not
            // replayed.
            if (donor == _currentSelected)
                return;

            if (_currentSelected != null)
            {
                _currentSelected.setToggle(false);
                // Restores the previous tile's own group colour, not a fixed colour.
                _currentSelected.back.color = _currentSelected.backColor;
            }

            donor.setToggle(true);

            donor.back.color = GUIConstant.ColorAction;
            _currentSelected = donor;

            // The preview sprite is what profileAvatarImage reads back.
            _profileAvatar.sprite = donor.avatar.sprite;
        }

        #endregion
    }
}
