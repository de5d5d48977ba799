// Part of the engine stand-in (stubs/UnityEngine): ParticleSystem keeps its settings and play state; nothing is emitted.
namespace UnityEngine
{
    /// <summary>Plays from Play for duration plus start lifetime (the last particles' life), or until Stop when looping.
    /// A blank system does not loop, so watchers of one-shot effects see it end.</summary>
    public class ParticleSystem : Component
    {
        float _startedAt, _stoppedAt = float.NegativeInfinity, _simulated;
        bool _playing, _paused;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float playbackSpeed { get; set; } = 1f;

        float elapsed => _paused ? _simulated : _simulated + (Time.time - _startedAt) * playbackSpeed;
        bool stopped => _stoppedAt >= _startedAt;
        public bool isPlaying => _playing && !_paused && (stopped ? Time.time - _stoppedAt < startLifetime && (loop || elapsed < duration + startLifetime) : loop || elapsed < duration + startLifetime);

        ParticleSystem[] family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in family(withChildren))
            {
                if (p._paused) { p._paused = false; p._startedAt = Time.time; continue; }
                if (p.isPlaying && !p.stopped) continue;
                p._playing = true; p._simulated = 0f; p._startedAt = Time.time; p._stoppedAt = float.NegativeInfinity;
            }
        }
        public void Stop() => Stop(true);
        /// <summary>Emission ends; the particles already out live their lifetime.</summary>
        public void Stop(bool withChildren) { foreach (var p in family(withChildren)) if (p._playing && !p.stopped) p._stoppedAt = Time.time; }
        public void Pause(bool withChildren = true) { foreach (var p in family(withChildren)) if (p._playing && !p._paused) { p._simulated = p.elapsed; p._paused = true; } }
        public void Clear(bool withChildren = true) { foreach (var p in family(withChildren)) if (p.stopped) p._playing = false; }

        /// <summary>Fast-forwards by t seconds and leaves the system paused there.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var p in family(withChildren))
            {
                p._simulated = (restart ? 0f : p.elapsed) + t;
                p._playing = true; p._paused = true; p._stoppedAt = float.NegativeInfinity;
            }
        }
    }
}
