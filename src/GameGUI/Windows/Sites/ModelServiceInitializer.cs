/*
 * Registers a smart factory so ISitesModel requests create SitesModel instances.
 */
using Core;

namespace GameGUI.Windows.Sites
{
	public class ModelServiceInitializer : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<ISmartFactory<ISitesModel>, SmartFactory<ISitesModel, SitesModel>>();
		}
	}
}
