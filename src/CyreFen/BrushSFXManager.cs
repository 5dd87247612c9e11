/*
 * Turns non-preview paint hits into a continuous brush sound whose Wwise parameters follow how
 * fast and how sharply the brush moves. A point hit starts a stroke and resets the smoothing
 * state, and each line hit adds the on-screen distance travelled in main-camera viewport units.
 * Update converts that distance into velocity at a fixed sample rate, averages it over a time
 * window, and derives and normalises acceleration. It pushes both values to BrushData every frame
 * and starts the sound when it is not playing. After 0.2 s without hits, or with a zero brush
 * radius, the sound stops and stroke state is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace CyreFen
{
    public class BrushSFXManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private PaintHitEventForwarder m_PaintHitEventForwarder;
        /// <summary>
        /// When left empty the radius reads as 0, and UpdateBrushSFX then stops the sound every
        /// frame. It must be assigned for any sound to play.
        /// </summary>
        [SerializeField, Tooltip("Used to read the brush size (radius)")] private PaintIn3D.CwPaintDecal m_DecalPainter;
        [Header("Velocity Settings")]
        [SerializeField]
        [Tooltip("How often to sample velocity (in seconds)")]
        private float m_VelocitySampleRate = 0.016f; // Sample every 0.016 seconds (1 frames at 60fps)
        [SerializeField]
        [Tooltip("How long to average velocity over (in seconds)")]
        private float m_VelocityAverageWindow = 0.1f; // Average over the last 0.1 second
        [Header("Acceleration Settings")]
        [SerializeField]
        [Tooltip("How long to average acceleration over (in seconds)")]
        private float m_AccelerationAverageWindow = 0.1f;

        [SerializeField, Tooltip("Rectify to positive only (ignore deceleration)")]
        private bool m_RectifyAcceleration = true;

        [SerializeField, Tooltip("Normalize acceleration to 0..1 before sending to Wwise")]
        private bool m_NormalizeAcceleration = true;

        [SerializeField, Tooltip("If true, use auto-peak tracking; otherwise use fixed reference")]
        private bool m_AutoNormalizeAcceleration = true;

        [SerializeField, Tooltip("Fixed normalization reference (units/s^2) when auto is off")]
        private float m_AccelerationReference = 2.0f;

        [SerializeField, Tooltip("Auto-peak decay speed (units/s^2 per second)")]
        private float m_AccelPeakDecayPerSecond = 2f;

        [SerializeField, Tooltip("Minimum reference used for normalization to prevent spikes")]
        private float m_AccelerationMinReference = 0.2f;

        [SerializeField, Tooltip("Suppress accel for first N samples of a stroke to avoid startup spikes")]
        private int m_AccelWarmupSamples = 2;

        /// <summary>
        /// Caps all three graph queues, not just velocity, and also sets the graphs' x spacing. At
        /// the 0.1 s graph interval, 100 entries cover about 10 seconds.
        /// </summary>
        [SerializeField] private int m_VelocityHistoryLength = 100;
        /// <summary>
        /// Holds timestamped samples inside the averaging window. It is separate from
        /// m_VelocityHistory, which only feeds the graph.
        /// </summary>
        private Queue<(float time, float velocity)> m_VelocityHistoryData = new Queue<(float, float)>();
        private Queue<(float time, float acceleration)> m_AccelerationHistoryData = new Queue<(float, float)>();
        /// <summary>
        /// Running peak that serves as the auto normalisation reference. It is raised by large
        /// accelerations and decays between them.
        /// </summary>
        private float m_AccelerationAutoPeak = 0.1f;
        
        [SerializeField, Tooltip("How often to update the graph (in seconds)")]
        private float m_GraphUpdateInterval = 0.1f;
        
        private BrushData m_BrushData;
        /// <summary>
        /// Assigned from outside; the getter is private, so only this class reads it. While it is
        /// null, UpdateBrushSFX clears m_IsPainting and plays nothing.
        /// </summary>
        public BrushData BrushData
        {
            private get => m_BrushData;
            set => m_BrushData = value;
        }
        private Queue<float> m_VelocityHistory = new Queue<float>();
        /// <summary>
        /// The three graph boxes are stacked 110 px apart in GUI pixels. The OnGUI text labels
        /// start below them at y 490.
        /// </summary>
        private Rect m_VelocityGraphRect = new Rect(10, 150, 300, 100);
        private Queue<float> m_AccelerationHistory = new Queue<float>();
        private Rect m_AccelerationGraphRect = new Rect(10, 260, 300, 100);
        private Queue<float> m_AccelerationNormHistory = new Queue<float>();
        private Rect m_AccelerationNormGraphRect = new Rect(10, 370, 300, 100);

        [Header("Debug Visualization")]
        [SerializeField] private bool m_ShowDebugInfo;
        
        private Vector3? m_LastBrushHitPosition;
        
        private bool m_IsPainting;
        /// <summary>
        /// Reset by every hit and advanced in Update. Once it reaches 0.2 s, the stroke is treated
        /// as ended.
        /// </summary>
        private float m_TimeSinceLastBrushHit;
        /// <summary>
        /// Null until a hit arrives in the current stroke. Update samples velocity and drives the
        /// sound only while it has a value.
        /// </summary>
        private Vector3? m_CurrentBrushPosition;
        private float m_TimeSinceLastSample;
        private float m_CurrentVelocity;
        private float m_CurrentAcceleration;
        private float m_CurrentAccelerationPositive;
        private float m_CurrentAccelerationNormalized;
        private int m_AccelSamplesThisStroke = 0;
        private float m_LastGraphUpdateTime;
        /// <summary>
        /// Viewport-space distance added by OnHitLine since the last velocity sample. It is zeroed
        /// each time UpdateVelocity consumes it.
        /// </summary>
        private float m_AccumulatedDistance;
        
        private void Awake()
        {
            if(m_PaintHitEventForwarder != null)
            {
                // These subscriptions are undone in OnDestroy. The forwarder must be assigned
                // before Awake runs, because a later assignment is never subscribed.
                m_PaintHitEventForwarder.HitPointEvent += OnHitPoint;
                m_PaintHitEventForwarder.HitLineEvent += OnHitLine;
            }
        }

        private void OnDestroy()
        {
            if(m_PaintHitEventForwarder != null)
            {
                m_PaintHitEventForwarder.HitPointEvent -= OnHitPoint;
                m_PaintHitEventForwarder.HitLineEvent -= OnHitLine;
            }
        }

        private void Update()
        {
            if (m_IsPainting)
            {
                if (m_CurrentBrushPosition.HasValue)
                {
                    m_TimeSinceLastSample += Time.deltaTime;
                    
                    // The timer is set to zero rather than reduced by the rate, so leftover time
                    // is dropped and at most one sample is taken per frame. At 60 fps a 0.0167 s
                    // frame exceeds 0.016 and samples every frame.
                    if (m_TimeSinceLastSample >= m_VelocitySampleRate)
                    {
                        UpdateVelocity();
                        m_TimeSinceLastSample = 0f;
                    }
                    
                    // Runs every frame, not only on samples, so the Wwise parameters stay current
                    // and the sound restarts promptly if it has stopped.
                    UpdateBrushSFX();
                }
                
                m_TimeSinceLastBrushHit += Time.deltaTime;
                
                // StopPlayingSFX also clears m_IsPainting, so this whole block stops running until
                // the next hit.
                if (m_TimeSinceLastBrushHit >= 0.2f)
                {
                    StopPlayingSFX();
                }
            }

            // Graph sampling runs whether or not a stroke is active. While idle it records the
            // current values, which are zero after a reset.
            if (Time.time - m_LastGraphUpdateTime >= m_GraphUpdateInterval)
            {
                // Update history queues
                if (m_VelocityHistory.Count >= m_VelocityHistoryLength)
                {
                    m_VelocityHistory.Dequeue();
                }
                m_VelocityHistory.Enqueue(m_CurrentVelocity);
                
                if (m_AccelerationHistory.Count >= m_VelocityHistoryLength)
                {
                    m_AccelerationHistory.Dequeue();
                }
                m_AccelerationHistory.Enqueue(m_CurrentAcceleration);

                if (m_AccelerationNormHistory.Count >= m_VelocityHistoryLength)
                {
                    m_AccelerationNormHistory.Dequeue();
                }
                m_AccelerationNormHistory.Enqueue(m_CurrentAccelerationNormalized);
                
                m_LastGraphUpdateTime = Time.time;
            }
        }

        private void UpdateVelocity()
        {
            // Calculate instantaneous velocity
            float instantaneousVelocity = 0f;
            
            // Distances under 0.0001 count as no movement, so tiny jitter reads as zero velocity.
            if (m_AccumulatedDistance >= 0.0001f)
            {
                // Divides by the configured sample rate, not by the time actually elapsed.
                // Example: 0.02 viewport units accumulated at a 0.016 s rate gives 1.25 viewport
                // units per second.
                instantaneousVelocity = m_AccumulatedDistance / m_VelocitySampleRate;
            }

            // Reset accumulated distance for next sample
            m_AccumulatedDistance = 0f;

            // Add to history
            m_VelocityHistoryData.Enqueue((Time.time, instantaneousVelocity));

            // Remove old entries outside the window
            while (m_VelocityHistoryData.Count > 0 && Time.time - m_VelocityHistoryData.Peek().time > m_VelocityAverageWindow)
            {
                // Strict greater-than keeps an entry that sits exactly on the window edge. With a
                // 0.1 s window and 0.016 s samples, about six or seven samples are averaged.
                m_VelocityHistoryData.Dequeue();
            }

            // Calculate average velocity over the window
            float sum = 0f;
            foreach (var measurement in m_VelocityHistoryData)
            {
                sum += measurement.velocity;
            }

            // Captured before averaging so that acceleration compares two successive averaged
            // velocities.
            float previousVelocity = m_CurrentVelocity;
            m_CurrentVelocity = m_VelocityHistoryData.Count > 0 ? sum / m_VelocityHistoryData.Count : 0f;

            // Calculate instantaneous acceleration using averaged velocity deltas
            // Acceleration = (current_averaged_velocity - previous_averaged_velocity) / time_delta
            float instantaneousAcceleration = 0f;
            if (m_AccelSamplesThisStroke >= m_AccelWarmupSamples)
            {
                // Example: averaged velocity rising from 1.0 to 1.2 at a 0.016 s rate gives (1.2 -
                // 1.0) / 0.016 = 12.5. The Max guard keeps the divisor positive.
                instantaneousAcceleration = (m_CurrentVelocity - previousVelocity) / Mathf.Max(0.0001f, m_VelocitySampleRate);
            }
            // Incremented during warm-up as well, so the threshold is reached after exactly
            // m_AccelWarmupSamples samples.
            m_AccelSamplesThisStroke++;

            // Add to acceleration history
            m_AccelerationHistoryData.Enqueue((Time.time, instantaneousAcceleration));

            // Remove old entries outside the window
            while (m_AccelerationHistoryData.Count > 0 && Time.time - m_AccelerationHistoryData.Peek().time > m_AccelerationAverageWindow)
            {
                m_AccelerationHistoryData.Dequeue();
            }

            // Calculate average acceleration over the window
            float accelerationSum = 0f;
            foreach (var measurement in m_AccelerationHistoryData)
            {
                accelerationSum += measurement.acceleration;
            }

            m_CurrentAcceleration = m_AccelerationHistoryData.Count > 0 ? accelerationSum / m_AccelerationHistoryData.Count : 0f;

            // Normalize acceleration to 0..1 (optional)
            m_CurrentAccelerationPositive = m_RectifyAcceleration ? Mathf.Max(0f, m_CurrentAcceleration) : m_CurrentAcceleration;

            // The peak decays linearly per sample and is raised at once by any larger positive
            // acceleration. The 0.0001 floor keeps it positive.
            if (m_AutoNormalizeAcceleration)
            {
                // Decay peak over time and update with current positive accel
                float decay = m_AccelPeakDecayPerSecond * m_VelocitySampleRate;
                // Example: a peak of 1.0 with decay 0.032 and current 0.5 gives max(0.968, 0.5,
                // 0.0001) = 0.968.
                m_AccelerationAutoPeak = Mathf.Max(m_AccelerationAutoPeak - decay, m_CurrentAccelerationPositive, 0.0001f);
            }

            if (m_NormalizeAcceleration)
            {
                float reference = m_AutoNormalizeAcceleration ? m_AccelerationAutoPeak : Mathf.Max(0.0001f, m_AccelerationReference);
                // The minimum reference stops a small peak from inflating small values. Example:
                // an auto peak of 0.05 with a minimum of 0.2 uses 0.2, so an acceleration of 0.1
                // maps to 0.5. With rectification off, negative values clamp to 0.
                float effectiveReference = Mathf.Max(m_AccelerationMinReference, reference);
                m_CurrentAccelerationNormalized = Mathf.Clamp01(m_CurrentAccelerationPositive / effectiveReference);
            }
            else
            {
                // Without normalisation, the rectified value is sent to Wwise unclamped and can
                // exceed 1.
                m_CurrentAccelerationNormalized = m_CurrentAccelerationPositive;
            }
        }

        private void UpdateBrushSFX()
        {
            // With no audio manager, the method returns before touching parameters or playback,
            // and the stroke runs on until the 0.2 s timeout.
            if (GameManager.Instance.AudioManager == null)
            {
                return;
            }

            if (m_BrushData == null)
            {
                // Only the flag is cleared here, not the rest of the stroke state. The next hit
                // sets it again.
                m_IsPainting = false;
                return;
            }

            // Set the brush velocity parameter for Wwise using averaged velocity
            m_BrushData.SetPaintingVelocityParameter(m_CurrentVelocity);
            m_BrushData.SetPaintingAccelerationParameter(m_CurrentAccelerationNormalized);
            
            // Check if brush radius/size is 0 - if so, don't play any SFX
            float brushRadius = 0f;
            if (m_DecalPainter != null)
            {
                brushRadius = m_DecalPainter.Radius;
            }
            
            // A zero radius, which includes a missing decal painter, stops the sound and resets
            // the whole stroke.
            if (brushRadius <= 0f)
            {
                StopPlayingSFX();
                return;
            }

            // Play the SFX if not already playing
            if (!GameManager.Instance.AudioManager.IsPlayingBrushSFX)
            {
                // The IsPlayingBrushSFX check keeps this per-frame call from starting the sound
                // while the audio manager already reports it playing.
                m_BrushData.PlayPaintingSFX();
            }
        }

        private void StopPlayingSFX()
        {
            if (m_BrushData != null)
            {
                m_BrushData.StopPaintingSFX();
            }
            // The reset runs even when BrushData is null, so stroke state is always cleared.
            ResetPaintSFX();
        }

        /// <summary>
        /// Leaves m_AccelSamplesThisStroke, m_TimeSinceLastSample and the graph queues untouched.
        /// Only OnHitPoint restarts the warm-up count.
        /// </summary>
        private void ResetPaintSFX()
        {
            m_IsPainting = false;
            m_TimeSinceLastBrushHit = 0f;
            m_LastBrushHitPosition = null;
            m_CurrentBrushPosition = null;
            m_VelocityHistoryData.Clear();
            m_CurrentVelocity = 0f;
            m_AccumulatedDistance = 0f;
            // Reset acceleration state
            m_AccelerationHistoryData.Clear();
            m_CurrentAcceleration = 0f;
            m_CurrentAccelerationPositive = 0f;
            m_CurrentAccelerationNormalized = 0f;
            // Resets the peak to 0.1, whereas OnHitPoint uses the larger of 0.1 and
            // m_AccelerationMinReference.
            m_AccelerationAutoPeak = 0.1f;
        }

        private void OnHitPoint(bool preview, int priority, float pressure, int seed, Vector3 position, Quaternion rotation)
        {
            // Preview hits are ignored; only real paint hits start or extend a stroke.
            if (preview)
            {
                return;
            }

            // Mark that we're currently painting
            m_IsPainting = true;

            // Reset timer since we got a brush hit
            m_TimeSinceLastBrushHit = 0f;
            // Starts a stroke and also anchors the distance measurement for the next line hit.
            m_CurrentBrushPosition = position;
            m_LastBrushHitPosition = position;

            // Clears the smoothing windows so a new stroke is not averaged against the previous
            // one. m_CurrentVelocity and m_AccumulatedDistance are left as they were.
            m_VelocityHistoryData.Clear();
            m_AccelerationHistoryData.Clear();
            m_CurrentAcceleration = 0f;
            m_CurrentAccelerationPositive = 0f;
            m_CurrentAccelerationNormalized = 0f;
            m_AccelSamplesThisStroke = 0;
            if (m_AutoNormalizeAcceleration)
            {
                m_AccelerationAutoPeak = Mathf.Max(m_AccelerationMinReference, 0.1f);
            }
        }

        private void OnHitLine(bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip)
        {
            if (preview)
            {
                return;
            }

            // Mark that we're currently painting
            m_IsPainting = true;

            // Reset timer since we got a brush hit
            m_TimeSinceLastBrushHit = 0f;

            // With no previous point, no distance is added, and this line hit only sets the
            // anchor.
            if (m_LastBrushHitPosition.HasValue)
            {
                // The distance is measured between main-camera viewport points, and the Vector2
                // conversion drops depth, so the measure does not depend on resolution. The line's
                // own start position is not used; the last end point serves as the start.
                Vector2 startViewportPoint = Camera.main.WorldToViewportPoint(m_LastBrushHitPosition.Value);
                Vector2 endViewportPoint = Camera.main.WorldToViewportPoint(endPosition);
                // Example: moving from viewport (0.40, 0.50) to (0.43, 0.54) adds sqrt(0.03² +
                // 0.04²) = 0.05.
                m_AccumulatedDistance += (endViewportPoint - startViewportPoint).magnitude;
            }

            m_CurrentBrushPosition = endPosition;
            m_LastBrushHitPosition = endPosition;
        }
        private void OnValidate()
        {
            // Keeps the sample rate at least 1 ms and the velocity window at least one sample long
            // whenever inspector values change.
            m_VelocitySampleRate = Mathf.Max(0.001f, m_VelocitySampleRate);
            m_VelocityAverageWindow = Mathf.Max(m_VelocitySampleRate, m_VelocityAverageWindow);
        }

        private void OnGUI()
        {
            if (!m_ShowDebugInfo)
            {
                return;
            }
            
            Color originalColor = GUI.color;
            // Tints the labels black; the original colour is restored afterwards so GUI drawn
            // later is unaffected.
            GUI.color = Color.black;
            GUI.Label(new Rect(10, 490, 200, 20), $"IsPainting: {m_IsPainting}");
            GUI.Label(new Rect(10, 510, 300, 20), $"Current Velocity: {m_CurrentVelocity:F3} units/s");
            GUI.Label(new Rect(10, 530, 350, 20), $"Accel (raw): {m_CurrentAcceleration:F3} u/s^2  |  +only: {m_CurrentAccelerationPositive:F3}");
            GUI.Label(new Rect(10, 550, 350, 20), $"Accel (norm 0..1): {m_CurrentAccelerationNormalized:F3}  ref: {(m_AutoNormalizeAcceleration ? m_AccelerationAutoPeak : m_AccelerationReference):F3}");
            GUI.Label(new Rect(10, 570, 350, 20), $"Hist counts -> vel:{m_VelocityHistory.Count} acc:{m_AccelerationHistory.Count} accN:{m_AccelerationNormHistory.Count}");
            GUI.color = originalColor;

            // Draw velocity graph
            DrawVelocityGraph();
            // Draw acceleration graph
            DrawAccelerationGraph();
            // Draw normalized acceleration graph
            DrawAccelerationNormGraph();
        }

        private void DrawVelocityGraph()
        {
            // Draw graph background
            GUI.Box(m_VelocityGraphRect, "Velocity History");
            
            if (m_VelocityHistory.Count > 1)
            {
                float[] historyArray = m_VelocityHistory.ToArray();
                // The scale tops out at the largest recent value but never below 5, so slow
                // strokes draw low in the box.
                float maxVelocity = Mathf.Max(historyArray.Max(), 5f); // Set minimum of 5f for graph scaling
                float minVelocity = 0f; // Always use 0 as the lower limit
                float velocityRange = maxVelocity - minVelocity;
                
                // Draw graph lines
                for (int i = 1; i < historyArray.Length; i++)
                {
                    // X spacing comes from the queue cap, not the current count, so a partly
                    // filled queue covers only part of the box. Example: 300 px over 99 gaps is
                    // about 3.03 px per point.
                    float x1 = m_VelocityGraphRect.x + (i - 1) * (m_VelocityGraphRect.width / (m_VelocityHistoryLength - 1));
                    // GUI y grows downward, so 0 sits on the bottom edge and the maximum on the
                    // top edge.
                    float y1 = m_VelocityGraphRect.y + m_VelocityGraphRect.height - ((historyArray[i - 1] - minVelocity) / velocityRange * m_VelocityGraphRect.height);
                    float x2 = m_VelocityGraphRect.x + i * (m_VelocityGraphRect.width / (m_VelocityHistoryLength - 1));
                    float y2 = m_VelocityGraphRect.y + m_VelocityGraphRect.height - ((historyArray[i] - minVelocity) / velocityRange * m_VelocityGraphRect.height);
                    
                    Color originalColor = GUI.color;
                    Color lineColor = Color.white;
                    
                    // The colour follows each segment's end value: red under 0.1, yellow under 1,
                    // otherwise green.
                    if(historyArray[i] < 0.1f)
                    {
                        lineColor = Color.red;
                    }
                    else if(historyArray[i] < 1.0f)
                    {
                        lineColor = Color.yellow;
                    }
                    else 
                    {
                        lineColor = Color.green;
                    }
                    
                    GUI.color = lineColor;
                    DrawLine(new Vector2(x1, y1), new Vector2(x2, y2), 2f);
                    GUI.color = originalColor;
                }
            }
        }

        private void DrawAccelerationGraph()
        {
            // Draw graph background
            GUI.Box(m_AccelerationGraphRect, "Acceleration History");

            if (m_AccelerationHistory.Count > 1)
            {
                float[] historyArray = m_AccelerationHistory.ToArray();
                // Symmetric scale of at least ±5, with zero in the middle of the box.
                float maxAbs = Mathf.Max(historyArray.Select(a => Mathf.Abs(a)).DefaultIfEmpty(0f).Max(), 5f);
                float minVal = -maxAbs;
                float maxVal = maxAbs;
                float range = maxVal - minVal;

                // If the range is extremely small, draw a thin line in the middle
                if (range <= 0.00001f)
                {
                    float midY = m_AccelerationGraphRect.y + m_AccelerationGraphRect.height * 0.5f;
                    Color originalColor = GUI.color;
                    GUI.color = Color.gray;
                    DrawLine(new Vector2(m_AccelerationGraphRect.x, midY), new Vector2(m_AccelerationGraphRect.x + m_AccelerationGraphRect.width, midY), 2f);
                    GUI.color = originalColor;
                    return;
                }

                for (int i = 1; i < historyArray.Length; i++)
                {
                    float x1 = m_AccelerationGraphRect.x + (i - 1) * (m_AccelerationGraphRect.width / (m_VelocityHistoryLength - 1));
                    float y1 = m_AccelerationGraphRect.y + m_AccelerationGraphRect.height - ((historyArray[i - 1] - minVal) / range * m_AccelerationGraphRect.height);
                    float x2 = m_AccelerationGraphRect.x + i * (m_AccelerationGraphRect.width / (m_VelocityHistoryLength - 1));
                    float y2 = m_AccelerationGraphRect.y + m_AccelerationGraphRect.height - ((historyArray[i] - minVal) / range * m_AccelerationGraphRect.height);

                    Color originalColor = GUI.color;
                    // Green for non-negative acceleration, cyan for negative.
                    Color lineColor = historyArray[i] >= 0f ? Color.green : Color.cyan;
                    GUI.color = lineColor;
                    DrawLine(new Vector2(x1, y1), new Vector2(x2, y2), 2f);
                    GUI.color = originalColor;
                }
            }
        }

        private void DrawAccelerationNormGraph()
        {
            GUI.Box(m_AccelerationNormGraphRect, "Accel (Normalized 0..1)");

            if (m_AccelerationNormHistory.Count > 1)
            {
                float[] historyArray = m_AccelerationNormHistory.ToArray();
                // Uses a fixed 0..1 scale, matching the clamped normalised output.
                float minVal = 0f;
                float maxVal = 1f;
                float range = maxVal - minVal;

                // If essentially constant zero, draw baseline hint
                bool allZero = true;
                for (int i = 0; i < historyArray.Length; i++)
                {
                    if (historyArray[i] != 0f)
                    {
                        allZero = false; break;
                    }
                }
                if (allZero)
                {
                    float baseY = m_AccelerationNormGraphRect.y + m_AccelerationNormGraphRect.height - 2f;
                    Color original = GUI.color;
                    GUI.color = new Color(1f, 0f, 1f, 0.6f);
                    DrawLine(new Vector2(m_AccelerationNormGraphRect.x, baseY), new Vector2(m_AccelerationNormGraphRect.x + m_AccelerationNormGraphRect.width, baseY), 2f);
                    GUI.color = original;
                    return;
                }

                for (int i = 1; i < historyArray.Length; i++)
                {
                    float x1 = m_AccelerationNormGraphRect.x + (i - 1) * (m_AccelerationNormGraphRect.width / (m_VelocityHistoryLength - 1));
                    float y1 = m_AccelerationNormGraphRect.y + m_AccelerationNormGraphRect.height - ((historyArray[i - 1] - minVal) / range * m_AccelerationNormGraphRect.height);
                    float x2 = m_AccelerationNormGraphRect.x + i * (m_AccelerationNormGraphRect.width / (m_VelocityHistoryLength - 1));
                    float y2 = m_AccelerationNormGraphRect.y + m_AccelerationNormGraphRect.height - ((historyArray[i] - minVal) / range * m_AccelerationNormGraphRect.height);

                    Color original = GUI.color;
                    GUI.color = Color.magenta;
                    DrawLine(new Vector2(x1, y1), new Vector2(x2, y2), 2f);
                    GUI.color = original;
                }
            }
        }

        /// <summary>
        /// Draws a segment by rotating the GUI matrix around start by the segment's Atan2 angle and
        /// stretching the white texture to the segment's length and width, centred on start.y. The
        /// texture is tinted by the current GUI.color. Because GUI y points down, a positive angle
        /// turns the bar downward. The matrix is restored afterwards so later GUI drawing is not
        /// rotated.
        /// </summary>
        private void DrawLine(Vector2 start, Vector2 end, float width)
        {
            // Calculate line angle
            float angle = Mathf.Atan2(end.y - start.y, end.x - start.x) * Mathf.Rad2Deg;
            
            // Calculate line length
            float length = Vector2.Distance(start, end);
            
            // Store original GUI matrix
            Matrix4x4 originalMatrix = GUI.matrix;
            
            // Rotate around start point
            GUIUtility.RotateAroundPivot(angle, start);
            
            // Draw the line
            GUI.DrawTexture(new Rect(start.x, start.y - width / 2f, length, width), Texture2D.whiteTexture);
            
            // Restore original matrix
            GUI.matrix = originalMatrix;
        }
    }
}
