/*
 * Holds the graphics quality, which starts at Medium. initManager replaces it with the saved
 * setting when settings exist, builds GraphicsSettings from the result and logs it. Until
 * initManager runs, settings is null.
 */
using Data.Settings;

namespace GameGraphics
{
    public class QualityManager : IQualityManager
    {
        private const string LogTag = "QualityManager";

        private readonly ILog _log;
        private readonly IGameSettings _gameSettings;

        public QualityManager(ILog log, IGameSettings gameSettings)
        {
            _log = log;
            _gameSettings = gameSettings;
            quality = Quality.Medium;
        }

        public Quality quality { get; private set; }
        public GraphicsSettings settings { get; private set; }

        public void initManager()
        {
            if (_gameSettings.settings != null)
                quality = _gameSettings.settings.graphics_quality;
            settings = new GraphicsSettings(quality);
            _log.LogFormat(LogTag, "Graphics quality {0}", quality);
        }
    }
}
