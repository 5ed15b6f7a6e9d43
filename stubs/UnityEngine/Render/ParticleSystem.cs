// Stand-in for UnityEngine.ParticleSystem (Unity is not on this machine): module values and play state; no particles are made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // Modules are views on their system, as in Unity: setting a copy's value sets the system's.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSize { get => ps.size; set => ps.size = value; }
            public MinMaxCurve startSpeed { get => ps.speed; set => ps.speed = value; }
            public MinMaxCurve startLifetime { get => ps.lifetime; set => ps.lifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value; }
        }

        MinMaxCurve size = 1f, speed = 5f, lifetime = 5f, rate = 10f;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public float time { get; set; }
        public void Play(bool withChildren = true) { isPlaying = true; isPaused = false; }
        public void Pause(bool withChildren = true) { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Clear(bool withChildren = true) { }
        // As in Unity, simulating leaves the system paused at the simulated time.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            time = restart ? t : time + t; isPlaying = false; isPaused = true;
        }
    }
}
