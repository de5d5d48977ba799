/*
 * Server-backed model of the player's ship tech tree. It combines player buff state, buff
 * templates and ship templates into TechTreeBuffWrapper objects, checks buff requirements,
 * computes refunds, and sends level-up, unlock, skip, ship purchase and rename messages. Settings
 * come from the "settings" object of tech_tree.json, read in the constructor. Around each
 * tech_tree state change it caches the names of in-progress buffs first. Afterwards it raises
 * onBuffUpdatingComplete, onBuffUpdating for newly started buffs, and onShipUpdate.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Data.GameObjects;
using Data.Server;
using Data.Server.Game.TechTree;
using Game.Auxiliary;
using Game.Quest;
using Server;
using UnityEngine;
using Common;
using Platform;
using Game.Requirements;
using GameGUI.Windows.HeroCollection;

namespace Game.TechTree
{
    public class TechTreeModel : ServerModel, ITechTreeModel
    {
        private const string LogTag = "TechTreeModel";
        private const string SettingsPath = "tech_tree.json";
        private readonly ILog _log;
        private readonly IPlayerState _playerState;
        private readonly ISimpleLibrary<Buff> _buffLibrary;
        private readonly ISimpleLibrary<TechTree> _techTreeLibrary;
        private readonly IHeroCollectionModel _heroCollectionModel;

        private RecompenseParser recompenseParser = new RecompenseParser();

        public event Action<string> onBuffUpdating;
        public event Action<string> onBuffUpdatingComplete;
        public event Action onShipUpdate;
        public TechTreeUpgradeSettings _settings { get; private set; }

        private int playerHeroWeight;

        private ISchedulerTask _currentBuffSchedulerTask;

        private float _checkSendTime;

        /// <summary>
        /// Returns null when the player state or its inner state is missing.
        /// </summary>
        private GOTechTree tech_tree
        {
            get { return _playerState != null && _playerState.state != null ? _playerState.state.tech_tree : null; }
        }

        /// <summary>
        /// Filled by buffInWorkChangedBefore and read by buffInWorkChangedAfter.
        /// </summary>
        private List<string> _oldLevelUpBuffCache = new List<string>();

        public TechTreeModel(ILog log,
            IPlayerState playerState,
            Server.IServer server,
            IWritableStorage storage,
            IJsonToDictionary jsonToDict,
            ISimpleLibrary<TechTree> techTreeLibrary,
            ISimpleLibrary<Buff> buffLibrary,
            IHeroCollectionModel heroCollectionModel)
            : base(log, server, false)
        {
            _log = log;
            _playerState = playerState;
            _buffLibrary = buffLibrary;
            _techTreeLibrary = techTreeLibrary;
            this._heroCollectionModel = heroCollectionModel;

            var text = storage.readText(SettingsPath);
            // Only the top-level "settings" object is used; refund_coef is the field read below.
            _settings = MergeObjectUtility.asObject<TechTreeUpgradeSettings>(jsonToDict.parse(text, false)["settings"] as Dictionary<string, object>);

            // The before handler records the buffs in progress, and the after handler compares the
            // new state against that record.
            stateChangeTrack("tech_tree", buffInWorkChangedBefore, buffInWorkChangedAfter);
        }

        public string currentShip
        {
            get
            {
                return tech_tree == null ? string.Empty : tech_tree.ident;
            }
        }

        public List<string> getCurrentBuffs()
        {
            if (tech_tree == null)
                return new List<string>();

            // Buff ids come from the current ship's template, so buffs the player has never
            // started are included.
            return new List<string>(_techTreeLibrary.itemById(currentShip).buffs.Keys);
        }

        public TechTreeBuffWrapper getBuff(string buffName)
        {
            return getBuff(tech_tree, buffName);
        }

        /// <summary>
        /// playerBuffData is null when the player has no entry for the buff. The template lookup
        /// requires buffName to exist in the ship's template.
        /// </summary>
        public TechTreeBuffWrapper getBuff(GOTechTree techTree, string buffName)
        {
            var buffs = techTree.buffs;
            var wrapper = new TechTreeBuffWrapper(buffName)
            {
                buffData = _buffLibrary.itemById(buffName),
                playerBuffData = buffs.ContainsKey(buffName) ? buffs[buffName] : null,
                template = _techTreeLibrary.itemById(techTree.ident).buffs[buffName]
            };

            return wrapper;
        }

        public List<string> getAllShipsId()
        {
            return _techTreeLibrary.keys;
        }

        public TechTree getShipById(string shipId)
        {
            return _techTreeLibrary.itemById(shipId);
        }

        /// <summary>
        /// An unlocking buff takes precedence over an updating one. With neither, or with no tech
        /// tree, it returns null and time is -1.
        /// </summary>
        public string getUpgradingBuff(out long time)
        {
            string buffName = null;
            time = -1L;

            if (tech_tree != null)
            {
                if (tech_tree.unlocking_buff != null && !string.IsNullOrEmpty(tech_tree.unlocking_buff.name))
                {
                    buffName = tech_tree.unlocking_buff.name;
                    time = tech_tree.unlocking_buff.activate_time;
                }
                else if (tech_tree.updating_buff != null && !string.IsNullOrEmpty(tech_tree.updating_buff.name))
                {
                    buffName = tech_tree.updating_buff.name;
                    time = tech_tree.updating_buff.activate_time;
                }
            }

            return buffName;
        }

        /// <summary>
        /// Each requirement is checked against a single value: the number of heroes whose status is
        /// not open, the hero collection weight, or the player level. Any other entity is checked
        /// against 0. The result lists the entity names of the requirements that are met.
        /// </summary>
        public List<string> checkBuffRequirements(TechTreeBuffWrapper buffWrapper)
        {
            var completedReqirements = new List<string>();
            foreach (var requirement in buffWrapper.template.reqs)
            {
                int value = 0;

                if (requirement.entity == Requirement.Entity.hero_count)
                {
                    var playerCurrentHeroes = new List<PlayerHero>(_playerState.state.heroes.by_id.Values);
                    value = playerCurrentHeroes.FindAll(hero => hero.status != GOHeroStatus.open).Count;
                }

                if (requirement.entity == Requirement.Entity.total_hero_weight)
                {
                    value = _heroCollectionModel.collectionWeight;
                }

                if (requirement.entity == Requirement.Entity.player_level)
                {
                    value = _playerState.state.level;
                }

                if (RequirementsHelper.checkRequirement(requirement, value))
                {
                    completedReqirements.Add(requirement.entity.ToString());
                }
            }
            return completedReqirements;
        }

        /// <summary>
        /// Holds the last seen count of met requirements for each buff id. The first sighting only
        /// seeds it, with 0 while the tree is locked.
        /// </summary>
        private Dictionary<string, int> _lastCompleteReq = new Dictionary<string, int>();
        /// <summary>
        /// Returns true when a buff's met-requirement count changed since the last call and all its
        /// requirements are now met. While locked, counts are not updated. Example: a buff with 3
        /// requirements stored at 2 now meets 3, so it stores 3 and returns true; the next call
        /// with 3 returns false.
        /// </summary>
        public bool isSendNotif()
        {
            bool isSend = false;
            bool isLocked = _playerState.state.getGlobalFlag(GlobalFlags.tech_tree_lock);
            var upgBuffs = getCurrentBuffs();
            foreach (var buff in upgBuffs)
            {
                var wrap = getBuff(buff);
                var reqs = checkBuffRequirements(wrap);
                if (_lastCompleteReq.ContainsKey(buff))
                {
                    if (_lastCompleteReq[buff] != reqs.Count && !isLocked)
                    {
                        _lastCompleteReq[buff] = reqs.Count;
                        if (reqs.Count == wrap.template.reqs.Count)
                            isSend = true;
                    }
                }
                else
                {
                    _lastCompleteReq.Add(buff, isLocked ? 0 : reqs.Count);
                }
            }
            return isSend;
        }

        public int getRefundPercent()
        {
            // Truncated toward zero: refund_coef 0.5 gives 50.
            return (int)(_settings.refund_coef * 100);
        }

        /// <summary>
        /// Adds up the tech_points of every level from min_level to the level reached, plus one
        /// level for the buff in progress, then scales the total by refund_coef and rounds up.
        /// Example: levels 1 and 2 reached, rewarding 10 and 15 tech points, with coefficient 0.5
        /// give ceil(12.5) = 13.
        /// </summary>
        public int getRefundCount()
        {
            int refCount = 0;
            var buffList = getCurrentBuffs();
            long t;
            var upgradingBuff = getUpgradingBuff(out t);
            foreach (var item in buffList)
            {
                var buffWrapper = getBuff(item);
                var buff = buffWrapper.template;
                for (int i = buff.min_level; i <= buff.max_level; i++)
                {
                    // A buff without playerBuffData has no level reached yet; the
                    // in-progress buff counts one level higher.
                    var curLvl = buffWrapper.playerBuffData != null ? buffWrapper.playerBuffData.current_lvl : buff.min_level - 1;
                    var lvl = upgradingBuff == item ? curLvl + 1 : curLvl;
                    if (i <= lvl)
                    {
                        // Element 1 of the level entry holds the reward; entries that do not parse
                        // to a RecompenseHelper add nothing.
                        var rRecomp = recompenseParser.parse(buff.levels[i][1]) as RecompenseHelper;
                        if (rRecomp != null)
                        {
                            refCount += rRecomp.tech_points;
                        }
                    }
                }
            }

            return (int)Math.Ceiling(refCount * _settings.refund_coef);
        }

        /// <summary>
        /// upgrade sends a level-up; any other method sends an unlock.
        /// </summary>
        public void buffLevelUp(string buffName, TechTreeBuffWrapper.BuffLevelUpMethod levelUpMethod)
        {
            if (levelUpMethod == TechTreeBuffWrapper.BuffLevelUpMethod.upgrade)
            {
                Server.sendMessage(new SMTechTreeLevelUp(buffName));
            }
            else
            {
                Server.sendMessage(new SMTechTreeUnlockBuff(buffName));
            }
        }

        public void buffSkipTime()
        {
            Server.sendMessage(new SMTechTreeSkipTime());
        }

        public void buyNewShip(string shipName)
        {
            Server.sendMessage(new SMTechTreeBuyNewShip(shipName));
        }

        public void changeShipName(string shipName)
        {
            Server.sendMessage(new SMTechTreeChangeShipName(shipName));
        }

        /// <summary>
        /// Rebuilt before every change from the names of the unlocking and updating buffs.
        /// </summary>
        private void buffInWorkChangedBefore(string command, Dictionary<string, object> message)
        {
            _oldLevelUpBuffCache = new List<string>();

            if (tech_tree != null)
            {
                if (tech_tree.unlocking_buff != null && !string.IsNullOrEmpty(tech_tree.unlocking_buff.name))
                {
                    _oldLevelUpBuffCache.Add(tech_tree.unlocking_buff.name);
                }

                if (tech_tree.updating_buff != null && !string.IsNullOrEmpty(tech_tree.updating_buff.name))
                {
                    _oldLevelUpBuffCache.Add(tech_tree.updating_buff.name);
                }
            }
        }

        /// <summary>
        /// Cached names are reported complete only when no buff is left in progress. An in-progress
        /// buff absent from the cache is reported as starting. Example: cache [a] and now updating
        /// b reports b starting but no completion for a. onShipUpdate fires on every change.
        /// </summary>
        private void buffInWorkChangedAfter(string command, Dictionary<string, object> message)
        {
            for (int i = 0; i < _oldLevelUpBuffCache.Count; i++)
            {
                if ((tech_tree.unlocking_buff == null || string.IsNullOrEmpty(tech_tree.unlocking_buff.name)) &&
                    (tech_tree.updating_buff == null || string.IsNullOrEmpty(tech_tree.updating_buff.name)))
                {
                    if (onBuffUpdatingComplete != null)
                    {
                        onBuffUpdatingComplete.Invoke(_oldLevelUpBuffCache[i]);
                    }
                }
            }

            if (tech_tree.unlocking_buff != null && !string.IsNullOrEmpty(tech_tree.unlocking_buff.name) &&
                !_oldLevelUpBuffCache.Contains(tech_tree.unlocking_buff.name))
            {
                if (onBuffUpdating != null)
                {
                    onBuffUpdating.Invoke(tech_tree.unlocking_buff.name);
                }
            }

            if (tech_tree.updating_buff != null && !string.IsNullOrEmpty(tech_tree.updating_buff.name) &&
                !_oldLevelUpBuffCache.Contains(tech_tree.updating_buff.name))
            {
                if (onBuffUpdating != null)
                {
                    onBuffUpdating.Invoke(tech_tree.updating_buff.name);
                }
            }


            if (onShipUpdate != null)
            {
                onShipUpdate.Invoke();
            }
        }


    }
}
