/*
 * Builds ribbon vertex data from a list of points. Update clears the vertex, colour and UV lists.
 * For two or more points it emits one pair of vertices per point, offset sideways by half that
 * point's width, with the point's colour on both vertices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// A ribbon through a list of points, each with its own width and colour. Update builds two
    /// vertices a point, across the line: facing the main camera, or else across Up.
    /// </summary>
    public class LineData
    {
        public class Point
        {
            public Vector3 Position;
            public float Width;
            public Color Color = Color.white;
            public float Age;
        }

        public bool IsCameraOriented = true;
        public Material Material;
        public Vector3 Up = Vector3.up;
        public readonly List<Point> Points = new List<Point>();

        public readonly List<Vector3> Vertices = new List<Vector3>();
        public readonly List<Color> Colors = new List<Color>();
        public readonly List<Vector2> Uvs = new List<Vector2>();

        public void Update()
        {
            Vertices.Clear();
            Colors.Clear();
            Uvs.Clear();
            if (Points.Count < 2)
                return;

            var camera = IsCameraOriented ? Camera.main : null;
            for (int i = 0; i < Points.Count; i++)
            {
                var point = Points[i];
                // The direction runs from the previous point to the next one. At either end it
                // runs between the end point and its only neighbour, so both ends still get a
                // tangent.
                var direction = (Points[Mathf.Min(i + 1, Points.Count - 1)].Position - Points[Mathf.Max(i - 1, 0)].Position).normalized;
                var normal = camera != null ? (camera.transform.position - point.Position).normalized : Up;
                var side = Vector3.Cross(direction, normal).normalized * (point.Width * 0.5f);
                // U runs from 0 at the first point to 1 at the last, giving 0, 0.5 and 1 for three
                // points. V is 0 on one edge and 1 on the other.
                var u = (float)i / (Points.Count - 1);
                Vertices.Add(point.Position - side);
                Vertices.Add(point.Position + side);
                Colors.Add(point.Color);
                Colors.Add(point.Color);
                Uvs.Add(new Vector2(u, 0f));
                Uvs.Add(new Vector2(u, 1f));
            }
        }
    }
}
