namespace GameGUI.Windows
{
    /// <summary>
    /// Progress through an encounter's episodes: current out of max.
    /// </summary>
    public class Progress
    {
        public int current;
        public int max;
    }
}
