namespace GameGraphics
{
    public interface IQualityManager
    {
        Quality quality { get; }

        /// <summary>
        /// Null until initManager has run.
        /// </summary>
        GraphicsSettings settings { get; }

        /// <summary>
        /// Takes the quality from the player's settings; called on every start.
        /// </summary>
        void initManager();
    }
}
