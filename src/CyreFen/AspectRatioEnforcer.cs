/*
 * Keeps the attached camera's picture at a fixed aspect ratio, 16:9 by default, by shrinking and
 * centring its viewport rect. Wider screens get bars left and right, and taller screens get bars
 * top and bottom. Awake adds a child camera that renders no objects and only clears to the bar
 * colour, and it draws first, which fills the area outside the shrunken viewport. Update
 * recomputes the rect only when the screen's width-to-height ratio moves by more than 0.01. With
 * showDebugInfo on, each recompute is logged and OnGUI draws a readout box in the lower-left
 * corner.
 */
using UnityEngine;

namespace CyreFen
{
    /// <summary>
    /// Enforces a 16:9 aspect ratio on the gameplay area by adding letterbox or pillarbox.
    /// Black bars appear automatically when screen doesn't match 16:9.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class AspectRatioEnforcer : MonoBehaviour
    {
        [Header("Target Aspect Ratio")]
        [SerializeField] private float targetAspectRatio = 16f / 9f;

        [Header("Letterbox Color")]
        [SerializeField] private Color letterboxColor = Color.black;

        [Header("Debug")]
        [SerializeField] private bool showDebugInfo = true;

        private Camera cam;
        private Camera letterboxCamera;
        /// <summary>
        /// Starts at -1, far from any real ratio, so the first Update after Awake always reapplies
        /// the rect and records the actual ratio.
        /// </summary>
        private float lastScreenAspect = -1f;

        void Awake()
        {
            cam = GetComponent<Camera>();
            CreateLetterboxCamera();
            // Applied here as well as in Update so the corrected rect is already in place before
            // the first frame renders.
            ApplyAspectRatio();

            if (showDebugInfo)
            {
                Debug.Log($"[AspectRatioEnforcer] Initialized on {gameObject.name}");
                Debug.Log($"[AspectRatioEnforcer] Camera mode: {(cam.orthographic ? "Orthographic" : "Perspective")}");
            }
        }

        void Update()
        {
            // Check for screen resize / orientation change
            float currentAspect = (float)Screen.width / Screen.height;
            // The 0.01 tolerance ignores tiny float differences. Switching from 1920x1080 (1.778)
            // to 1920x1200 (1.6) exceeds it and triggers a recompute.
            if (Mathf.Abs(currentAspect - lastScreenAspect) > 0.01f)
            {
                ApplyAspectRatio();
                lastScreenAspect = currentAspect;
            }
        }

        private void ApplyAspectRatio()
        {
            // Calculate viewport rect to maintain target aspect ratio
            float currentAspect = (float)Screen.width / Screen.height;
            float scaleHeight = 1f;
            Rect rect = new Rect(0, 0, 1, 1);

            if (currentAspect > targetAspectRatio)
            {
                // Screen is too wide - add pillarbox (black bars on sides)
                scaleHeight = targetAspectRatio / currentAspect;
                // Example: 2560x1080 has a ratio of 2.370, so scaleHeight = 1.778 / 2.370 = 0.75.
                // The viewport is then 75% wide starting at x = 0.125, which leaves 320 px bars on
                // each side.
                rect.width = scaleHeight;
                rect.height = 1;
                rect.x = (1 - scaleHeight) / 2;
                rect.y = 0;

                if (showDebugInfo)
                {
                    float barSize = (1 - scaleHeight) / 2 * Screen.width;
                    Debug.Log($"[AspectRatioEnforcer] PILLARBOX: {barSize:F0}px bars on sides");
                }
            }
            else if (currentAspect < targetAspectRatio)
            {
                // Screen is too tall - add letterbox (black bars on top/bottom)
                scaleHeight = currentAspect / targetAspectRatio;
                // Example: 1440x1080 (1.333) gives 1.333 / 1.778 = 0.75. The viewport is then 75%
                // tall starting at y = 0.125, which leaves 135 px bars above and below.
                rect.width = 1;
                rect.height = scaleHeight;
                rect.x = 0;
                rect.y = (1 - scaleHeight) / 2;

                if (showDebugInfo)
                {
                    float barSize = (1 - scaleHeight) / 2 * Screen.height;
                    Debug.Log($"[AspectRatioEnforcer] LETTERBOX: {barSize:F0}px bars top/bottom");
                }
            }
            else
            {
                // Perfect match - no bars needed
                if (showDebugInfo)
                {
                    Debug.Log($"[AspectRatioEnforcer] PERFECT MATCH");
                }
            }

            // The rect is in normalised 0..1 screen units, so the same values hold at any
            // resolution with the same ratio. In the exact-match case the full-screen rect set at
            // the top of the method is applied.
            cam.rect = rect;
        }

        private void CreateLetterboxCamera()
        {
            // Create a separate camera to clear the black bar areas
            GameObject letterboxCamObj = new GameObject("Letterbox Camera");
            // Parented under this camera's object so it moves with it and is destroyed along with
            // it.
            letterboxCamObj.transform.parent = transform;

            // The new camera keeps the default full-screen viewport, so its solid clear covers the
            // bars left outside the main camera's rect.
            letterboxCamera = letterboxCamObj.AddComponent<Camera>();
            letterboxCamera.depth = cam.depth - 1; // Render before main camera
            letterboxCamera.clearFlags = CameraClearFlags.SolidColor;
            letterboxCamera.backgroundColor = letterboxColor;
            letterboxCamera.cullingMask = 0; // Render nothing, only clear color
        }

        void OnGUI()
        {
            if (!showDebugInfo) return;

            // Display aspect ratio info in-game
            float currentAspect = (float)Screen.width / Screen.height;
            string mode = cam.orthographic ? "Orthographic" : "Perspective";
            // Uses the same comparisons as ApplyAspectRatio but on the live screen ratio, so the
            // box reflects the current frame even between recomputes.
            string result = currentAspect < targetAspectRatio ? "Letterbox TOP/BOTTOM" :
                            currentAspect > targetAspectRatio ? "Pillarbox LEFT/RIGHT" : "Perfect Match";

            // The box is 400 by 140 px and sits 150 px above the bottom edge, in GUI pixel
            // coordinates with a top-left origin.
            GUILayout.BeginArea(new Rect(10, Screen.height - 150, 400, 140));
            GUILayout.Box($"ASPECT RATIO ENFORCER\n" +
                          $"Camera: {mode}\n" +
                          $"Screen: {Screen.width}x{Screen.height} ({currentAspect:F2}:1)\n" +
                          $"Target: {targetAspectRatio:F2}:1 (16:9)\n" +
                          $"Result: {result}");
            GUILayout.EndArea();
        }

        void OnDestroy()
        {
            if (letterboxCamera != null)
            {
                // Removes the child bar camera even when only this component is removed and its
                // GameObject stays alive.
                Destroy(letterboxCamera.gameObject);
            }
        }
    }
}
