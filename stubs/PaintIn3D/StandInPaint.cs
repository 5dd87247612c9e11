// Stand-in for Paint in 3D (PaintIn3D, PaintCore, CW.Common): the host-facing input and stroke API. Not the real library.
using System.Collections.Generic;
using PaintCore;
using PaintIn3D;
using UnityEngine;

namespace StandIn
{
    // Input that CwInput and the pointers report. "Went down/up" lasts until the host calls EndFrame after the frame;
    // Player.Reset clears everything.
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> s_MouseDown = new HashSet<int>();
        private static readonly HashSet<int> s_MouseUp = new HashSet<int>();
        private static readonly HashSet<int> s_MouseHeld = new HashSet<int>();

        public static Vector2 MousePosition { get; set; }
        public static bool MouseExists { get; set; } = true;
        public static bool Pen { get; set; }
        public static int Touches { get; set; }

        static Input()
        {
            Player.Resetting += () =>
            {
                EndFrame();
                s_MouseHeld.Clear();
                MousePosition = Vector2.zero;
                MouseExists = true;
                Pen = false;
                Touches = 0;
            };
        }

        public static void KeyDown(KeyCode key)
        {
            s_KeysDown.Add(key);
        }

        public static void MouseDown(int button = 0)
        {
            s_MouseDown.Add(button);
            s_MouseHeld.Add(button);
        }

        public static void MouseUp(int button = 0)
        {
            s_MouseUp.Add(button);
            s_MouseHeld.Remove(button);
        }

        public static void EndFrame()
        {
            s_KeysDown.Clear();
            s_MouseDown.Clear();
            s_MouseUp.Clear();
        }

        internal static bool KeyWentDown(KeyCode key) => s_KeysDown.Contains(key);
        internal static bool MouseWentDown(int button) => s_MouseDown.Contains(button);
        internal static bool MouseWentUp(int button) => s_MouseUp.Contains(button);
        internal static bool MouseHeld(int button) => s_MouseHeld.Contains(button);
    }

    public sealed class PaintStroke
    {
        internal PaintStroke(bool isLine, bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip)
        {
            IsLine = isLine;
            Preview = preview;
            Priority = priority;
            Pressure = pressure;
            Seed = seed;
            Position = position;
            EndPosition = endPosition;
            Rotation = rotation;
            Clip = clip;
        }

        public bool IsLine { get; }
        public bool Preview { get; }
        public int Priority { get; }
        public float Pressure { get; }
        public int Seed { get; }
        public Vector3 Position { get; }
        public Vector3 EndPosition { get; }
        public Quaternion Rotation { get; }
        public bool Clip { get; }
        public float Radius { get; internal set; }
        public Texture Texture { get; internal set; }
    }

    public static class Paint
    {
        private static int s_Seed;
        private static Vector3? s_Last;

        static Paint()
        {
            Player.Resetting += () => s_Last = null;
        }

        // A drag of the pointer as Paint in 3D connects it: the mouse goes down at the first point (over its screen point)
        // and stays held until Lift. While the pointer is enabled it sends a hit point at the first point it sees and a
        // hit line from the previous point at each later one, to every enabled hit receiver on its object and active
        // children, facing away from the main camera, full pressure. A disabled pointer sends nothing: gives false.
        public static bool Stroke(GameObject pointerObject, Vector3 position)
        {
            Camera camera = Camera.main;
            Quaternion rotation = Quaternion.identity;
            if (camera != null)
            {
                Transform view = camera.transform;
                rotation = Quaternion.LookRotation(position - view.position, view.rotation * Vector3.up);
                Input.MousePosition = camera.WorldToScreenPoint(position);
            }
            if (!Input.MouseHeld(0))
            {
                Input.MouseDown(0);
                s_Last = null;
            }
            CwPointer pointer = pointerObject.GetComponent<CwPointerMouse>();
            if (pointer != null && !pointer.enabled)
            {
                s_Last = null;
                return false;
            }
            s_Seed++;
            foreach (Component component in pointerObject.GetComponentsInChildren<Component>(false))
            {
                if (component is Behaviour behaviour && !behaviour.enabled)
                {
                    continue;
                }
                if (s_Last.HasValue && component is IHitLine line)
                {
                    line.HandleHitLine(false, 0, 1f, s_Seed, s_Last.Value, position, rotation, false);
                }
                else if (!s_Last.HasValue && component is IHitPoint hit)
                {
                    hit.HandleHitPoint(false, 0, 1f, s_Seed, position, rotation);
                }
            }
            s_Last = position;
            return true;
        }

        // The mouse goes up: the drag ends.
        public static void Lift()
        {
            if (Input.MouseHeld(0))
            {
                Input.MouseUp(0);
            }
            s_Last = null;
        }

        public static IReadOnlyList<PaintStroke> Strokes(CwPaintDecal decal) => decal.Strokes;

        public static IReadOnlyList<PaintStroke> PaintOn(CwPaintableTexture texture) => texture.Strokes;

        public static byte[] LoadedData(CwPaintableTexture texture) => texture.Data;
    }
}
