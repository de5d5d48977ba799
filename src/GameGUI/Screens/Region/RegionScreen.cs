using System.Collections.Generic;
using Core;
using GameGUI.Windows.Clan;
using GameGUI.Windows.HeroCollection;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// Screen of a sea region: the map objects of its scene and its pools of pooled objects; the
    /// region presenter fills them from the region model. Its HUD starts the hero collection and
    /// the clan windows.
    /// </summary>
    public class RegionScreen : GUIScreen
    {
        [SerializeField] private List<SceneObject> _sceneObjects = new List<SceneObject>();
        [SerializeField] private List<ObjectsPool> _sceneObjectsPool = new List<ObjectsPool>();
        [SerializeField] private Button _heroesButton;
        [SerializeField] private Button _clanButton;
        [SerializeField] private Button _clanInvitesButton;
        [SerializeField] private Button _clanCreateButton;

        public override bool isProfileButtonAvalible => true;

        public IEnumerable<SceneObject> sceneObjects { get { return _sceneObjects; } }
        public IEnumerable<ObjectsPool> sceneObjectsPool { get { return _sceneObjectsPool; } }

        protected override void Start()
        {
            base.Start();
            _heroesButton.onClick.AddListener(openHeroes);
            _clanButton.onClick.AddListener(openClan);
            _clanInvitesButton.onClick.AddListener(openClanInvites);
            _clanCreateButton.onClick.AddListener(openClanCreate);
        }

        private void openHeroes()
        {
            IoCHelper.instantiate<HeroCollectionPresenter>();
        }

        /// <summary>
        /// The player's own clan, or without one the ladder, where clans are searched and joined.
        /// </summary>
        private void openClan()
        {
            if (ClanGOHelper.isPlayerInClan)
                IoCHelper.instantiate<ClanPresenter>().showClan();
            else
                IoCHelper.instantiate<ClanLadderPresenter>();
        }

        private void openClanInvites()
        {
            IoCHelper.instantiate<ClanInvitesPresenter>();
        }

        private void openClanCreate()
        {
            IoCHelper.instantiate<CreateClanPresenter>().ChangeWindowMode(isCreate: true);
        }
    }
}
