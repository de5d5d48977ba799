/*
 * Builds the ship's tech-tree scene from the TechTreeScreen. On the first onSetTechTree it looks
 * up the SceneInfo for the current tech tree and spawns one hero per team member, each with a
 * distinct random animation. Later calls either refresh the cabin buff overlays, or block input
 * and reopen the player ship screen if the tech tree now belongs to another ship. Cabin overlays
 * are built lazily on objects tagged ShipCabin from the scene's buff parameters, and their
 * visibility follows the change_cabins_visible event. Subscriptions are made in Awake and removed
 * in OnDestroy.
 */
using Game.TechTree;
using System.Collections;
using Common;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameGUI;
using GameGUI.Screens;
using Platform;
using Core;
using UnityEngine.UI;
using Data.GameObjects;
using System;

namespace Game.ShipsBattle
{
    public class TechTreeRegionPresenter : MonoBehaviour
    {
        /// <summary>
        /// The {0} slot receives the AnimationParameters name chosen by getAnimation, forming the
        /// path that spawnHero passes to the resource manager.
        /// </summary>
        private const string AnimationPath = "TechTreeShips/CharacterAnimations/{0}";
        [SerializeField]
        private GameObject[] characters;
        [SerializeField]
        private GameObject cabinUIPrefub;

        [SerializeField]
        private TechTreeScreen techTreeScreen;

        private GameObject _currentHero;
        /// <summary>
        /// Maps room name to animation name for heroes spawned in the current scene. updateScene
        /// resets it, and getAnimation uses it to keep rooms and animations from repeating.
        /// </summary>
        private Dictionary<string, string> _choosenAnim;

        /// <summary>
        /// Scene settings matched by ship ident. It stays null when no entry matches, and then no
        /// heroes are spawned.
        /// </summary>
        private SceneInfo _sceneInfo;

        /// <summary>
        /// Tech tree ident the scene was built for, compared in updateShip to detect a switch to
        /// another ship.
        /// </summary>
        private string _currentShip;
        private bool _isInited;

        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        private readonly LazyInjection<IDefendersScreenModel> _model = new LazyInjection<IDefendersScreenModel>();
        private readonly LazyInjection<ITechTreeModel> _techTreeModel = new LazyInjection<ITechTreeModel>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();


        protected void Awake()
        {
            subscribe();
        }

        void Start()
        {

            // Releases any input block held under BlockSender.TechTree, the same sender that
            // reopenCoroutine blocks with.
            TheGame.ioc.getClass<IGameEffects>().unblockInput(BlockSender.TechTree);
        }

        protected void OnDestroy()
        {
            unSubscribe();
        }

        /// <summary>
        /// Handler for techTreeScreen.onSetTechTree: the first call builds the scene, then every
        /// call, the first included, runs updateShip.
        /// </summary>
        private void onSetTechTree()
        {
            if (!_isInited)
            {
                init();
            }

            updateShip();
        }

        private void unSubscribe()
        {
            _eventDispatcher.instance.removeEventListener("change_cabins_visible", changeCabinsVisible);
            if (techTreeScreen != null)
            {
                techTreeScreen.onSetTechTree -= onSetTechTree;
            }
        }

        private void subscribe()
        {
            // Removing first keeps a repeated subscribe from registering each handler twice.
            // techTreeScreen must be assigned here, since the += below has no null guard.
            unSubscribe();
            _eventDispatcher.instance.addEventListener("change_cabins_visible", changeCabinsVisible);
            techTreeScreen.onSetTechTree += onSetTechTree;
        }


        private void init()
        {
            // The ident is recorded before spawning, so later updateShip calls compare against the
            // ship this scene shows.
            _currentShip = techTreeScreen.techTree.ident;
            updateScene(_currentShip);
            _isInited = true;

        }

        private void updateShip()
        {
            // A different ident means the screen now holds another ship's tech tree, so the scene
            // is rebuilt by reopening instead of refreshing cabins in place.
            if (_currentShip != techTreeScreen.techTree.ident)
                TheGame.ioc.getClass<IHomeThreadHelper>().executeCoroutine(reopenCoroutine());
            else
                updateCabinsUI();
        }

        private IEnumerator reopenCoroutine()
        {
            // Input stays blocked for one second of real time, unaffected by Time.timeScale,
            // before the player ship screen is reopened.
            TheGame.ioc.getClass<IGameEffects>().blockInput(false, true, BlockSender.TechTree);
            yield return new WaitForSecondsRealtime(1f);
            TechTreeScreen.openPlayerShip();
        }

        private void updateScene(string name)
        {
            // A fresh map per scene lets every room and animation be picked again.
            _choosenAnim = new Dictionary<string, string>();
            _sceneInfo = GUIConstant.TechTreeSettings.scenes.find((x) => x.name == name);
            if (_sceneInfo != null)
            {
                var team = techTreeScreen.team;
                if (team != null)
                    for (int i = 0; i < team.Count; i++)
                    {
                        // A member is skipped when getAnimation finds no unused room and
                        // animation, e.g. a third member when the scene has only two rooms.
                        AnimationParameters anim = getAnimation();
                        if (anim != null)
                        {
                            spawnHero(team[i].id, anim.heroSpawn, anim.heroSpawnRotation, anim.name, i);
                        }
                    }
            }
        }

        private void updateCabinsUI()
        {
            // Cabins are found by tag on every refresh. The overlay is created only when a cabin
            // has no CabinInfo child yet, and later calls reuse it.
            var cabins = GameObject.FindGameObjectsWithTag("ShipCabin");
            foreach (var cab in cabins)
             {
                var cabin = cab.GetComponentInChildren<CabinInfo>();
                if (cabin == null)
                {
                    var parent = cab.transform.parent;
                    // The parent's GraphicRaycaster is replaced by PiratesGraphicsRaycaster before
                    // the overlay is added.
                    parent.gameObject.removeComponent<GraphicRaycaster>(true);
                    parent.gameObject.AddComponent<PiratesGraphicsRaycaster>();
                    var cabInfo = Instantiate(cabinUIPrefub, cab.transform).GetComponent<CabinInfo>();
                    var cabInfoRectTransform = cabInfo.GetComponent<RectTransform>();
                    cabInfoRectTransform.anchoredPosition = Vector2.zero;
                    cabin = cabInfo.GetComponent<CabinInfo>();
                    // The buff entry is matched by the cabin object's name, so every tagged cabin
                    // needs a buffsParameters entry with that name; otherwise Array.Find yields
                    // null and the next line throws.
                    var buffInfo = System.Array.Find(_sceneInfo.buffsParameters, buff => buff.name == cab.transform.name);
                    cabin.addAdditionalGO(buffInfo.outlineName, buffInfo.deckName);
                }
                string buffName = string.Empty;
                long buffTime = 0;

                // A locked tech tree shows no running upgrade, leaving buffName empty and buffTime
                // zero.
                if (!techTreeScreen.isLocked)
                {
                    buffName = _techTreeModel.instance.getUpgradingBuff(out buffTime);
                }

                string cabinName = cab.transform.name;
                cabin.setCabinName(cabinName);
                var buffMapper = _techTreeModel.instance.getBuff(techTreeScreen.techTree, cabinName);

                // Only the cabin whose name equals the upgrading buff gets the remaining time; all
                // others get 0.
                cabin.setBuffInfo(buffMapper, cabinName == buffName ? buffTime : 0);
                // Detaching before attaching keeps exactly one openUpgradeWindow handler per cabin
                // across repeated refreshes.
                cabin.onCabinClick -= openUpgradeWindow;
                cabin.onCabinClick += openUpgradeWindow;
                cabin.transform.localScale = Vector3.one;
                cabin.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }

        /// <summary>
        /// The event payload is cast to bool, so the dispatcher must pass a boxed bool. Cabins
        /// without an overlay yet are left alone.
        /// </summary>
        private void changeCabinsVisible(object isShowed)
        {
            var cabins = GameObject.FindGameObjectsWithTag("ShipCabin");

            foreach (var cab in cabins)
            {
                var cabin = cab.GetComponentInChildren<CabinInfo>();

                if (cabin != null)
                {
                    cabin.changeCabinVisible((bool)isShowed);
                }
            }
        }

        private void openUpgradeWindow(string buff_name)
        {
            techTreeScreen.openUpgradeBuff(buff_name);
        }

        /// <summary>
        /// Draws a random room and a random animation in it, accepting the pair only when neither
        /// the room nor the animation name is already in _choosenAnim, and returns null after 500
        /// rejected draws. Example: room A has animations x and y, room B has only x. If the first
        /// pick is A/x, every later draw fails because A is used and B's only animation x is taken,
        /// so the second call returns null.
        /// </summary>
        private AnimationParameters getAnimation()
        {
            var room = _sceneInfo.roomParameters;
            bool isNotChoosen = false;
            int numOfIter = 0;
            while (!isNotChoosen)
            {
                var ind = UnityEngine.Random.Range(0, room.Length);
                var animInd = UnityEngine.Random.Range(0, room[ind].animations.Length);
                var roomName = room[ind].name;
                var randAnimParam = room[ind].animations[animInd];
                if (!_choosenAnim.ContainsKey(roomName) && _choosenAnim.Values.All(x => x != randAnimParam.name))
                {
                    isNotChoosen = true;

                    _choosenAnim.Add(roomName, randAnimParam.name);
                    return randAnimParam;
                }

                ++numOfIter;
                if (numOfIter == 500)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves anchor characters[ind] to the spawn pose and resets the loaded hero's local
        /// transform under it, so the anchor alone places the hero. _currentHero ends up holding
        /// the last hero spawned.
        /// </summary>
        private void spawnHero(string heroId, Vector3 spawnPoint, Vector3 spawnRotation, string animationName, int ind)
        {
            IResourcesObjectFactory factory = TheGame.ioc.getClass<IResourcesObjectFactory>();
            _currentHero = factory.loadObject(ResourceType.Hero, heroId);

            characters[ind].transform.position = spawnPoint;
            characters[ind].transform.rotation = Quaternion.Euler(spawnRotation);
            _currentHero.transform.SetParent(characters[ind].transform);
            _currentHero.transform.localPosition = Vector3.zero;
            _currentHero.transform.localEulerAngles = Vector3.zero;
            _currentHero.transform.localScale = Vector3.one;

            var heroAnim = _currentHero.GetComponent<HeroController>();
            Debug.LogFormat("Animation name: {0}", animationName);
            // The clip is looked up through AnimationPath with the chosen name, then played with
            // enhance level 0.
            var sceneAnimi = _resourceManager.instance.getResource<AnimationClip>(string.Format(AnimationPath, animationName));

            heroAnim.playAnimationClip(sceneAnimi);
            heroAnim.setEnhance(0);
        }

    }
}
