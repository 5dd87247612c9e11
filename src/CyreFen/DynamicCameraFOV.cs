/*
 * Keeps the camera's field of view suited to the current screen shape by raising it on screens
 * narrower than a target aspect ratio. Awake sets the field of view once. Update then checks the
 * aspect each frame and recomputes only when it has moved by more than 0.01. The same settings
 * feed an optional on-screen readout and console log.
 */
using UnityEngine;

namespace CyreFen {
    [RequireComponent(typeof(Camera))]
    public class DynamicCameraFOV : MonoBehaviour {
        [Header("FOV Settings")]
        [SerializeField]
        private float baseFOV = 60f;

        [SerializeField]
        private float targetAspectRatio = 16f / 9f;

        [Header("Adjustment Range")]
        [SerializeField]
        private float minFOV = 50f;

        [SerializeField]
        private float maxFOV = 70f;

        [Header("Options")]
        [SerializeField]
        private bool adjustFOV = true;

        [SerializeField]
        private bool showDebug = true;

        private Camera cam;
        /// <summary>
        /// Starts at -1 so the first Update always finds a change and recomputes, because any real
        /// aspect is positive.
        /// </summary>
        private float lastAspect = -1;

        private void Awake() {
            cam = GetComponent<Camera>();
            UpdateFOV();
        }

        private void Update() {
            // Check if screen resolution changed
            float currentAspect = (float)Screen.width / Screen.height;
            if (Mathf.Abs(currentAspect - lastAspect) > 0.01f) {
                UpdateFOV();
                lastAspect = currentAspect;
            }
        }

        /// <summary>
        /// Disabling adjustFOV applies baseFOV as-is, skipping both the clamp and the debug log.
        /// </summary>
        private void UpdateFOV() {
            if (!adjustFOV) {
                cam.fieldOfView = baseFOV;
                return;
            }

            // Calculate current aspect ratio
            float currentAspect = (float)Screen.width / Screen.height;

            // Calculate FOV adjustment based on aspect ratio difference
            float aspectRatioDifference = currentAspect / targetAspectRatio;

            // Narrower screens than the target get a proportionally higher FOV
            float adjustmentFactor = Mathf.Lerp(1.0f, 1.15f, 1f - aspectRatioDifference);

            // Calculate new FOV
            float newFOV = baseFOV * adjustmentFactor;

            // Clamp to allowed range
            cam.fieldOfView = Mathf.Clamp(newFOV, minFOV, maxFOV);

            if (showDebug) {
                Debug.Log($"[DynamicCameraFOV] Aspect: {currentAspect:F2}, FOV: {cam.fieldOfView:F1}°");
            }
        }

        // Display debug info in the Game view
        private void OnGUI() {
            if (!showDebug) return;

            float currentAspect = (float)Screen.width / Screen.height;
            // The box is anchored 310 pixels in from the right edge so its 300-pixel width leaves
            // a 10-pixel margin.
            GUILayout.BeginArea(new Rect(Screen.width - 310, 10, 300, 120));
            GUILayout.Box(
                $"DYNAMIC FOV\n" +
                $"Aspect: {currentAspect:F2}:1 (Target: {targetAspectRatio:F2})\n" +
                $"FOV: {cam.fieldOfView:F1}° (Base: {baseFOV}°)\n" +
                $"Status: {GetAspectRatioDescription(currentAspect)}"
            );
            GUILayout.EndArea();
        }

        /// <summary>
        /// Thresholds are tested in ascending order, so the first match wins; 16:9 (about 1.78)
        /// lands in the third band.
        /// </summary>
        private string GetAspectRatioDescription(float aspect) {
            if (aspect < 1.4f) return "iPad-like (4:3)";
            if (aspect < 1.6f) return "iPad Pro-like (3:2)";
            if (aspect < 1.85f) return "iPhone-like (16:9)";
            return "Ultrawide";
        }
    }
}
