using UnityEngine;

/// <summary>
/// One member of a Flock: follows the flock, keeps apart from the other boids and is pulled back
/// towards the flock when it strays past ToOriginRange.
/// </summary>
public class Boid : MonoBehaviour
{
	public Flock Flock;
	public Cohesion Cohesion = new Cohesion();
	public Separation Separation = new Separation();
	public Alighnment Alighnment = new Alighnment();

	private Vector3 _velocity;

	void Update()
	{
		if (Flock == null)
			return;
		var position = transform.position;
		var toFlock = Flock.transform.position - position;
		var steer = Vector3.zero;
		if (toFlock.magnitude > Cohesion.FollowRadius)
			steer += toFlock.normalized * Cohesion.FollowVelocity;
		if (toFlock.magnitude > Alighnment.ToOriginRange)
			steer += toFlock.normalized * Alighnment.ToOriginForce;
		foreach (var other in Flock.Boids)
		{
			if (other == null || other == this)
				continue;
			var away = position - other.transform.position;
			if (away.magnitude < Separation.AvoidanceRadius && away.magnitude > 0f)
				steer += away.normalized * Separation.AvoidanveForce * (1f - away.magnitude / Separation.AvoidanceRadius);
		}
		steer += Vector3.down * Alighnment.Gravity;
		_velocity = Vector3.Lerp(_velocity, steer, Time.deltaTime);
		transform.position = position + _velocity * Time.deltaTime;
		if (_velocity != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(_velocity);
	}
}
