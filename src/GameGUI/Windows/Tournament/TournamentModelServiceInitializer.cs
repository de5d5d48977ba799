/*
 * Registers TournamentModel as the ITournamentModel implementation in the container.
 */
using Core;

namespace GameGUI.Windows.Tournament
{
	public class TournamentModelServiceInitializer: IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<ITournamentModel, TournamentModel>();
		}
	}
}
