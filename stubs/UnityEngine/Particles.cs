// Stand-in for Unity's legacy particles (ParticleEmitter, MeshParticleEmitter, ParticleAnimator,
// ParticleRenderer, Particle) (UnityEngine), written for this game's build; not Unity's code.
// Nothing is drawn. An emitter keeps its particles in a list and brings them up to Time.time
// whenever it is asked about them: energy runs down, particles move by their velocity, dead ones
// go, and while `emit` is set new ones come at the mean of minEmission and maxEmission per second.
// Random spreads come from the emitter's own seeded generator, so the game's Random is not touched.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position;
        public Vector3 velocity;
        public float energy;
        public float startEnergy;
        public float size;
        public float rotation;
        public float angularVelocity;
        public Color color;
    }

    public class ParticleEmitter : Component
    {
        private List<Particle> live = new List<Particle>();
        private float last_time = Time.time;
        private float emission_carry;
        private System.Random rng = new System.Random(1);
        private bool emitting = true;

        public bool enabled = true;
        public float minSize = 0.1f;
        public float maxSize = 0.1f;
        public float minEnergy = 3f;
        public float maxEnergy = 3f;
        public float minEmission = 50f;
        public float maxEmission = 50f;
        public Vector3 worldVelocity;
        public Vector3 localVelocity;
        public Vector3 rndVelocity;
        public bool useWorldSpace = true;
        public bool rndRotation;
        public float angularVelocity;
        public float rndAngularVelocity;

        /// <summary>Continuous emission; switching it off lets an autodestructing effect end with its last particle.</summary>
        public bool emit
        {
            get { return emitting; }
            set
            {
                Step();
                emitting = value;
                if (!value)
                {
                    CheckAutodestruct();
                }
            }
        }

        public Particle[] particles
        {
            get
            {
                Step();
                return live.ToArray();
            }
            set
            {
                Step();
                live = new List<Particle>();
                if (value != null)
                {
                    foreach (Particle p in value)
                    {
                        if (p.energy > 0f)
                        {
                            live.Add(p);
                        }
                    }
                }
            }
        }

        public int particleCount
        {
            get
            {
                Step();
                return live.Count;
            }
        }

        /// <summary>Emits a number of particles between minEmission and maxEmission.</summary>
        public void Emit()
        {
            Step();
            Spawn(Mathf.RoundToInt(Range(minEmission, maxEmission)));
            CheckAutodestruct();
        }

        public void Emit(int count)
        {
            Step();
            Spawn(count);
            CheckAutodestruct();
        }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
        {
            Emit(pos, velocity, size, energy, color, 0f, 0f);
        }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity)
        {
            Step();
            Particle p = new Particle();
            p.position = pos;
            p.velocity = velocity;
            p.size = size;
            p.energy = energy;
            p.startEnergy = energy;
            p.color = color;
            p.rotation = rotation;
            p.angularVelocity = angularVelocity;
            if (energy > 0f)
            {
                live.Add(p);
            }
            CheckAutodestruct();
        }

        /// <summary>Runs the particles on by the seconds given, on top of the time that has passed.</summary>
        public void Simulate(float deltaTime)
        {
            Step();
            Advance(deltaTime);
        }

        // ---- the simulation ----

        private float Range(float min, float max)
        {
            return min + (max - min) * (float)rng.NextDouble();
        }

        private float Spread(float amount)
        {
            return amount * ((float)rng.NextDouble() * 2f - 1f);
        }

        /// <summary>Brings the particles up to Time.time.</summary>
        private void Step()
        {
            float now = Time.time;
            if (now < last_time)
            {
                last_time = now;
                return;
            }
            float dt = now - last_time;
            last_time = now;
            Advance(dt);
        }

        private void Advance(float dt)
        {
            if (dt <= 0f)
            {
                return;
            }
            ParticleAnimator animator = go == null ? null : go.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
            for (int i = live.Count - 1; i >= 0; i--)
            {
                Particle p = live[i];
                p.energy -= dt;
                if (p.energy <= 0f)
                {
                    live.RemoveAt(i);
                    continue;
                }
                if (animator != null)
                {
                    animator.Animate(ref p, dt);
                }
                p.position += p.velocity * dt;
                p.rotation += p.angularVelocity * dt;
                live[i] = p;
            }
            if (emitting && enabled && go != null && go.active && !go.is_asset)
            {
                float seconds = Mathf.Min(dt, Mathf.Max(minEnergy, maxEnergy));
                emission_carry += (minEmission + maxEmission) * 0.5f * seconds;
                int count = (int)emission_carry;
                emission_carry -= count;
                Spawn(count);
            }
        }

        private void Spawn(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Particle p = new Particle();
                Vector3 spread = new Vector3(Spread(rndVelocity.x), Spread(rndVelocity.y), Spread(rndVelocity.z));
                if (useWorldSpace && go != null)
                {
                    p.position = transform.position;
                    p.velocity = worldVelocity + transform.TransformDirection(localVelocity) + spread;
                }
                else
                {
                    p.position = Vector3.zero;
                    p.velocity = localVelocity + (go == null ? worldVelocity : transform.InverseTransformDirection(worldVelocity)) + spread;
                }
                p.size = Range(minSize, maxSize);
                p.energy = Range(minEnergy, maxEnergy);
                p.startEnergy = p.energy;
                p.color = Color.white;
                p.rotation = rndRotation ? Range(0f, 360f) : 0f;
                p.angularVelocity = angularVelocity + Spread(rndAngularVelocity);
                if (p.energy > 0f)
                {
                    live.Add(p);
                }
            }
        }

        /// <summary>When the animator autodestructs and emission is off, the object goes with its last particle.</summary>
        internal void CheckAutodestruct()
        {
            if (emitting || go == null)
            {
                return;
            }
            ParticleAnimator animator = go.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
            if (animator == null || !animator.autodestruct_on)
            {
                return;
            }
            float remaining = 0f;
            foreach (Particle p in live)
            {
                remaining = Mathf.Max(remaining, p.energy);
            }
            Destroy(go, remaining);
        }

        internal override void AfterClone(Object original)
        {
            live = new List<Particle>(live);
            rng = new System.Random(1);
            last_time = Time.time;
        }
    }

    /// <summary>
    /// The plain emitter is inherited unchanged, so particles start at the transform's position (or
    /// local zero). Unity's mesh emitter places them on the object's mesh.
    /// </summary>
    public class MeshParticleEmitter : ParticleEmitter
    {
    }

    public sealed class ParticleAnimator : Component
    {
        private Color[] color_animation = new Color[]
        {
            Color.white, Color.white, Color.white, Color.white, Color.white
        };
        internal bool autodestruct_on;

        public bool doesAnimateColor = true;
        public float sizeGrow;
        public Vector3 force;
        public float damping = 1f;

        /// <summary>Destroy the object when the last particle has gone (once emission is off).</summary>
        public bool autodestruct
        {
            // autodestruct has only a setter, so code that reads it does not compile against this
            // stub; Unity's property can be read as well.
            set
            {
                autodestruct_on = value;
                if (value && go != null)
                {
                    ParticleEmitter emitter = go.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
                    if (emitter != null)
                    {
                        emitter.CheckAutodestruct();
                    }
                }
            }
        }

        /// <summary>The five colours a particle goes through in its life; a copy, as Unity hands out.</summary>
        public Color[] colorAnimation
        {
            get { return (Color[])color_animation.Clone(); }
            set { color_animation = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        internal void Animate(ref Particle p, float dt)
        {
            p.velocity += force * dt;
            if (damping != 1f)
            {
                p.velocity *= Mathf.Pow(Mathf.Clamp01(damping), dt);
            }
            if (sizeGrow != 0f)
            {
                p.size += p.size * sizeGrow * dt;
            }
            if (doesAnimateColor && color_animation.Length > 0 && p.startEnergy > 0f)
            {
                float life = 1f - Mathf.Clamp01(p.energy / p.startEnergy);
                int index = Mathf.Min(color_animation.Length - 1, (int)(life * color_animation.Length));
                p.color = color_animation[index];
            }
        }

        internal override void AfterClone(Object original)
        {
            color_animation = (Color[])color_animation.Clone();
        }
    }

    public class ParticleRenderer : Renderer
    {
    }
}
