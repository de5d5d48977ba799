namespace GameGraphics
{
    /// <summary>
    /// The graphics quality the player picks in the settings; it applies after a restart.
    /// </summary>
    public enum Quality
    {
        Low,
        Medium,
        High
    }
}
