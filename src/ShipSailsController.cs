using UnityEngine;

/// <summary>
/// Raises or lowers the sails over raiseTime seconds; IsSailsFullRaised once they are all the way up.
/// </summary>
public class ShipSailsController : MonoBehaviour
{
    public float raiseTime = 1f;

    private float _raised;

    public bool IsSailsRaised { get; set; }

    public bool IsSailsFullRaised
    {
        get { return IsSailsRaised && _raised >= 1f; }
    }

    private void Update()
    {
        var step = raiseTime > 0f ? Time.deltaTime / raiseTime : 1f;
        _raised = Mathf.Clamp01(_raised + (IsSailsRaised ? step : -step));
    }
}
