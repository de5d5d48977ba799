/*
 * Serializable per-mode fade range and duration; FadePanelElement.init fills in the behaviour
 * delegates.
 */
using System;
using UnityEngine;

public enum FadeMode{
	Simple,
	Vignette
}

[Serializable]
public class FadeSettings {
	public FadeMode mode;
	public float fadeFrom;
	public float fadeTo;
	public float fadeTime;
    
	public Func<float> getCurrentValue;
	public Action<float> setFade;
	public Action init;
}
