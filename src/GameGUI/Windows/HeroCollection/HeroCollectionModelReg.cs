/*
 * Registers HeroCollectionModel as the IoC implementation of IHeroCollectionModel.
 */
namespace GameGUI.Windows.HeroCollection
{
	using Core;

	public
	class HeroCollectionModelReg : IServiceInitializer
	{
		public
		void registerServices(IIoC ioc) 
		{
			ioc.register<IHeroCollectionModel, HeroCollectionModel>();
		}
	}
}
