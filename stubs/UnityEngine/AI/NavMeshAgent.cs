// Part of the engine stand-in (stubs/UnityEngine): navigation without a baked mesh; paths are straight lines,
// and an agent with a path moves along it at its speed once a frame.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        internal Vector3[] _corners = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners => (Vector3[])_corners.Clone();
    }

    public class NavMeshAgent : Behaviour
    {
        bool _hasPath;
        int _scheduledFor;
        Vector3 _destination;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int avoidancePriority { get; set; } = 50;
        public bool autoRepath { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public bool hasPath => _hasPath;
        public Vector3 velocity { get; private set; }
        public Vector3 steeringTarget => _hasPath ? _destination : transform.position;
        public float remainingDistance => _hasPath ? Vector3.Distance(transform.position, _destination) : 0f;
        public Vector3 destination { get => _hasPath ? _destination : transform.position; set => SetDestination(value); }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path._corners = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public bool SetPath(NavMeshPath path)
        {
            if (path == null || path.status == NavMeshPathStatus.PathInvalid || path._corners.Length == 0) return false;
            return SetDestination(path._corners[path._corners.Length - 1]);
        }
        public bool SetDestination(Vector3 target) { _destination = target; _hasPath = true; schedule(); return true; }
        public void ResetPath() { _hasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        public void Stop() { isStopped = true; velocity = Vector3.zero; }
        public void Resume() { isStopped = false; schedule(); }

        void schedule() { if (_scheduledFor != GetInstanceID()) { _scheduledFor = GetInstanceID(); EngineLoop.onNextFrame(step); } }

        void step()
        {
            _scheduledFor = 0;
            if (this == null || !_hasPath) return;
            if (isStopped || !isActiveAndEnabled) { schedule(); return; }
            var t = transform;
            var to = _destination - t.position;
            var left = to.magnitude - stoppingDistance;
            if (left <= 0f) { velocity = Vector3.zero; schedule(); return; }
            var move = Math.Min(left, speed * Time.deltaTime);
            // Velocity and movement are at full speed from the first frame until the stopping
            // distance; Unity's agent speeds up and slows down by its acceleration, which this
            // stub does not have.
            velocity = to.normalized * speed;
            if (updatePosition) t.position += to.normalized * move;
            if (updateRotation && new Vector3(to.x, 0, to.z).sqrMagnitude > 1e-6f)
                t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(new Vector3(to.x, 0, to.z)), angularSpeed * Time.deltaTime);
            schedule();
        }
    }
}
