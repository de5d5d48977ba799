namespace GameGraphics.PostEffects
{
    /// <summary>
    /// The post effects of one screen, read from the settings library by screen id.
    /// </summary>
    public class ImageEffectsSettings
    {
        public class Bloom
        {
            /// <summary>
            /// A hex colour, e.g. "FFE0C0".
            /// </summary>
            public string tint;
            public float treshold;
            public float intensity;
        }

        public class Lut
        {
            /// <summary>
            /// Resource path of the lookup texture.
            /// </summary>
            public string texture;
            public float contribution;
        }

        public class Dof
        {
            public float farStart;
            public float farEnd;
            public float farMaxCoC;
        }

        public Bloom bloom = new Bloom();
        public Lut lut = new Lut();
        public Dof dof = new Dof();
    }
}
