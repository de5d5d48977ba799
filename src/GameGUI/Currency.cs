/*
 * Currency bar that builds one CurrencyItem per currency selected by the serialized type mask and
 * keeps it in step with player wealth. Displayed values are wealth minus recompense still pending
 * accrual. Recompense changes animate each item from the old amount to the new one, or set it
 * directly when the bar is hidden. Model wealth changes trigger a validation that snaps every item
 * to the current wealth. While the bar is active, that validation is delayed by resetting one
 * scheduled task. Global flag changes toggle the autobattle, clan and tech point items.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data;
using Data.GameObjects;
using Data.Server;
using Game;
using Game.Auxiliary;
using Game.Quest;
using GameGUI.Animations;
using Server.Auxiliary;
using UnityEngine;

namespace GameGUI
{
    public class Currency : MonoBehaviour
    {
        private const string LogTag = "Currency";
        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();
        private readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();
        private readonly LazyInjection<IGameModel> _gameModel = new LazyInjection<IGameModel>();
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        private readonly LazyInjection<IRecompenseAccruer> _recompenseAccruer = new LazyInjection<IRecompenseAccruer>();
        
        /// <summary>
        /// A bit mask: each set single-currency bit gets its own item in loadStats.
        /// </summary>
        [SerializeField] private Currency.Type _type;
        
        /// <summary>
        /// Holds only the currencies that were loaded; every update loops over these keys.
        /// </summary>
        private readonly Dictionary<Type, CurrencyItem> _values = new Dictionary<Type, CurrencyItem>();
        private ISchedulerTask _validateCurrenciesTask;

        /// <summary>
        /// Single currencies are distinct bits, so combined members such as gold_premium are ORs
        /// that checkFlag can test bit by bit. techpoints_premium and premium_techpoints share the
        /// same value.
        /// </summary>
        public enum Type
        {
            none = 0,

            gold = 1 << 0,
            premium = 1 << 1,
            vip_points = 1 << 2,

            battle_points = 1 << 3,
            autobattle_points = 1 << 4,
            clan_points = 1 << 5,

            clan_rating = 1 << 6,
            
            tech_points = 1 << 7,

            gold_premium = gold | premium,
            gold_premium_battlepoints = gold_premium | battle_points,
            gold_premium_autobattlepoints = gold_premium | autobattle_points,
            gold_premium_clanpoints = gold_premium | clan_points,
            gold_premium_clanpoints_techpoints = gold_premium | clan_points | tech_points,
            gold_premium_techpoints = gold_premium | tech_points,
            premium_techpoints = premium | tech_points,
            gold_vippoints = gold | vip_points,
            gold_premium_vippoints = gold_premium | vip_points,
            techpoints_premium = premium | tech_points
        }

        public Type type
        {
            get { return _type; }
            set { _type = value; }
        }

        private void Start()
        {
            loadStats();
            updateCurrenciesEnabled();
            // subscribing onto model change and sheduling validation
            _gameModel.instance.onDataChanged.addEventListener(Data.Server.RMPath.addUserAlias("wealth"), validateCurrenciesOrSchedule);
            _eventDispatcher.instance.addEventListener("global_flags_changed", updateCurrenciesEnabled);
            // The handle is kept so that wealth changes can push the validation back instead of
            // scheduling new tasks.
            _validateCurrenciesTask = _scheduler.instance.schedule(2500, validateCurrencies);
            _recompenseAccruer.instance.onRecompenseChanged += updateStats;
        }

        private void OnDestroy()
        {
            _gameModel.instance.onDataChanged.removeEventListener(Data.Server.RMPath.addUserAlias("wealth"), validateCurrenciesOrSchedule);
            _eventDispatcher.instance.removeEventListener("global_flags_changed", updateCurrenciesEnabled);
            _recompenseAccruer.instance.onRecompenseChanged -= updateStats;
        }

        /// <summary>
        /// Each item is moved to the front as it loads, so the last loaded appears first. With
        /// every bit set, the visual order is battle, autobattle, gold, premium, clan, tech.
        /// </summary>
        private void loadStats()
        {
            RecompenseHelper totalPending = _recompenseAccruer.instance.totalPending;
            // Pending recompense is subtracted so those amounts show up later as an animated
            // increase instead of being shown at once.
            PlayerWealth wealthBeforeBattle = _playerState.instance.state.wealth.minus(totalPending);
            checkLoadCurrency(Type.tech_points, wealthBeforeBattle);
            checkLoadCurrency(Type.clan_points, wealthBeforeBattle);
            checkLoadCurrency(Type.premium, wealthBeforeBattle);
            checkLoadCurrency(Type.gold, wealthBeforeBattle);
            checkLoadCurrency(Type.autobattle_points, wealthBeforeBattle);
            checkLoadCurrency(Type.battle_points, wealthBeforeBattle);
        }

        private void updateStats(PlayerWealth wealthBefore, PlayerWealth wealthAfter)
        {
            // Animating makes no sense while the bar is not in the active hierarchy, so the values
            // are set outright instead.
            bool immediate = !gameObject.activeInHierarchy;
            foreach (var type in _values.Keys)
                updateStat(type, byType(type, wealthBefore), byType(type, wealthAfter), immediate);
        }

        private void updateStat(Type type, int valueWas, int valueNow, bool immediate)
        {
            // Unchanged values and currencies without an item are skipped, which also avoids
            // animating a zero diff.
            if (valueNow == valueWas || !_values.ContainsKey(type))
                return;
            var statItem = _values[type];
            if (immediate)
                statItem.set(valueNow);
            else
                statItem.update(valueWas, valueNow);
        }

        private void checkLoadCurrency(Type type, PlayerWealth wealth)
        {
            // For example, a mask of gold_premium loads only gold and premium, and the other calls
            // return here.
            if (!Utils.checkFlag(_type, type))
                return;
            int value = byType(type, wealth);
            var item = _guiLoader.instance.loadWidget<CurrencyItem>(transform, false);
            item.set(value);
            item.show(type);
            item.transform.SetAsFirstSibling();
            _values.Add(type, item);
            // Clicking an item opens a reward-stat tooltip keyed by the currency name.
            item.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                var settings = new Tooltip.Settings(Tooltip.Type.reward_stat, type.ToString(), item.gameObject);
                var tooltip = _guiLoader.instance.loadPanel<Tooltip>(transform);
                tooltip.show(settings);
            });
            
        }

        /// <summary>
        /// While hidden, the check runs at once. While visible, the pending task is pushed back, so
        /// a burst of wealth changes ends in a single validation.
        /// </summary>
        private void validateCurrenciesOrSchedule(object a)
        {
            if (!gameObject.activeInHierarchy)
                validateCurrencies(null);
            else 
                _scheduler.instance.reset(_validateCurrenciesTask, 2500);
        }

        private void validateCurrencies(object a)
        {
            // Unity's overloaded equality reports destroyed objects as null, so a scheduled call
            // that arrives after destruction returns here.
            if(this == null || gameObject == null)
                return;
            
            RecompenseHelper totalPending = _recompenseAccruer.instance.totalPending;
            var wealthBeforeBattle = _playerState.instance.state.wealth.minus(totalPending);
            foreach (var type in _values.Keys)
                updateStat(type, _values[type].valueShown(), byType(type, wealthBeforeBattle), true);
        }

        private void updateCurrenciesEnabled(object dummy = null)
        {
            if (_values.ContainsKey(Type.autobattle_points))
            {
                var enabled = _playerState.instance.state.getGlobalFlag(GlobalFlags.autobattle_pve_enabled);
                _values[Type.autobattle_points].gameObject.SetActive(enabled);
            }
            if (_values.ContainsKey(Type.clan_points))
            {
                var enabled = _playerState.instance.state.getGlobalFlag(GlobalFlags.clan_join);
                _values[Type.clan_points].gameObject.SetActive(enabled);
            }
            if (_values.ContainsKey(Type.tech_points))
            {
                // Tech points are visible only while the lock flag is off. The other two items are
                // visible only while their flags are on.
                var enabled = !_playerState.instance.state.getGlobalFlag(GlobalFlags.tech_tree_lock);
                _values[Type.tech_points].gameObject.SetActive(enabled);
            }
        }

        /// <summary>
        /// Only the six single-bit currencies that loadStats can add are mapped. none, vip_points,
        /// clan_rating and any combined value throw.
        /// </summary>
        private static int byType(Type type, PlayerWealth wealth)
        {
            switch (type)
            {
                case Type.gold:
                    return wealth.gold;
                case Type.premium:
                    return wealth.premium;
                case Type.battle_points:
                    return wealth.battle_points;
                case Type.autobattle_points:
                    return wealth.autobattle_points;
                case Type.clan_points:
                    return wealth.clan_points;
                case Type.tech_points:
                    return wealth.tech_points;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

    }
}
