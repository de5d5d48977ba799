using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// A drop running down the screen and the trail it leaves: a point is laid every
    /// SectionLength, lives PointLifetime and thins from StartWidth to EndWidth as it ages. The
    /// newest point follows the drop.
    /// </summary>
    public class WaterDrop
    {
        public LineData Line;
        public Gradient LifetimeColor;
        public float Lifetime;
        public float Timer;
        public float StartWidth;
        public float EndWidth;
        public float SectionLength;
        public float PointLifetime;
        public Vector3 Position;
        public Vector3 Forward;
        public float Speed;
        public float Rotation;
        public float RotationTimer;
        public float RotationAmp;
        public float PreWarmLength;

        /// <summary>
        /// Lays the trail the drop would have left over PreWarmLength before this position.
        /// </summary>
        public void Start()
        {
            Line.Points.Clear();
            int count = SectionLength > 0f ? (int)(PreWarmLength / SectionLength) : 0;
            for (int i = count; i >= 0; i--)
            {
                var distance = i * SectionLength;
                Line.Points.Add(new LineData.Point
                {
                    Position = Position - Forward * distance,
                    Age = Speed > 0f ? distance / Speed : 0f
                });
            }
            updatePoints();
        }

        public void Update()
        {
            var points = Line.Points;
            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].Age += Time.deltaTime;
                if (points[i].Age > PointLifetime)
                    points.RemoveAt(i);
            }

            if (points.Count < 2 || (points[points.Count - 2].Position - Position).magnitude >= SectionLength)
                points.Add(new LineData.Point { Position = Position });
            else
                points[points.Count - 1].Position = Position;
            points[points.Count - 1].Age = 0f;
            updatePoints();
        }

        private void updatePoints()
        {
            var color = LifetimeColor != null && Lifetime > 0f ? LifetimeColor.Evaluate(Timer / Lifetime) : Color.white;
            foreach (var point in Line.Points)
            {
                point.Width = Mathf.Lerp(StartWidth, EndWidth, PointLifetime > 0f ? point.Age / PointLifetime : 1f);
                point.Color = color;
            }
        }
    }
}
