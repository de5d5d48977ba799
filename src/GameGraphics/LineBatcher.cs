using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// Joins the lines added since the last Update into one mesh, so they draw in one call.
    /// </summary>
    public class LineBatcher : IDisposable
    {
        private readonly List<LineData> _lines = new List<LineData>();

        public Mesh Mesh { get; private set; }

        public LineBatcher()
        {
            Mesh = new Mesh();
            Mesh.name = "Lines";
        }

        public void AddLine(LineData line)
        {
            _lines.Add(line);
        }

        /// <summary>
        /// Each pair of neighbouring points of a line becomes a quad of two triangles.
        /// </summary>
        public void Update()
        {
            var vertices = new List<Vector3>();
            var colors = new List<Color>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            foreach (var line in _lines)
            {
                int start = vertices.Count;
                for (int i = 2; i < line.Vertices.Count; i += 2)
                {
                    int a = start + i - 2;
                    triangles.AddRange(new[] { a, a + 2, a + 1, a + 1, a + 2, a + 3 });
                }
                vertices.AddRange(line.Vertices);
                colors.AddRange(line.Colors);
                uvs.AddRange(line.Uvs);
            }
            _lines.Clear();

            Mesh.Clear();
            Mesh.vertices = vertices.ToArray();
            Mesh.colors = colors.ToArray();
            Mesh.uv = uvs.ToArray();
            Mesh.triangles = triangles.ToArray();
        }

        public void Dispose()
        {
            _lines.Clear();
            UnityEngine.Object.Destroy(Mesh);
        }
    }
}
