/*
 * Animates sail flutter by writing an accumulated time, an amplitude and a frequency into the sail
 * material every frame.
 */
using UnityEngine;

public class MinimumSailsController : MonoBehaviour
{
    [Range(0f, 1f)]
    public float WindStrength;

    public float VertexAnimAmpScale = 1.0f;
    public float VertexAnimFreqScale = 1.0f;
    public float VertexAnimSpeedScale = 1.0f;

    private Material _sailsMaterial;
    private float _localTime = 0f;

    private void Start()
    {
        MeshRenderer[] sails = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer sail in sails)
        {
            // Keeps only the first child renderer whose shared material uses the "Pirates/Sail"
            // shader. Because this is the shared material, the values set in Update reach every
            // renderer that uses it.
            if (_sailsMaterial == null && sail.sharedMaterial.shader.name == "Pirates/Sail")
            {
                _sailsMaterial = sail.sharedMaterial;
            }
        }
    }

    private void Update()
    {
        // Nothing is animated if Start found no sail material.
        if (_sailsMaterial == null)
        {
            return;
        }

        float vertexAnimSpeed = VertexAnimSpeedScale;
        // Time advances by the speed scale, so changing the scale alters the rate without jumping
        // the phase. For example, a scale of 2 at 60 fps adds about 0.033 per frame.
        _localTime += Time.deltaTime * vertexAnimSpeed;
        _sailsMaterial.SetFloat(ShaderCachedProperties._LocalTime, _localTime);

        // For example, a wind of 0.5 times a scale of 1.0 gives 0.5, and a wind of 0 gives no
        // flutter.
        float vertexAnimAmp = WindStrength * VertexAnimAmpScale;
        _sailsMaterial.SetFloat(ShaderCachedProperties._FlutterScale, vertexAnimAmp);

        float vertexAnimFreq = VertexAnimFreqScale;
        _sailsMaterial.SetFloat(ShaderCachedProperties._FlutterFreqScale, vertexAnimFreq);
    }
}
