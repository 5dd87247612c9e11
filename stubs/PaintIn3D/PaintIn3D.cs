// Stand-in for Paint in 3D (PaintIn3D, PaintCore, CW.Common): a plain stand-in of a GPU painter that records strokes. Not the real library.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace PaintCore
{
    public interface IHit
    {
    }

    public interface IHitPoint : IHit
    {
        void HandleHitPoint(bool preview, int priority, float pressure, int seed, Vector3 position, Quaternion rotation);
    }

    public interface IHitLine : IHit
    {
        void HandleHitLine(bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip);
    }

    [Serializable]
    public abstract class CwModifier
    {
        internal abstract float ModifyRadius(float radius, int seed);
    }

    [Serializable]
    public class CwModifyRadiusRandom : CwModifier
    {
        [SerializeField] private float min = 1f;
        [SerializeField] private float max = 1f;

        public float Min { get => min; set => min = value; }
        public float Max { get => max; set => max = value; }

        internal override float ModifyRadius(float radius, int seed)
        {
            return min + (max - min) * (float)new System.Random(seed).NextDouble();
        }
    }

    [Serializable]
    public class CwModifierList
    {
        [SerializeField] private List<CwModifier> instances;

        public List<CwModifier> Instances => instances ??= new List<CwModifier>();
    }

    /// <summary>
    /// Only holds the speed and fades nothing, unlike Paint in 3D, whose component fades paint over
    /// time.
    /// </summary>
    public class CwGraduallyFade : MonoBehaviour
    {
        [SerializeField] private float speed = 1f;

        public float Speed { get => speed; set => speed = value; }
    }

    public class CwPaintableTexture : MonoBehaviour
    {
        internal readonly List<PaintStroke> Strokes = new List<PaintStroke>();
        internal byte[] Data;

        /// <summary>
        /// Drops the recorded strokes and loaded bytes instead of clearing the texture's pixels as
        /// Paint in 3D does.
        /// </summary>
        public void Clear()
        {
            Strokes.Clear();
            Data = null;
        }

        /// <summary>
        /// Keeps the bytes as given and ignores allowResize, where Paint in 3D decodes them into
        /// the texture.
        /// </summary>
        public void LoadFromData(byte[] data, bool allowResize = true)
        {
            Strokes.Clear();
            Data = data;
        }
    }

    public abstract class CwPointer : MonoBehaviour
    {
    }

    public class CwPointerMouse : CwPointer
    {
        public bool GetKeyHeld()
        {
            return StandIn.Input.MouseHeld(0);
        }
    }

    public class CwPointerPen : CwPointer
    {
        public static bool IsPenCurrentlyActive()
        {
            return StandIn.Input.Pen;
        }
    }

    public class CwPointerTouch : CwPointer
    {
    }
}

namespace PaintIn3D
{
    using PaintCore;

    public class CwPaintableMeshTexture : CwPaintableTexture
    {
    }

    public class CwPaintDecal : MonoBehaviour, IHitPoint, IHitLine
    {
        [SerializeField] private float radius = 0.1f;
        [SerializeField] private Texture texture;
        [SerializeField] private CwModifierList modifiers;

        internal readonly List<PaintStroke> Strokes = new List<PaintStroke>();

        public float Radius { get => radius; set => radius = value; }
        public Texture Texture { get => texture; set => texture = value; }
        public CwModifierList Modifiers => modifiers ??= new CwModifierList();

        public void HandleHitPoint(bool preview, int priority, float pressure, int seed, Vector3 position, Quaternion rotation)
        {
            Record(new PaintStroke(false, preview, priority, pressure, seed, position, position, rotation, false));
        }

        public void HandleHitLine(bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip)
        {
            Record(new PaintStroke(true, preview, priority, pressure, seed, position, endPosition, rotation, clip));
        }

        // The stroke lands on every active paintable texture whose renderer bounds hold its position.
        private void Record(PaintStroke stroke)
        {
            float size = radius;
            foreach (CwModifier modifier in Modifiers.Instances)
            {
                size = modifier.ModifyRadius(size, stroke.Seed);
            }
            stroke.Radius = size;
            stroke.Texture = texture;
            Strokes.Add(stroke);
            if (stroke.Preview)
            {
                return;
            }
            foreach (CwPaintableTexture paintable in FindObjectsByType<CwPaintableTexture>(FindObjectsSortMode.None))
            {
                Renderer renderer = paintable.GetComponent<Renderer>();
                if (paintable.gameObject.activeInHierarchy && renderer != null && renderer.bounds.Contains(stroke.Position))
                {
                    paintable.Strokes.Add(stroke);
                }
            }
        }
    }
}

namespace CW.Common
{
    /// <summary>
    /// Each call reads StandIn.Input, which only the host sets, rather than Unity's input system.
    /// </summary>
    public static class CwInput
    {
        public static bool GetKeyWentDown(KeyCode keyCode) => StandIn.Input.KeyWentDown(keyCode);

        public static bool GetMouseExists() => StandIn.Input.MouseExists;

        public static Vector2 GetMousePosition() => StandIn.Input.MousePosition;

        public static bool GetMouseWentDown(int index) => StandIn.Input.MouseWentDown(index);

        public static bool GetMouseWentUp(int index) => StandIn.Input.MouseWentUp(index);

        public static int GetTouchCount() => StandIn.Input.Touches;
    }
}
