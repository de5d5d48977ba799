using System;
using UnityEngine;

/// <summary>
/// On the battle camera: while enabled, keeps the far depth of field starting at the target, as a
/// share of the camera's far plane. Tells when it is enabled, so the screen can switch it.
/// </summary>
public class DofAutofocus : MonoBehaviour
{
    public static event Action onEnabled;

    [SerializeField] private Transform _target;
    [SerializeField] private float _depth = 0.1f;

    private Camera _camera;
    private ImageEffects _imageEffects;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
        _imageEffects = GetComponent<ImageEffects>();
    }

    private void OnEnable()
    {
        if (onEnabled != null)
            onEnabled();
    }

    private void LateUpdate()
    {
        if (_camera == null || _imageEffects == null || _target == null)
            return;
        var dof = _imageEffects.dof;
        dof.farStart = Mathf.Clamp01(Vector3.Distance(_camera.transform.position, _target.position) / _camera.farClipPlane);
        dof.farEnd = Mathf.Clamp01(dof.farStart + _depth);
        _imageEffects.dof = dof;
    }
}
