using Core;
using Data.Battle;
using Game.Auxiliary;

namespace Game.Battle
{
    /// <summary>
    /// The battle's parameters, random table, tactics and the heroes' weapons, which the battle
    /// model, the prepare window and the hero controller take from the container.
    /// </summary>
    public class BattleServicesReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IBattleParameters, BattleParameters>();
            ioc.register<IPseudorandomTable, PseudorandomTable>();
            ioc.register<ISimpleLibrary<BattleTactic>, TacticLibrary>();
            ioc.register<IWeaponsFactory, WeaponsFactory>();
        }
    }
}
