// Stand-in for UnityEngine (Unity engine): Resources over host-registered assets, and the host API of the services. Not the real library.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static Resources()
        {
            Player.Resetting += registered.Clear;
        }

        public static T Load<T>(string path) where T : Object
        {
            return registered.TryGetValue(path, out Object asset) && asset is T found && found != null ? found : null;
        }
    }
}

namespace StandIn
{
    public static class Assets
    {
        public static void Register(string path, UnityEngine.Object asset) => Resources.registered[path] = asset;

        public static Texture2D CreateTexture(string name, int width, int height, byte[] rgba32 = null, bool readable = true)
        {
            return new Texture2D(name, width, height, rgba32 ?? Texture2D.Filled(width, height, 255), readable);
        }

        public static Sprite CreateSprite(string name, Texture2D texture) => new Sprite { name = name, texture = texture };

        public static Material CreateMaterial(string name, Texture mainTexture = null) => new Material { name = name, mainTexture = mainTexture };

        public static Mesh CreateMesh(string name, Vector3 boundsCenter, Vector3 boundsSize)
        {
            return new Mesh { name = name, boundsCenter = boundsCenter, boundsSize = boundsSize };
        }
    }

    public static class Services
    {
        public static string Version { get; set; } = "1.0";

        public static IReadOnlyList<string> GuiTexts => GUI.texts;

        public static object AnimatorParameter(Animator animator, string name)
        {
            return animator.parameters.TryGetValue(name, out object value) ? value : null;
        }

        public static int Emitted(ParticleSystem system) => system.emitted;

        // The constants last set as the emission rate and the velocity's speed modifier.
        public static float EmissionRate(ParticleSystem system) => system.rateOverTime.constant;

        public static float SpeedModifier(ParticleSystem system) => system.speedModifier.constant;

        public static void Collide(ParticleSystem system, GameObject other, params (Vector3 intersection, Vector3 normal)[] hits)
        {
            List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();
            foreach ((Vector3 intersection, Vector3 normal) in hits)
                events.Add(new ParticleCollisionEvent(intersection, normal));
            system.collisions[other] = events;
            Player.Send(system.gameObject, "OnParticleCollision", other);
            Player.Send(other, "OnParticleCollision", system.gameObject);
            system.collisions.Remove(other);
        }
    }
}
