namespace GameGUI.Windows.Encounter
{
    /// <summary>
    /// How far a mission has come: current of max episodes.
    /// </summary>
    public class Progress
    {
        public int current;
        public int max;
    }
}
