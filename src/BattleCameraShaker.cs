/*
 * Drives an EZCameraShake shake on this object's CameraShaker using inspector settings. Awake
 * turns the CameraShaker off, so it stays idle until startShake or startShakeRandom turns it on
 * and starts one shake instance with the set magnitude, roughness and fade-in. stopShake fades
 * that instance out over fadeOutTime and marks it for deletion once it is inactive. With
 * updateParameters on, Update copies the inspector values onto the running instance every frame,
 * so a shake must already have been started before that flag is set.
 */
using System;
using EZCameraShake;
using UnityEngine;

[RequireComponent(typeof(CameraShaker))]
public class BattleCameraShaker : MonoBehaviour
{
    [SerializeField] private bool shakeOnStart = false;
    [SerializeField] private bool updateParameters = false;

    [SerializeField] private float magnitude = 0.0f;
    [SerializeField] private float roughness = 0.0f;
    [SerializeField] private Vector3 positionInfluence = Vector3.zero;
    [SerializeField] private Vector3 rotationInfluence = Vector3.zero;

    [SerializeField] private float fadeInTime;
    [SerializeField] private float fadeOutTime;

    /// <summary>
    /// Holds the instance from the latest start; each start replaces it, so stopShake only fades
    /// the most recent one.
    /// </summary>
    private CameraShakeInstance _shaker;

    private void Awake()
    {
        GetComponent<CameraShaker>().enabled = false;
    }

    private void Start()
    {
        if (shakeOnStart)
            startShake();
    }

    private void Update()
    {
        if (updateParameters)
        {
            _shaker.Magnitude = magnitude;
            _shaker.Roughness = roughness;
            _shaker.PositionInfluence = positionInfluence;
            _shaker.RotationInfluence = rotationInfluence;
        }
    }

    [ContextMenu("startShake")]
    public void startShake()
    {
        startShakeInner(positionInfluence, rotationInfluence);
    }

    public void startShakeRandom()
    {
        var randomShakeposition = new Vector3(randomizeAxis(positionInfluence.x),
            randomizeAxis(positionInfluence.y),
            randomizeAxis(positionInfluence.z));

        var randomShakeRotation = new Vector3(randomizeAxis(rotationInfluence.x),
            randomizeAxis(rotationInfluence.y),
            randomizeAxis(rotationInfluence.z));

        startShakeInner(randomShakeposition, randomShakeRotation);
    }

    [ContextMenu("stopShake")]
    public void stopShake()
    {
        _shaker.DeleteOnInactive = true;
        _shaker.StartFadeOut(fadeOutTime);
    }


    /// <summary>
    /// Scales one axis by a random factor between 0.5 and 1.5 times its value: an influence of 4
    /// gives a value between 2 and 6.
    /// </summary>
    private float randomizeAxis(float value)
    {
        return UnityEngine.Random.Range(value * 0.5f, value * 1.5f);
    }

    private void startShakeInner(Vector3 positionInfluence, Vector3 rotationInfluence)
    {
        GetComponent<CameraShaker>().enabled = true;
        _shaker = CameraShaker.Instance.StartShake(magnitude, roughness, fadeInTime);
        // The influences are set on the returned instance, so a random start uses the randomized
        // vectors while the inspector fields keep their values.
        _shaker.PositionInfluence = positionInfluence;
        _shaker.RotationInfluence = rotationInfluence;
    }
}
