// Stand-in for UnityEngine's ParticleSystem (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps its module values and runs a plain simulation in the engine loop's physics phase:
    // particles start at the object, move along its forward at startSpeed, fall by gravityModifier
    // and die after startLifetime or where they meet a collider.
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only a constant is kept here, while Unity's MinMaxCurve can also hold curves and random
        /// ranges between two values.
        /// </summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float size { get { return startSize; } set { startSize = value; } }
            public float remainingLifetime { get; set; }
        }

        // The modules are views: setting a property on a copy changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxCurve gravityModifier { get { return _ps._gravityModifier; } set { _ps._gravityModifier = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }
        }

        // Systems with something to simulate; kept outside the objects so copies start unsubscribed.
        private static readonly HashSet<ParticleSystem> s_Stepping = new HashSet<ParticleSystem>();

        private List<Particle> _particles;
        private int _particlesOf;
        private float _duration = 5f;
        private bool _loop = true;
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startSize = 1f;
        private MinMaxCurve _gravityModifier = 0f;
        private int _maxParticles = 1000;
        private bool _emissionEnabled = true;
        private MinMaxCurve _rateOverTime = 10f;
        private bool _emitting;
        private bool _paused;
        private float _time;
        private float _emitDebt;

        // An instantiated copy starts with no particles of its own.
        private List<Particle> Particles
        {
            get
            {
                if (_particles == null || _particlesOf != GetInstanceID())
                {
                    _particles = new List<Particle>();
                    _particlesOf = GetInstanceID();
                }
                return _particles;
            }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public float gravityModifier
        {
            get { return _gravityModifier.constant; }
            set { _gravityModifier = value; }
        }
        public int particleCount => Particles.Count;

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps._emitting && !ps._paused)
                {
                    ps._time = 0f;
                }
                ps._emitting = true;
                ps._paused = false;
                ps.StartStepping();
            }
        }

        // Stops emitting; living particles play out.
        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps._emitting = false;
                ps._paused = false;
            }
        }

        public void Emit(int count)
        {
            // Every particle starts at the object's position and moves straight along its forward
            // axis, while Unity spreads start directions through its shape module.
            Vector3 dir = transform.TransformDirection(Vector3.forward).normalized;
            for (int i = 0; i < count && Particles.Count < _maxParticles; i++)
            {
                Particles.Add(new Particle
                {
                    position = transform.position,
                    velocity = dir * _startSpeed.constant,
                    startSize = _startSize.constant,
                    remainingLifetime = _startLifetime.constant
                });
            }
            StartStepping();
        }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, Particles.Count);
            Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        private void StartStepping()
        {
            if (s_Stepping.Count == 0)
            {
                EngineLoop.OnFixedStep += StepAll;
            }
            s_Stepping.Add(this);
        }

        private static void StepAll(float dt)
        {
            foreach (var ps in new List<ParticleSystem>(s_Stepping))
            {
                if (ps == null || (!ps._emitting && ps.Particles.Count == 0))
                {
                    s_Stepping.Remove(ps);
                }
                else if (!ps._paused && ps.gameObject.activeInHierarchy)
                {
                    ps.Step(dt);
                }
            }
            if (s_Stepping.Count == 0)
            {
                EngineLoop.OnFixedStep -= StepAll;
            }
        }

        private void Step(float dt)
        {
            if (_emitting)
            {
                _time += dt;
                if (!_loop && _time >= _duration)
                {
                    _emitting = false;
                }
                else if (_emissionEnabled)
                {
                    _emitDebt += _rateOverTime.constant * dt;
                    int n = (int)_emitDebt;
                    _emitDebt -= n;
                    Emit(n);
                }
            }
            Vector3 g = Physics.gravity * _gravityModifier.constant;
            for (int i = Particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    Particles.RemoveAt(i);
                    continue;
                }
                p.velocity += g * dt;
                Vector3 from = p.position;
                p.position += p.velocity * dt;
                _particles[i] = p;
                // Particles die on any collider they cross in this stub, while Unity tests
                // particle collisions only when the collision module is enabled.
                if (Collide(from, p.position))
                {
                    _particles.RemoveAt(i);
                }
            }
        }

        // A drop whose move this step meets a collider dies there; as in Unity, OnParticleCollision
        // goes to this system's object (with the hit object) and to the hit object (with this one).
        private bool Collide(Vector3 from, Vector3 to)
        {
            Vector3 move = to - from;
            if (move == Vector3.zero)
            {
                return false;
            }
            RaycastHit[] hits = Physics.RaycastAll(from, move, move.magnitude);
            if (hits.Length == 0)
            {
                return false;
            }
            RaycastHit nearest = hits[0];
            foreach (var hit in hits)
            {
                if (hit.distance < nearest.distance)
                {
                    nearest = hit;
                }
            }
            GameObject other = nearest.collider.gameObject;
            gameObject.SendMessage("OnParticleCollision", other);
            other.SendMessage("OnParticleCollision", gameObject);
            return true;
        }
    }
}
