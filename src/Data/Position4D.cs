/*
 * A 3D position plus a fourth value, w, which the constructors name as a rotation about the y
 * axis. toPosition3D and toVector drop w. The + and - operators work on all four components, w
 * included.
 */
using UnityEngine;

namespace Data
{
	public class Position4D
	{
		public float x = 0.0f;
		public float y = 0.0f;
		public float z = 0.0f;
		public float w = 0.0f;

		public Position4D() { }

		public Position4D(Position3D position, float rotation_y_axis)
		{
			x = position.x;
			y = position.y;
			z = position.z;
			w = rotation_y_axis;
		}

		/// <summary>
		/// z and w default to zero, so new Position4D(1, 2) is (1, 2, 0, 0).
		/// </summary>
		public Position4D(float x, float y, float z = 0.0f, float rotation_y_axis = 0.0f)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			w = rotation_y_axis;
		}

		public Position3D toPosition3D()
		{
			return new Position3D(x, y, z);
		}

		public override string ToString()
		{
			return string.Format("[x={0}, y={1}, z={2}, w={3}]", x, y, z, w);
		}

		public static explicit operator Position4D(Vector3 vector)
		{
			// Goes through the implicit Vector3-to-Position3D conversion and sets w to 0.
			return new Position4D (vector, 0.0f);
		}

		public static Position4D operator-(Position4D pos1, Position4D pos2)
		{
			// A null operand counts as all zeros, so a - null returns a copy of a, and null - b
			// returns b negated.
			if (pos1 == null) pos1 = new Position4D();
			if (pos2 == null) pos2 = new Position4D();

			return new Position4D(
				pos1.x - pos2.x,
				pos1.y - pos2.y,
				pos1.z - pos2.z,
				pos1.w - pos2.w
			);

		}

		public static Position4D operator +(Position4D pos1, Position4D pos2)
		{
			// Null operands count as all zeros here too, so null + null is (0, 0, 0, 0).
			if (pos1 == null) pos1 = new Position4D();
			if (pos2 == null) pos2 = new Position4D();

			return new Position4D(
				pos1.x + pos2.x,
				pos1.y + pos2.y,
				pos1.z + pos2.z,
				pos1.w + pos2.w
			);
		}

		public Vector3 toVector()
		{
			return new Vector3(this.x, this.y, this.z);
		}
	}
}
