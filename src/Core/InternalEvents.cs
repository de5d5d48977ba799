namespace Core
{
	/// <summary>Names of events the client raises for itself, as other code spells them in literals.</summary>
	public static class InternalEvents
	{
		public const string one_element_interactive_lock = "one_element_interactive_lock";
		public const string otherui_refreshed = "otherui_refreshed";
	}
}
