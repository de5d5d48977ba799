/*
 * Spawns BoidCount copies of BoidPrefab at the flock's own position in Start, links each Boid back
 * to this flock and records it in Boids, then each frame moves the flock object forward while
 * steering it toward the current waypoint in a loop. OnDestroy destroys the spawned boids, and the
 * selection gizmo draws the waypoint loop with the segment leading into the current target in red.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Cohesion
{
	public float FollowVelocity = 4F;
	public float FollowRadius = 40F;
}

[Serializable]
public class Separation
{
	public float AvoidanceRadius = 50F;
	public float AvoidanveForce = 20F;
}

[Serializable]
public class Alighnment
{
	public float ToOriginForce = 50F;
	public float ToOriginRange = 100F;
	public float Gravity = 2F;
}

public class Flock : MonoBehaviour
{
	public int BoidCount = 10;
	public float Speed = 100F;
	public GameObject BoidPrefab;

	[NonSerialized]
	[HideInInspector]
	public List<Boid> Boids = new List<Boid>();

	public float TresholdDist = 2f;
	public Transform[] WayPoints;

	private int _currentPointIndex;

	void Start()
	{
		for (int i = 0; i < BoidCount; i++)
		{
			var boid = Instantiate(BoidPrefab) as GameObject;
			boid.transform.position = this.transform.position;
			var bscript = boid.GetComponent<Boid>();
			bscript.Flock = this;
			this.Boids.Add(bscript);
		}
	}

	void OnDestroy()
	{
		// Always removes index 0, even when the entry is null or already destroyed, so the loop
		// empties the list without skipping entries.
		while (this.Boids.Count > 0)
		{
			var boid = this.Boids[0];
			if (boid != null && boid.gameObject != null)
				DestroyImmediate(boid.gameObject);
			this.Boids.RemoveAt(0);
		}
	}

	void Update()
	{
		// Needs a non-empty WayPoints array, since the index starts at 0 and is read every frame.
		var wpPosition = WayPoints[_currentPointIndex].position;
		// Translate works in local space, so the object moves along whatever direction the
		// rotation below has turned it toward.
		this.transform.Translate(Vector3.forward*Speed*Time.deltaTime);

		// A Slerp factor of deltaTime turns only part of the way each frame; at 60 frames per
		// second that is about 1/60 of the remaining angle.
		this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation(wpPosition - this.transform.position), 1f*Time.deltaTime);
		
		if(Vector3.Distance(wpPosition, this.transform.position)<TresholdDist)
		{
			_currentPointIndex++;
			// Wraps to the first waypoint, so the path repeats indefinitely.
			if(_currentPointIndex >= WayPoints.Length )
			{
				_currentPointIndex = 0;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		if (WayPoints == null || WayPoints.Length < 2 )
			return;

		for (int i = 0; i < WayPoints.Length - 1;i++)
	    {
			DrawLine(WayPoints[i],WayPoints[i + 1]);
		}
		// Joins the last waypoint back to the first to close the loop.
		DrawLine(WayPoints[WayPoints.Length - 1], WayPoints[0]);
	}

	void DrawLine(Transform p1, Transform p2)
	{
		if (p1 == null)
			return;
		if (p2 == null)
			return;

		var target = WayPoints[_currentPointIndex];
		// Highlights the segment that ends at the waypoint currently being steered toward.
		if (p2 == target )
			Gizmos.color = Color.red;
		else
			Gizmos.color = Color.white;

		Gizmos.DrawLine(p1.position, p2.position);
	}
}
