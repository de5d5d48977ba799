/*
 * Drives the ship upgrade window for one tech-tree buff. The constructor loads and shows the
 * window and wires its buttons and the model's ship updates. updateUpgradeWindow fills the window
 * either as a read-only locked view or with status, level values, price, timer and requirements.
 * Upgrade and skip clicks go to the tech tree model, whose onShipUpdate then refreshes the window
 * with the last buff shown unless the locked view is active. Closing detaches these handlers and
 * fires interact_with_zoomed_stop.
 */
using GameGUI.Windows.TechTree;
using Data.GameObjects;
using GameGUI.Windows.HeroCollection;
using System.Collections.Generic;
using Game.Auxiliary;
using Data.Server;
using Data.Server.Game.TechTree;
using GameGUI;
using UnityEngine;
using Server;
using System;
using Core;

namespace Game.TechTree
{
    public class TechTreePresenter : ITechTreePresenter
    {

        private readonly ILog _log;
        private readonly IPlayerState _playerState;
        private readonly IHeroCollectionModel _heroCollectionModel;
        private readonly ITechTreeModel _techTreeModel;
        private readonly IGUIManager _guiManager;
        private readonly ITechTreePresenter _techTreePresenterImplementation;
        private readonly IServerTime _serverTime;
        private readonly IEventDispatcher _eventDispatcher;
        private ShipUpgradeWindow _shipUpgradeWindow;
        private string _currentBuff;
        private bool _isLocked;

        private RecompenseParser recompenseParser = new RecompenseParser();

        public TechTreePresenter(ILog log, IPlayerState playerState, IGUIManager guiManager, ITechTreeModel techTreeModel, IHeroCollectionModel heroCollectionModel, IServerTime serverTime, IEventDispatcher eventDispatcher)
        {
            _log = log;
            _playerState = playerState;
            _heroCollectionModel = heroCollectionModel;
            _techTreeModel = techTreeModel;
            _guiManager = guiManager;
            _serverTime = serverTime;
            _eventDispatcher = eventDispatcher;

            // The window is shown here with no buff yet; its content arrives through the public
            // updateUpgradeWindow.
            _shipUpgradeWindow = _guiManager.loadWindow<ShipUpgradeWindow>();
            _shipUpgradeWindow.show();

            _techTreeModel.onShipUpdate += updateUpgradeWindow;
            _shipUpgradeWindow.onClosed += close;
            _shipUpgradeWindow.onUpgradeClick += upgradeClick;
            _shipUpgradeWindow.onSkipClick += skipUpgradeClick;
        }

        private void close(IGUIView a)
        {
            _techTreeModel.onShipUpdate -= updateUpgradeWindow;
            _shipUpgradeWindow.onSkipClick -= skipUpgradeClick;
            _shipUpgradeWindow.onUpgradeClick -= upgradeClick;

            _eventDispatcher.executeEventImmediately("interact_with_zoomed_stop", null);
        }

        /// <summary>
        /// Model callback that refreshes with the last buff shown by the unlocked path. It is
        /// skipped while the locked view is on, because that view's data comes from the techTree
        /// argument.
        /// </summary>
        private void updateUpgradeWindow()
        {
            if (!_isLocked)
            {
                updateUpgradeWindow(_currentBuff);
            }
        }

        public void updateUpgradeWindow(string buff_name, GOTechTree techTree, bool isLocked)
        {
            _isLocked = isLocked;
            if (_isLocked)
            {
                updateUpgradeLockedWindow(techTree, buff_name);
            }
            else
            {
                updateUpgradeWindow(buff_name);
            }
        }

        /// <summary>
        /// Read-only view: status is Lock for a locked buff and Upgrade otherwise, and no price,
        /// timer or requirements are set. Level values are fractions scaled to whole percents and
        /// truncated, e.g. 0.25 becomes 25, and levels needs an entry at current_lvl + 1.
        /// </summary>
        private void updateUpgradeLockedWindow(GOTechTree techTree, string buff_name)
        {
            var buff_wrap = _techTreeModel.getBuff(techTree, buff_name);
            _shipUpgradeWindow.setUpgStatus(buff_wrap.playerBuffData.status == TechTreeBuffStatus.locked ? UpgradeStatus.Lock : UpgradeStatus.Upgrade);
            float curLvl = buff_wrap.buffData.levels[buff_wrap.playerBuffData.current_lvl] * 100;
            float nextLvl = buff_wrap.buffData.levels[buff_wrap.playerBuffData.current_lvl + 1] * 100;
            _shipUpgradeWindow.update(buff_name, buff_wrap.playerBuffData.current_lvl, (int)curLvl, (int)nextLvl);
            _shipUpgradeWindow.isLocked = true;
        }

        private void updateUpgradeWindow(string buff_name)
        {
            // Stored for the parameterless refresh triggered by onShipUpdate.
            _currentBuff = buff_name;
            var buff_wrap = _techTreeModel.getBuff(buff_name);
            long time = 0;
            string upgradingBuff = _techTreeModel.getUpgradingBuff(out time);

            var reqs = _techTreeModel.checkBuffRequirements(buff_wrap);

            // Checked in order: Full at max level; AnotherUpgrade when a different buff is
            // upgrading; for a locked buff, RequementsFail if fewer requirements are met than the
            // template lists, else Lock; then Progress if this buff is the one upgrading, else
            // Upgrade. Example: a locked buff with 3 template reqs and 2 met shows RequementsFail.
            _shipUpgradeWindow.setUpgStatus(
                buff_wrap.playerBuffData.current_lvl == buff_wrap.playerBuffData.max_level ?
                    UpgradeStatus.Full :
                    !string.IsNullOrEmpty(upgradingBuff) && upgradingBuff != buff_name
                        ? UpgradeStatus.AnotherUpgrade
                        : buff_wrap.playerBuffData.status == TechTreeBuffStatus.locked ?
                            reqs.Count < buff_wrap.template.reqs.Count ? UpgradeStatus.RequementsFail
                                : UpgradeStatus.Lock
                            : upgradingBuff == buff_name
                              ? UpgradeStatus.Progress
                              : UpgradeStatus.Upgrade
            );

            float curLvl = buff_wrap.buffData.levels[buff_wrap.playerBuffData.current_lvl] * 100;
            // This also runs at max level, so buffData.levels must have an entry at max_level + 1.
            float nextLvl = buff_wrap.buffData.levels[buff_wrap.playerBuffData.current_lvl + 1] * 100;
            _shipUpgradeWindow.update(buff_name, buff_wrap.playerBuffData.current_lvl, (int)curLvl, (int)nextLvl);

            // Picks the cost row: row 0 to unlock a locked buff, otherwise the next level, e.g.
            // current_lvl 2 reads template.levels[3]. Column 1 is parsed as the price and column 0
            // is used as the duration.
            int lvl = buff_wrap.playerBuffData.status == TechTreeBuffStatus.locked ? 0 : buff_wrap.playerBuffData.current_lvl + 1;
            _shipUpgradeWindow.setUpgradePrice(recompenseParser.parse(buff_wrap.template.levels[lvl][1]) as RecompenseHelper);

            if (upgradingBuff == buff_name)
            {
                // Remaining time is the finish timestamp from getUpgradingBuff minus the server's
                // now. The callback reprices skipping from each span it receives, e.g. 10 premium
                // per minute with 90 seconds left gives ceil(10 / 60 * 90) = 15.
                _shipUpgradeWindow.setUpgradeTime(time - _serverTime.nowTimestamp, (int)buff_wrap.template.levels[lvl][0], (TimeSpan timespan) =>
               {
                   _shipUpgradeWindow.setSkipPrice(new RecompenseHelper() { premium = Mathf.CeilToInt(_techTreeModel._settings.time_skip_minute_price_prem / 60f * (float)timespan.TotalSeconds) });
               });
            }

            if (buff_wrap.playerBuffData.status == TechTreeBuffStatus.locked)
            {
                // A hide_reqs of 1 clears the requirement list. Otherwise each template
                // requirement is shown with whether its entity string is among those met, and
                // values lines up with it by index. Entities must be unique because Dictionary.Add
                // throws on a repeated key.
                if (buff_wrap.template.hide_reqs == 1)
                {
                    _shipUpgradeWindow.setRequements(null, null);
                }
                else
                {
                    var requerements = new Dictionary<string, bool>();
                    var values = new List<int>();
                    foreach (var req in buff_wrap.template.reqs)
                    {
                        requerements.Add(req.entity.ToString(), reqs.Contains(req.entity.ToString()) ? true : false);
                        values.Add(req.value);
                    }


                    _shipUpgradeWindow.setRequements(requerements, values);
                }
            }
        }

        private void upgradeClick(string buffId)
        {
            var buff_wrap = _techTreeModel.getBuff(buffId);
            // The buff's own levelUpMethod is passed through to the model.
            _techTreeModel.buffLevelUp(buffId, buff_wrap.levelUpMethod);
        }

        private void skipUpgradeClick(string buffId)
        {
            // The clicked id is not forwarded; the model's skip call takes no buff.
            _techTreeModel.buffSkipTime();
        }
    }
}
