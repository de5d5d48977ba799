namespace GameGraphics
{
    /// <summary>
    /// The rendering switches of one quality level.
    /// </summary>
    public class GraphicsSettings
    {
        public enum GeneralDownsample
        {
            Native,
            Downsample2x2,
            Downsample4x4
        }

        /// <summary>
        /// Samples per pixel of the main render target.
        /// </summary>
        public enum AntiAliasing
        {
            None = 1,
            Samples2 = 2,
            Samples4 = 4
        }

        /// <summary>
        /// The divisor of the image effects' working size.
        /// </summary>
        public enum EffectsDownsample
        {
            Downsample2x2 = 2,
            Downsample4x4 = 4
        }

        public class Settings
        {
            public bool PostProcessEnabled;
            public GeneralDownsample GeneralDownsample;
            public AntiAliasing GeneralAntiAliasing;
            public EffectsDownsample ImageEffectsDownsample;
            public ImageEffects.BlurFilter ImageEffectsBlurFilter;
            public bool BloomEnabled;
            public bool DoFEnabled;
            public bool DoFENearMiddleBlurEnabled;
            public bool DirtyLenseEnabled;
            public bool ColorGradingEnabled;
        }

        public Settings CurrentSettings { get; private set; }

        /// <summary>
        /// Low draws at half size without post effects; Medium adds the cheaper effects; High draws
        /// at full size with every effect and anti-aliasing.
        /// </summary>
        public GraphicsSettings(Quality quality)
        {
            var high = quality == Quality.High;
            var low = quality == Quality.Low;
            CurrentSettings = new Settings
            {
                PostProcessEnabled = !low,
                GeneralDownsample = low ? GeneralDownsample.Downsample2x2 : GeneralDownsample.Native,
                GeneralAntiAliasing = high ? AntiAliasing.Samples4 : AntiAliasing.None,
                ImageEffectsDownsample = high ? EffectsDownsample.Downsample2x2 : EffectsDownsample.Downsample4x4,
                ImageEffectsBlurFilter = high ? ImageEffects.BlurFilter.Gaussian9x9 : ImageEffects.BlurFilter.Kawase2Pass,
                BloomEnabled = !low,
                DoFEnabled = !low,
                DoFENearMiddleBlurEnabled = high,
                DirtyLenseEnabled = high,
                ColorGradingEnabled = !low
            };
        }
    }
}
