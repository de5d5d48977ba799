namespace Core
{
    /// <summary>
    /// Names of events the GUI raises for itself through the event dispatcher.
    /// </summary>
    public static class InternalEvents
    {
        public const string one_element_interactive_lock = "one_element_interactive_lock";
        public const string otherui_refreshed = "otherui_refreshed";
    }
}
