/*
 * Holds immutable far blur values: a fixed farStart of 0.002, plus farEnd and farMaxCoC set once
 * by the constructor.
 */
namespace GameGUI {
    public class BlurSettings {
        public readonly float farStart = 0.002f;
        public readonly float farEnd;
        public readonly float farMaxCoC;

        public BlurSettings(float farEnd, float farMaxCoC) {
            this.farEnd = farEnd;
            this.farMaxCoC = farMaxCoC;
        }
    }
}
