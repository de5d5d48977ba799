/*
 * Switches the scene's visuals to suit a battle modification name, and back again.
 * setupEnvironment records the current RenderSettings fog colour and density, then applies the
 * effect for "fog", "poison_gas" or "rain", each of which also hides the sun object. setDefault
 * turns off both effect objects, shows the sun and restores the recorded fog settings. Any other
 * name changes nothing beyond recording those defaults.
 */
using UnityEngine;

public class ModificationEnvironment : MonoBehaviour 
{
    public GameObject rainEnvironment;
    public GameObject poisonEnvironment;
    public GameObject sun;
    public Color fogColor;
    public float fogDensity;
    public Color poisonColor;
    public float poisonDensity;

    public bool fogAvailable = true;
    
    private Color _defaultFogColor;
    private float _defaultFogDensity;
    
    /// <summary>
    /// Keywords set through Shader.EnableKeyword are global, so the override is switched off when
    /// this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Shader.DisableKeyword("FOGOBERRIDE");                
    }

    /// <summary>
    /// The defaults are captured on every call, so calling this twice without setDefault in between
    /// makes the first effect's fog the value that setDefault restores.
    /// </summary>
    public void setupEnvironment(string modificationName)
    {
        _defaultFogColor = RenderSettings.fogColor;
        _defaultFogDensity = RenderSettings.fogDensity;
        switch(modificationName)
        {
            case "fog":
                setupFog();
            break;
            case "poison_gas":
                setupPoison();
            break;
            case "rain":
                setupRain();
            break;
        }
    }
    
    public void setDefault()
    {
        if (rainEnvironment != null)
        {
            rainEnvironment.SetActive(false);
        }
		if (poisonEnvironment != null)
        {
            poisonEnvironment.SetActive(false);
        }
        Shader.DisableKeyword("FOGOBERRIDE");
        if (sun != null)
        {
            sun.SetActive(true);
        }
        
        RenderSettings.fogColor = _defaultFogColor;
        RenderSettings.fogDensity = _defaultFogDensity;
    }

    private void setupRain()
    {
        if (rainEnvironment == null)
        {
            return;
        }
        rainEnvironment.SetActive(true);
        if (sun != null)
        {
            sun.SetActive(false);
        }
    }
	
    private void setupFog()
    {
        // When fogAvailable is false, fog changes nothing, and the sun stays on.
        if(!fogAvailable)
        {
            return;
        }
        Shader.EnableKeyword("FOGOBERRIDE");
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
        
        if (sun != null)
        {
            sun.SetActive(false);
        }
    }
	
    private void setupPoison()
    {
        // Without poisonEnvironment assigned, poison leaves the fog settings, the keyword and the
        // sun unchanged.
        if (poisonEnvironment == null)
        {
            return;
        }

        RenderSettings.fogColor = poisonColor;
        RenderSettings.fogDensity = poisonDensity;
        Shader.EnableKeyword("FOGOBERRIDE");
        poisonEnvironment.SetActive(true);
        if (sun != null)
        {
            sun.SetActive(false);
        }
    }
}
