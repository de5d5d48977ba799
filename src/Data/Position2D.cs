/*
 * A mutable 2D point with float fields that converts implicitly from Unity's Vector2 and back
 * through toVector.
 */
using UnityEngine;

namespace Data
{
	public class Position2D
	{
		public float x = 0.0f;
		public float y = 0.0f;

		public Position2D() { }

		/// <summary>
		/// Copies both fields, so the new point is independent of the source; a null argument
		/// throws NullReferenceException.
		/// </summary>
		public Position2D(Position2D position)
		{
			x = position.x;
			y = position.y;
		}

		public Position2D(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return string.Format("[x={0}, y={1}]", x, y);
		}

		public static implicit operator Position2D(Vector2 vector)
		{
			return new Position2D(vector.x, vector.y);
		}

		public Vector2 toVector()
		{
			return new Vector2(this.x, this.y);
		}
	}
}
