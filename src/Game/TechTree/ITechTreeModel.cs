/*
 * Contracts for the ship upgrade window. The model exposes a ship's buffs, its refunds and the
 * buff in progress with its time. It levels buffs up, skips time and renames the ship, and raises
 * onShipUpdate. The presenter declares no members.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;

namespace Game.TechTree
{
    public interface ITechTreeModel
    {
        event Action onShipUpdate;

        TechTreeUpgradeSettings _settings { get; }

        List<string> getCurrentBuffs();
        TechTreeBuffWrapper getBuff(string buffName);
        TechTreeBuffWrapper getBuff(GOTechTree techTree, string buffName);
        TechTree getShipById(string shipId);
        int getRefundPercent();
        int getRefundCount();
        string getUpgradingBuff(out long time);
        List<string> checkBuffRequirements(TechTreeBuffWrapper buffWrapper);
        bool isSendNotif();
        void buffLevelUp(string buffName, TechTreeBuffWrapper.BuffLevelUpMethod levelUpMethod);
        void buffSkipTime();
        void changeShipName(string shipName);
    }

    /// <summary>
    /// The ship upgrade window's presenter; it works from its constructor on.
    /// </summary>
    public interface ITechTreePresenter
    {
    }
}
