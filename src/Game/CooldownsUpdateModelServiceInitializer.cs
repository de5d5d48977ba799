/*
 * Registers CooldownsUpdateModel as the IoC implementation of ICooldownsUpdateModel.
 */
namespace Game
{
	public class CooldownsUpdateModelServiceInitializer : Core.IServiceInitializer
	{
		public CooldownsUpdateModelServiceInitializer ( )
		{
			
		}

		public void registerServices ( Core.IIoC ioc )
		{
			// register
			ioc.register<ICooldownsUpdateModel, CooldownsUpdateModel> ( );
		}
	}
}
