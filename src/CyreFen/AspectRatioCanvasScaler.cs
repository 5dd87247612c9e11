/*
 * Sets the match weight of a CanvasScaler on the same object, based on whether the screen is wider
 * than, taller than or equal to a target aspect ratio. Awake caches the scaler and applies the
 * weight once; if no scaler is found, the component disables itself. Update applies the weight
 * again whenever the ratio has moved by more than the tolerance from the last recorded value. A
 * context-menu entry forces a refresh, and OnGUI draws a readout of the current values while
 * playing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class AspectRatioCanvasScaler : MonoBehaviour
    {
        [Header("Aspect Ratio Settings")]
        [SerializeField] private float targetAspectRatio = 16f / 9f;
        /// <summary>
        /// Used only by Update to decide whether the ratio has changed enough. UpdateCanvasScaler
        /// compares exactly, so a ratio a tiny amount off target already counts as wide or tall.
        /// </summary>
        [SerializeField] private float tolerance = 0.1f;

        [Header("Scaling Modes")]
        [SerializeField] private float matchWidthOrHeight = 0.5f;  // Balanced: matches both width and height
        [SerializeField] private float matchWidthForWide = 0.8f;    // For 21:9, prefer width
        [SerializeField] private float matchHeightForTall = 0.2f;   // For 4:3, prefer height

        private CanvasScaler canvasScaler;
        /// <summary>
        /// Starts at -1 so the first Update always exceeds the tolerance: for 1.78, the difference
        /// is 1.78 - (-1) = 2.78 &gt; 0.1.
        /// </summary>
        private float lastAspectRatio = -1f;

        private void Awake()
        {
            canvasScaler = GetComponent<CanvasScaler>();

            if (canvasScaler == null)
            {
                Debug.LogError("[AspectRatioCanvasScaler] No CanvasScaler found on " + gameObject.name);
                // Once disabled, Update and OnGUI are no longer called, so neither touches the
                // missing scaler.
                enabled = false;
                return;
            }

            UpdateCanvasScaler();
        }

        private void Update()
        {
            float currentAspectRatio = (float)Screen.width / Screen.height;

            // Only update if aspect ratio changed
            if (Mathf.Abs(currentAspectRatio - lastAspectRatio) > tolerance)
            {
                UpdateCanvasScaler();
                // The value is recorded only here and not in Awake, so the first frame after Awake
                // applies the weight a second time.
                lastAspectRatio = currentAspectRatio;
            }
        }

        private void UpdateCanvasScaler()
        {
            float currentAspectRatio = (float)Screen.width / Screen.height;

            // Example: 2560x1080 gives about 2.37, which is above 1.78, so the screen is wide;
            // 1024x768 gives 1.33, so it is tall. Only an exact float match selects the balanced
            // value.
            bool isWideScreen = currentAspectRatio > targetAspectRatio;
            bool isTallScreen = currentAspectRatio < targetAspectRatio;

            if (isWideScreen) // Wider than 16:9 (e.g., 21:9, pillarbox)
            {
                canvasScaler.matchWidthOrHeight = matchWidthForWide;
                Debug.Log($"[AspectRatioCanvasScaler] Wide screen detected ({currentAspectRatio:F2}:1), favoring width scaling");
            }
            else if (isTallScreen) // Taller than 16:9 (e.g., 4:3, letterbox)
            {
                canvasScaler.matchWidthOrHeight = matchHeightForTall;
                Debug.Log($"[AspectRatioCanvasScaler] Tall screen detected ({currentAspectRatio:F2}:1), favoring height scaling");
            }
            else // 16:9
            {
                canvasScaler.matchWidthOrHeight = matchWidthOrHeight;
                Debug.Log($"[AspectRatioCanvasScaler] Target aspect ratio detected ({currentAspectRatio:F2}:1), using balanced scaling");
            }
        }

        /// <summary>
        /// Applies the weight again straight from the inspector's context menu. It does not update
        /// lastAspectRatio.
        /// </summary>
        [ContextMenu("Refresh Aspect Ratio")]
        public void RefreshAspectRatio()
        {
            UpdateCanvasScaler();
        }

        private void OnGUI()
        {
            // Draws every frame in play mode for as long as the component is enabled.
            if (Application.isPlaying)
            {
                GUILayout.BeginArea(new Rect(10, 10, 300, 100));
                GUILayout.Label($"Screen: {Screen.width}x{Screen.height}");
                GUILayout.Label($"Aspect: {(float)Screen.width / Screen.height:F2}:1");
                GUILayout.Label($"Target: {targetAspectRatio:F2}:1");
                GUILayout.Label($"Match: {canvasScaler.matchWidthOrHeight:F2}");
                GUILayout.EndArea();
            }
        }
    }
}
