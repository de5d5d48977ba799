/*
 * Registers TechTreeModel as the ITechTreeModel service, and holds the tech tree's upgrade
 * settings and a wrapper that joins a buff's template, the player's data for it and its buff data
 * under one id.
 */
using Core;
using Game.Auxiliary;
using Data.GameObjects;
using GameGUI;
using Game.Requirements;
using Server;

namespace Game.TechTree
{
    public class TechTreeServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ITechTreeModel, TechTreeModel>();
        }
    }

    public class TechTreeUpgradeSettings
    {
        public float time_skip_minute_price_prem;
        public float refund_coef;
    }

    public class TechTreeBuffWrapper
    {
        public TechTreeBuff template;
        public GOTechTreeBuff playerBuffData;
        public Buff buffData;

        public TechTreeBuffWrapper(string buffId)
        {
            // The id is set only here; the three data fields are filled by whoever builds the
            // wrapper.
            this.buffId = buffId;
        }

        public enum BuffLevelUpMethod
        {
            unlock,
            upgrade
        }

        public BuffLevelUpMethod levelUpMethod {
            get {
                // A buff the player has no data for counts as locked, so it is unlocked rather
                // than upgraded.
                return playerBuffData == null || playerBuffData.status == TechTreeBuffStatus.locked ? BuffLevelUpMethod.unlock : BuffLevelUpMethod.upgrade;
            }
        }

        public string buffId { get; private set; }
    }
}
