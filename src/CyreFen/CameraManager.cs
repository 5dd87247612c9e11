using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using CW.Common;

namespace CyreFen {
    public class CameraManager : MonoBehaviour {
        public static CameraManager Instance { get; private set; }

        [Header("Camera References")]
        [SerializeField] private Camera m_MainCamera;
        private Vector3 m_OriginalCameraPosition;
        private Quaternion m_OriginalCameraRotation;
        private bool m_IsDragging = false;
        private Vector3 m_DragStartPosition;
        private Vector3 m_CurrentDragPosition;
        private Sequence m_ZoomSequence;
        private float m_DragStartTime;
        private Vector3 m_CurrentPaintablePosition;
        private float m_LastZoomUpdateTime;
        private Vector3 m_CurrentZoomTarget;

        [Header("Zoom Settings")]
        [SerializeField, Range(0f, 0.3f)] private float m_MaxZoomPercentage = 0.3f;
        [SerializeField, Range(2f, 80f)] private float m_ZoomDuration = 5f;
        [SerializeField, Range(1f, 10f)] private float m_SnapBackDuration = 3f;
        [SerializeField] private float m_ZoomUpdateInterval = 0.05f;
        private List<PaintHitEventForwarder> m_PaintHitForwarders = new List<PaintHitEventForwarder>();
        public bool IsDragging => m_IsDragging;
        public Vector3 OriginalCameraPosition => m_OriginalCameraPosition;
        public Quaternion OriginalCameraRotation => m_OriginalCameraRotation;
        public float MaxZoomPercentage => m_MaxZoomPercentage;
        public float ZoomDuration => m_ZoomDuration;
        public Action<bool> OnDragStateChanged;

        private void Awake() {
            if (Instance == null) {
                Instance = this;
                // The first instance persists across scenes; later copies destroy themselves so
                // only one handles input.
                DontDestroyOnLoad(gameObject);
                InitializeCameraManager();
            } else {
                Destroy(gameObject);
            }
        }

        private void InitializeCameraManager() {
            // Find main camera if not assigned
            if (m_MainCamera == null) {
                m_MainCamera = Camera.main;
            }

            if (m_MainCamera != null) {
                // Store original camera transform
                m_OriginalCameraPosition = m_MainCamera.transform.position;
                m_OriginalCameraRotation = m_MainCamera.transform.rotation;
            }

            // Subscribe to paint events from ALL forwarders
            FindAndSubscribeToPaintForwarders();
        }

        private void Update() {
            HandleInput();
        }

        private void HandleInput() {
            // Check for mouse/touch input
            if (CwInput.GetMouseWentDown(0)) {
                StartDrag();
            }
            else if (CwInput.GetMouseWentUp(0)) {
                EndDrag();
            }
            else if (m_IsDragging) {
                UpdateDragPosition();
            }
        }

        private void StartDrag() {
            m_IsDragging = true;
            m_DragStartPosition = CwInput.GetMousePosition();
            m_CurrentDragPosition = m_DragStartPosition;
            m_DragStartTime = Time.time;
            m_LastZoomUpdateTime = Time.time;

            // Calculate initial zoom target
            m_CurrentPaintablePosition = CalculateZoomTarget();
            // Starts at the original position until the first zoom step sets it.
            m_CurrentZoomTarget = m_OriginalCameraPosition;


            // Notify state change
            OnDragStateChanged?.Invoke(true);
        }

        private void EndDrag() {
            // The guard stops a release with no matching press from starting a snap-back or
            // raising the event.
            if (m_IsDragging) {
                m_IsDragging = false;

                // Always snap camera back to original position
                SnapCameraBack();

                // Notify state change
                OnDragStateChanged?.Invoke(false);
            }
        }

        private void UpdateDragPosition() {
            m_CurrentDragPosition = CwInput.GetMousePosition();

            // Only perform zoom if enough time has passed and there's meaningful movement
            float dragDelta = Vector3.Distance(m_DragStartPosition, m_CurrentDragPosition);
            // Zooms only after the pointer has moved more than 10 pixels from the press point, and
            // at most once per update interval, so a tap never moves the camera.
            if (dragDelta > 10f && Time.time - m_LastZoomUpdateTime >= m_ZoomUpdateInterval) {
                PerformZoom();
                m_LastZoomUpdateTime = Time.time;
            }
        }

        private void OnPaintHit(bool preview, int priority, float pressure, int seed, Vector3 position, Quaternion rotation) {
        }

        private void OnPaintLine(bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip) {
        }

        private void PerformZoom() {
            if (m_MainCamera == null) return;

            // Calculate progressive zoom based on drag time
            float dragDuration = Time.time - m_DragStartTime;
            // Progress reaches 1 after the zoom duration, so with 5 seconds the full zoom is only
            // reached after dragging that long.
            float normalizedTimeProgress = Mathf.Clamp01(dragDuration / m_ZoomDuration);
            float zoomProgress = ApplyZoomEasing(normalizedTimeProgress);

            // The cap is a fraction of the distance to the drag point, so with the plane 5 units
            // ahead and 0.3 the camera moves at most about 1.5 units.
            float maxZoomDistance = Vector3.Distance(m_OriginalCameraPosition, m_CurrentPaintablePosition) * m_MaxZoomPercentage;
            float newZoomDistance = maxZoomDistance * zoomProgress;

            // Apply zoom
            Vector3 zoomTarget = Vector3.MoveTowards(m_OriginalCameraPosition, m_CurrentPaintablePosition, newZoomDistance);

            // Store current zoom target for unified snap-back timing
            m_CurrentZoomTarget = zoomTarget;

            // Kill existing zoom sequence
            m_ZoomSequence?.Kill();

            // Create smooth zoom movement that updates continuously
            m_ZoomSequence = DOTween.Sequence();
            // The tween lasts two update intervals, so each new step starts before the last one
            // finishes and movement looks continuous; killing the old sequence first keeps two
            // tweens from fighting over the position.
            m_ZoomSequence.Join(m_MainCamera.transform.DOMove(zoomTarget, m_ZoomUpdateInterval * 2f).SetEase(Ease.OutCubic));
        }

        private float ApplyZoomEasing(float progress) {
            // Custom easing curve: starts slow, accelerates in middle, and slows near the end
            return progress * progress * (3f - 2f * progress);
        }

        private Vector3 CalculateZoomTarget() {
            Vector3 targetPoint = Vector3.zero;
            // With no camera there is nothing to zoom; the press still starts a drag.
            if (m_MainCamera == null) return targetPoint;

            // Get current mouse position (in screen space)
            Vector3 mousePosition = m_CurrentDragPosition;

            Ray ray = m_MainCamera.ScreenPointToRay(mousePosition);
            // The plane sits 5 units in front of the original position and faces along the current
            // forward, so the zoom target always lies at that depth.
            Plane cameraPlane = new Plane(m_MainCamera.transform.forward, m_OriginalCameraPosition + m_MainCamera.transform.forward * 5f);

            if (cameraPlane.Raycast(ray, out float distance)) {
                targetPoint = ray.GetPoint(distance);
            } else {
                // Fallback to a point at a reasonable distance
                targetPoint = m_OriginalCameraPosition + m_MainCamera.transform.forward * 5f;
            }

            return targetPoint;
        }

        private void SnapCameraBack() {
            if (m_MainCamera == null) return;

            // Kill existing zoom sequence
            m_ZoomSequence?.Kill();

            // Always return to original position and rotation
            m_ZoomSequence = DOTween.Sequence();
            m_ZoomSequence.Join(m_MainCamera.transform.DOMove(m_OriginalCameraPosition, m_SnapBackDuration).SetEase(Ease.OutCubic));
            // Rotation is restored as well as position, although zoom steps only move the camera.
            m_ZoomSequence.Join(m_MainCamera.transform.DORotate(m_OriginalCameraRotation.eulerAngles, m_SnapBackDuration).SetEase(Ease.OutCubic));
        }

        // Public method to manually reset camera
        public void ResetCameraToOriginal() {
            if (m_MainCamera != null) {
                // Kill any existing zoom sequence
                m_ZoomSequence?.Kill();

                // Immediately snap to original position without animation
                m_MainCamera.transform.position = m_OriginalCameraPosition;
                m_MainCamera.transform.rotation = m_OriginalCameraRotation;
            }
        }

        // Method to update original camera transform if needed
        public void SetOriginalCameraTransform(Vector3 position, Quaternion rotation) {
            // Affects only later zoom and snap-back; the camera is not moved here.
            m_OriginalCameraPosition = position;
            m_OriginalCameraRotation = rotation;
        }

        private void FindAndSubscribeToPaintForwarders() {
            // Find all active paint forwarders in the scene
            var allPaintForwarders = FindObjectsByType<PaintHitEventForwarder>(FindObjectsSortMode.None);

            foreach (var forwarder in allPaintForwarders) {
                // The list check keeps a forwarder from being subscribed twice, which would call
                // the handlers twice per hit.
                if (forwarder != null && !m_PaintHitForwarders.Contains(forwarder)) {
                    m_PaintHitForwarders.Add(forwarder);
                    forwarder.HitPointEvent += OnPaintHit;
                    forwarder.HitLineEvent += OnPaintLine;
                }
            }
        }

        private void UnsubscribeFromAllPaintForwarders() {
            foreach (var forwarder in m_PaintHitForwarders) {
                if (forwarder != null) {
                    forwarder.HitPointEvent -= OnPaintHit;
                    forwarder.HitLineEvent -= OnPaintLine;
                }
            }
            m_PaintHitForwarders.Clear();
        }

        // Public method to refresh paint forwarder subscriptions (useful for dynamic scene changes)
        public void RefreshPaintForwarderSubscriptions() {
            UnsubscribeFromAllPaintForwarders();
            FindAndSubscribeToPaintForwarders();
        }

        private void OnDestroy() {
            // Unsubscribe from all paint forwarders
            UnsubscribeFromAllPaintForwarders();

            // Clean up any ongoing tweens
            m_ZoomSequence?.Kill();
        }
    }
}
