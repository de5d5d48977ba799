/*
 * Reads settings.json once, in the constructor; if readObject returns null, it logs an error and
 * falls back to an empty GameSettingsServer.
 */
using Platform;
using Platform.Storage;

namespace Data.Settings
{
	public class GameSettingsServerGetter : IGameSettingsServer
	{
		public GameSettingsServer settings { get; private set; }

		private const string FilePath = "settings.json";
		private const string LogTag = "GameSettingsServerGetter";

		public GameSettingsServerGetter(ILog log, ISimpleDiskStorage simpleStorage)
		{
			settings = simpleStorage.readObject<GameSettingsServer>(FilePath);
			if (settings == null)
			{
				log.LogError(LogTag, "couldn't read configuration, setting defaults");
				// These defaults leave user_exp, defenders and custom_messages null.
				settings = new GameSettingsServer();
			}
		}
	}
}
