using UnityEngine;

public partial class ImageEffects
{
    /// <summary>
    /// The colour wheels as the grading pass takes them: lift adds to the shadows, gamma bends
    /// the midtones, gain scales the highlights. White wheels give lift 0, gamma 1 and gain 1.
    /// </summary>
    private void GenerateLiftGammaGain(out Color lift, out Color gamma, out Color gain)
    {
        var wheels = colorGrading.colorWheels;
        lift = new Color(wheels.shadows.r - 1f, wheels.shadows.g - 1f, wheels.shadows.b - 1f, 0f);
        gamma = new Color(1f / Mathf.Max(wheels.midtones.r, 0.01f), 1f / Mathf.Max(wheels.midtones.g, 0.01f), 1f / Mathf.Max(wheels.midtones.b, 0.01f), 1f);
        gain = new Color(wheels.highlights.r, wheels.highlights.g, wheels.highlights.b, 1f);
    }
}
