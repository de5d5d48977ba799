/*
 * Server-tuned settings read from settings.json; @base and @override carry the @ prefix because
 * both are C# keywords.
 */
using System.Collections.Generic;

namespace Data.Settings
{
	public class GameSettingsServer
	{
		public PlayerExperienceSettings user_exp;
		public DefendersSettings defenders;
		public CustomMessageSettings custom_messages;
	}

	public class PlayerExperienceSettings
	{
		public int @base;
		public int step;
		public Dictionary<string, long> @override;
	}
}
