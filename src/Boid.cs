using UnityEngine;

/// <summary>One member of a <see cref="Flock"/>: keeps near the flock, away from its neighbours and follows its heading.</summary>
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
		var steer = Vector3.zero;
		foreach (var other in Flock.Boids)
		{
			if (other == null || other == this)
				continue;
			var offset = position - other.transform.position;
			var dist = offset.magnitude;
			if (dist < Cohesion.FollowRadius)
				steer += (other._velocity - _velocity) * (Cohesion.FollowVelocity / Cohesion.FollowRadius);
			if (dist > 0f && dist < Separation.AvoidanceRadius)
				steer += offset.normalized * Separation.AvoidanveForce * (1f - dist / Separation.AvoidanceRadius);
		}
		var toOrigin = Flock.transform.position - position;
		if (toOrigin.magnitude > Alighnment.ToOriginRange)
			steer += toOrigin.normalized * Alighnment.ToOriginForce;
		steer += Vector3.down * Alighnment.Gravity;
		_velocity += steer * Time.deltaTime;
		if (_velocity.magnitude > Flock.Speed)
			_velocity = _velocity.normalized * Flock.Speed;
		transform.position = position + _velocity * Time.deltaTime;
	}
}
