/*
 * Holds the integer ids of shader properties. Each id comes from one Shader.PropertyToID call made
 * when the class is first touched. Material and shader calls can then pass an id instead of a name
 * that would be looked up on every call. Most fields stand alone; the blur weight and offset
 * arrays are filled by a helper that numbers a base name.
 */
using UnityEngine;

/// <summary>
/// Shader property ids, looked up once by name.
/// </summary>
public static class ShaderCachedProperties
{
    /// <summary>
    /// The Gaussian blur's weights and offsets, one id an element (_gWeight0, _gWeight1...).
    /// </summary>
    public static readonly int[] _gWeight = ids("_gWeight", 4);
    /// <summary>
    /// _gOffset[i] is the id of "_gOffset" followed by i, for i from 0 to 3, indexed the same way
    /// as _gWeight, so both arrays take only indexes below 4.
    /// </summary>
    public static readonly int[] _gOffset = ids("_gOffset", 4);

    /// <summary>
    /// These are readonly rather than const because Shader.PropertyToID runs at run time. It gives
    /// the same id for the same string throughout a run, so each id here matches only a shader
    /// property with exactly that name, spelling and case included.
    /// </summary>
    public static readonly int _BloomIntensity = Shader.PropertyToID("_BloomIntensity");
    public static readonly int _BloomTint = Shader.PropertyToID("_BloomTint");
    public static readonly int _BloomTreshold = Shader.PropertyToID("_BloomTreshold");
    public static readonly int _BranchFlutterScale = Shader.PropertyToID("_BranchFlutterScale");
    public static readonly int _ChannelMixerBlue = Shader.PropertyToID("_ChannelMixerBlue");
    public static readonly int _ChannelMixerGreen = Shader.PropertyToID("_ChannelMixerGreen");
    public static readonly int _ChannelMixerRed = Shader.PropertyToID("_ChannelMixerRed");
    public static readonly int _Color = Shader.PropertyToID("_Color");
    public static readonly int _ColorMask = Shader.PropertyToID("_ColorMask");
    public static readonly int _ContrastGainGamma = Shader.PropertyToID("_ContrastGainGamma");
    public static readonly int _CurveTex = Shader.PropertyToID("_CurveTex");
    public static readonly int _DirtyLensIntensity = Shader.PropertyToID("_DirtyLensIntensity");
    public static readonly int _DofEqFar = Shader.PropertyToID("_DofEqFar");
    public static readonly int _DofEqWorld = Shader.PropertyToID("_DofEqWorld");
    public static readonly int _DofLerpBias = Shader.PropertyToID("_DofLerpBias");
    public static readonly int _DofLerpScale = Shader.PropertyToID("_DofLerpScale");
    public static readonly int _DofRowDelta = Shader.PropertyToID("_DofRowDelta");
    public static readonly int _EdgeFlutterScale = Shader.PropertyToID("_EdgeFlutterScale");
    public static readonly int _EncounterColor = Shader.PropertyToID("_EncounterColor");
    public static readonly int _FadeOut = Shader.PropertyToID("_FadeOut");
    public static readonly int _FlutterFreqScale = Shader.PropertyToID("_FlutterFreqScale");
    public static readonly int _FlutterScale = Shader.PropertyToID("_FlutterScale");
    public static readonly int _Gain = Shader.PropertyToID("_Gain");
    public static readonly int _Gamma = Shader.PropertyToID("_Gamma");
    public static readonly int _HPAmount = Shader.PropertyToID("_HPAmount");
    public static readonly int _HPColor = Shader.PropertyToID("_HPColor");
    public static readonly int _HSV = Shader.PropertyToID("_HSV");
    public static readonly int _HalfPixelSize = Shader.PropertyToID("_HalfPixelSize");
    public static readonly int _KawaseFilterIteration = Shader.PropertyToID("_KawaseFilterIteration");
    public static readonly int _Lift = Shader.PropertyToID("_Lift");
    public static readonly int _LocalTime = Shader.PropertyToID("_LocalTime");
    public static readonly int _LutParams = Shader.PropertyToID("_LutParams");
    public static readonly int _LutTex = Shader.PropertyToID("_LutTex");
    public static readonly int _MaskTex = Shader.PropertyToID("_MaskTex");
    public static readonly int _Outline = Shader.PropertyToID("_Outline");
    public static readonly int _PixelOffset = Shader.PropertyToID("_PixelOffset");
    public static readonly int _RefractionTex = Shader.PropertyToID("_RefractionTex");
    public static readonly int _Saturation = Shader.PropertyToID("_Saturation");
    public static readonly int _ShieldColor = Shader.PropertyToID("_ShieldColor");
    public static readonly int _SideColor = Shader.PropertyToID("_SideColor");
    public static readonly int _UserLutParams = Shader.PropertyToID("_UserLutParams");
    public static readonly int _UserLutTex = Shader.PropertyToID("_UserLutTex");
    public static readonly int _Vibrance = Shader.PropertyToID("_Vibrance");
    public static readonly int _VignetteRadius = Shader.PropertyToID("_VignetteRadius");
    public static readonly int _WhiteBalance = Shader.PropertyToID("_WhiteBalance");
    public static readonly int _ccRamp = Shader.PropertyToID("_ccRamp");

    /// <summary>
    /// Appends the loop index in decimal, from 0 to count - 1. For example, ids("_gWeight", 4)
    /// gives the ids of _gWeight0, _gWeight1, _gWeight2 and _gWeight3 in that order. A count of 0
    /// gives an empty array, and a negative count makes the array allocation throw.
    /// </summary>
    private static int[] ids(string name, int count)
    {
        var result = new int[count];
        for (int i = 0; i < count; i++)
            result[i] = Shader.PropertyToID(name + i);
        return result;
    }
}
