/*
 * A mutable 3D point with float fields. It converts implicitly from Unity's Vector3 and back
 * through toVector, and has a copy constructor and a zero factory.
 */
using UnityEngine;

namespace Data
{	
	public class Position3D
	{
		public float x = 0.0f;
		public float y = 0.0f;
		public float z = 0.0f;

		public Position3D() { }

		public Position3D(Position3D position)
		{
			x = position.x;
			y = position.y;
			z = position.z;
		}

		public Position3D(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Returns a new instance on each call, so a caller can change it without affecting other
		/// callers.
		/// </summary>
		public static Position3D zero()
		{
			return new Position3D (0.0f, 0.0f, 0.0f);
		}

		public override string ToString()
		{
			return string.Format("[x={0}, y={1}, z={2}]", x, y, z);
		}

		public static implicit operator Position3D(Vector3 vector)
		{
			return new Position3D (vector.x, vector.y, vector.z);
		}

		public Vector3 toVector()
		{
			return new Vector3 (x, y, z);
		}
	}
}
