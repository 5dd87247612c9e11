// Stand-in for UnityEngine (Unity engine): Camera with real perspective and orthographic projection. Not the real library.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// These are internal fields here, while Unity exposes orthographicSize and nearClipPlane
        /// as public properties that outside code can set.
        /// </summary>
        internal float orthographicSize = 5f;
        internal float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public int cullingMask { get; set; } = -1;

        public float depth { get; set; }

        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// pixelRect and aspect are internal here, while Unity makes both public and lets aspect be
        /// set.
        /// </summary>
        internal Rect pixelRect
        {
            get
            {
                float x0 = Mathf.Clamp01(rect.x), y0 = Mathf.Clamp01(rect.y);
                float x1 = Mathf.Clamp01(rect.x + rect.width), y1 = Mathf.Clamp01(rect.y + rect.height);
                return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
            }
        }

        internal float aspect => pixelRect.width / pixelRect.height;

        float HalfHeightAt(float distance) => orthographic ? orthographicSize : distance * MathF.Tan(fieldOfView * MathF.PI / 360f);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect pixels = pixelRect;
            float x = 2f * (pos.x - pixels.x) / pixels.width - 1f;
            float y = 2f * (pos.y - pixels.y) / pixels.height - 1f;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                Vector3 start = new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane);
                return new Ray(transform.position + rotation * start, rotation * new Vector3(0f, 0f, 1f));
            }
            float half = HalfHeightAt(1f);
            Vector3 direction = new Vector3(x * half * aspect, y * half, 1f);
            return new Ray(transform.position + rotation * (direction * nearClipPlane), rotation * direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(pixels.x + viewport.x * pixels.width, pixels.y + viewport.y * pixels.height, viewport.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion rotation = transform.rotation;
            Quaternion inverse = new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
            Vector3 local = inverse * (position - transform.position);
            float half = HalfHeightAt(local.z);
            return new Vector3(0.5f + 0.5f * local.x / (half * aspect), 0.5f + 0.5f * local.y / half, local.z);
        }
    }
}
