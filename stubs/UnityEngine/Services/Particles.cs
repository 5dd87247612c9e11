// Stand-in for UnityEngine (Unity engine): ParticleSystem that keeps its settings and the collisions the host injects. Not the real library.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        internal MinMaxCurve rateOverTime;
        internal MinMaxCurve speedModifier = 1f;
        internal int emitted;
        internal EmitParams lastEmitParams;
        bool m_Playing;

        public EmissionModule emission => new EmissionModule { m_System = this };

        public bool isPlaying => m_Playing;

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { m_System = this };

        public void Emit(EmitParams emitParams, int count)
        {
            lastEmitParams = emitParams;
            emitted += count;
        }

        public void Emit(int count) => emitted += count;

        public void Play() => m_Playing = true;

        public void Stop() => m_Playing = false;

        void Awake() => m_Playing = true;

        public struct EmissionModule
        {
            internal ParticleSystem m_System;

            public MinMaxCurve rateOverTime
            {
                get => m_System.rateOverTime;
                set => m_System.rateOverTime = value;
            }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem m_System;

            public MinMaxCurve speedModifier
            {
                get => m_System.speedModifier;
                set => m_System.speedModifier = value;
            }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }

            public Vector3 rotation3D { get; set; }
        }

        public struct MinMaxCurve
        {
            internal float constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
    }

    public struct ParticleCollisionEvent
    {
        internal ParticleCollisionEvent(Vector3 intersection, Vector3 normal)
        {
            this.intersection = intersection;
            this.normal = normal;
        }

        public Vector3 intersection { get; }

        public Vector3 normal { get; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            if (go != null && ps.collisions.TryGetValue(go, out List<ParticleCollisionEvent> events))
                collisionEvents.AddRange(events);
            return collisionEvents.Count;
        }
    }
}
