/*
 * Registers BattlePrepareModel as what the container's smart factory for IBattlePrepareModel
 * produces.
 */
using Core;

using Data.GameObjects;

using Server.Auxiliary;


namespace GameGUI.Windows
{
	public class BattlePrepareModelServiceInitializer : IServiceInitializer 
	{
		public void registerServices(IIoC ioc) {
			ioc.register<ISmartFactory<IBattlePrepareModel>, SmartFactory<IBattlePrepareModel, BattlePrepareModel> >();
		}
	}
}
