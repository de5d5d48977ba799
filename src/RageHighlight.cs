/*
 * Builds a flat quad for the attached ParticleSystemRenderer that is meshWidth wide, spans from x
 * 0, and is height tall, centred on y 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RageHighlight : MonoBehaviour
{
	public float height = 30f;

	public void updateMesh(float meshWidth)
	{
		ParticleSystemRenderer component = GetComponent<ParticleSystemRenderer>();
		Mesh mesh = new Mesh();
		float num = height / 2f;
		mesh.Clear();
		mesh.vertices = new Vector3[4]
		{
			new Vector3(meshWidth, num, 0f),
			new Vector3(0f, num * -1f, 0f),
			new Vector3(meshWidth, num * -1f, 0f),
			new Vector3(0f, num, 0f)
		};
		mesh.uv = new Vector2[4]
		{
			new Vector2(0f, 650f),
			new Vector2(18480f, 0f),
			new Vector2(0f, 0f),
			new Vector2(18480f, 650f)
		};
		// Vertices 0, 1 and 2 form one triangle, and 0, 3 and 1 form the other, which together
		// cover the whole rectangle.
		mesh.triangles = new int[6]
		{
			0,
			1,
			2,
			0,
			3,
			1
		};
		mesh.colors = new Color[0];
		component.mesh = mesh;
	}
}
