// Stand-in for UnityEngine (Unity engine): IMGUI that draws nothing and keeps the last frame's texts. Not the real library.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        static readonly List<string> s_Texts = new List<string>();
        static float s_TextsTime = -1f;
        static Matrix4x4 s_Matrix;

        internal static float rotationAngle;
        internal static Vector2 rotationPivot;

        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix
        {
            get => s_Matrix;
            set
            {
                s_Matrix = value;
                rotationAngle = 0f;
            }
        }

        internal static IReadOnlyList<string> texts => s_Texts;

        public static void Box(Rect position, string text) => Record(text);

        public static void DrawTexture(Rect position, Texture image) => Record(null);

        public static void Label(Rect position, string text) => Record(text);

        internal static void Record(string text)
        {
            if (s_TextsTime != Time.realtimeSinceStartup)
            {
                s_Texts.Clear();
                s_TextsTime = Time.realtimeSinceStartup;
            }
            if (!string.IsNullOrEmpty(text))
                s_Texts.Add(text);
        }
    }

    public class GUILayout
    {
        static int s_AreaDepth;

        public static void BeginArea(Rect screenRect) => s_AreaDepth++;

        public static void Box(string text, params GUILayoutOption[] options) => GUI.Record(text);

        public static void EndArea()
        {
            if (s_AreaDepth == 0)
                Debug.LogError("GUILayout.EndArea without a matching BeginArea");
            else
                s_AreaDepth--;
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Record(text);
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public class GUIUtility
    {
        /// <summary>
        /// A plain static string here, while Unity reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            GUI.rotationAngle += angle;
            GUI.rotationPivot = pivotPoint;
        }
    }
}
