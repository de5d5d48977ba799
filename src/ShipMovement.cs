using UnityEngine;

/// <summary>
/// Moves the hull each frame: forward at the linear speed, turning at the angular speed (degrees a second).
/// </summary>
public class ShipMovement : MonoBehaviour
{
    private float _linearSpeed;
    private float _angularSpeed;

    public void setLinearSpeed(float speed)
    {
        _linearSpeed = speed;
    }

    public void setAngularSpeed(float speed)
    {
        _angularSpeed = speed;
    }

    private void Update()
    {
        transform.rotation = transform.rotation * Quaternion.Euler(0f, _angularSpeed * Time.deltaTime, 0f);
        transform.position += transform.forward * _linearSpeed * Time.deltaTime;
    }
}
