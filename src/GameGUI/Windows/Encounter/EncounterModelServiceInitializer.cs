/*
 * Registers EncounterModel as the type that ISmartFactory<IEncounterModel> creates, so models are
 * obtained through that factory.
 */
using Core;
using Data.GameObjects;
using Game.Mission;

namespace GameGUI.Windows.Encounter {
    public class EncounterModelServiceInitializer : IServiceInitializer {
        public void registerServices(IIoC ioc) {
            ioc.register<ISmartFactory<IEncounterModel>, Core.SmartFactory<IEncounterModel, EncounterModel>>();
        }
    }
}
