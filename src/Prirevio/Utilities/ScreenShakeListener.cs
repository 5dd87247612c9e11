/*
 * Shakes this object's position with DOTween whenever the static ScreenShake event fires. Each
 * shake starts from the inspector defaults, replaced field by field by any value the event data
 * carries, and is skipped when duration or strength is not above zero. A new shake first completes
 * and kills the running one. When a shake completes, the shaken axes return to the position held
 * when it started, and the other axes are left as they are.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Prirevio.Utilities
{
    public class ScreenShakeListener : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private AxisFlags m_Axis;
        [SerializeField]
        private bool m_DefaultSnapping;

        [Header("Defaults")]
        [SerializeField]
        private float m_DefaultDuration = 1f;
        [SerializeField]
        private float m_DefaultStrength = 1f;
        [SerializeField]
        private int m_DefaultVibrato = 10;
        /// <summary>
        /// Range only limits the inspector; event values are clamped to the same bounds before the
        /// shake starts.
        /// </summary>
        [SerializeField, Range(ScreenShake.ScreenShakeData.RANDOMNESS_MIN, ScreenShake.ScreenShakeData.RANDOMNESS_MAX)]
        private float m_DefaultRandomness = 90f;
        [SerializeField]
        private bool m_DefaultFadeOut = true;
        [SerializeField]
        private ShakeRandomnessMode m_DefaultShakeRandomnessMode = ShakeRandomnessMode.Harmonic;

        private Transform m_Transform;
        /// <summary>
        /// Last started shake, kept so the next event can end it first.
        /// </summary>
        private Tween m_CurrentTween;

        private void Awake()
        {
            this.m_Transform = this.GetComponent<Transform>();

            // Subscribing here and removing the handler in OnDestroy keeps the static event from
            // calling a destroyed listener.
            ScreenShake.ScreenShakeEvent += this.OnScreenShake;
        }

        private void OnDestroy()
        {
            ScreenShake.ScreenShakeEvent -= this.OnScreenShake;
        }

        public void OnScreenShake(ScreenShake.ScreenShakeData screenShakeData)
        {
            if (this.m_CurrentTween != null)
            {
                // Kill(true) completes the tween, which runs its OnComplete and restores the
                // shaken axes before the new start position is read below, so overlapping shakes
                // do not drift away from the rest position.
                this.m_CurrentTween.Kill(true);
            }

            float duration = this.m_DefaultDuration;
            float shakeStrength = this.m_DefaultStrength;
            int vibrato = this.m_DefaultVibrato;
            float randomness = this.m_DefaultRandomness;
            bool snapping = this.m_DefaultSnapping;
            bool fadeOut = this.m_DefaultFadeOut;
            ShakeRandomnessMode randomnessMode = this.m_DefaultShakeRandomnessMode;
            // Null data gives a shake made purely of defaults.
            if (screenShakeData != null)
            {
                if (screenShakeData.Duration.HasValue)
                {
                    duration = screenShakeData.Duration.Value;
                }
                if (screenShakeData.Strength.HasValue)
                {
                    shakeStrength = screenShakeData.Strength.Value;
                }
                if (screenShakeData.Vibrato.HasValue)
                {
                    vibrato = screenShakeData.Vibrato.Value;
                }
                if (screenShakeData.Randomness.HasValue)
                {
                    randomness = screenShakeData.Randomness.Value;
                }
                if (screenShakeData.Snapping.HasValue)
                {
                    snapping = screenShakeData.Snapping.Value;
                }
                if (screenShakeData.FadeOut.HasValue)
                {
                    fadeOut = screenShakeData.FadeOut.Value;
                }
                if (screenShakeData.ShakeRandomnessMode.HasValue)
                {
                    randomnessMode = screenShakeData.ShakeRandomnessMode.Value;
                }
            }

            // The running shake has already been ended above, so an event with zero duration or
            // strength just stops any current shake.
            if ((duration <= 0f) || (shakeStrength <= 0f))
            {
                // Nothing to do anymore. Return.
                return;
            }

            Vector3 startPosition = this.m_Transform.position;
            Vector3 strength = AxisUtilities.CreateVector3AxisFlags(this.m_Axis) * shakeStrength;
            randomness = Mathf.Clamp(randomness, ScreenShake.ScreenShakeData.RANDOMNESS_MIN, ScreenShake.ScreenShakeData.RANDOMNESS_MAX);
            this.m_CurrentTween = this.m_Transform.DOShakePosition(duration, strength, vibrato, randomness, snapping, fadeOut, randomnessMode)
                .OnComplete(() =>
                {
                    Vector3 currentPosition = this.m_Transform.position;
                    List<Axis> axii = AxisUtilities.GetAxisFromFlags(this.m_Axis);
                    // Inverse axes count as the same coordinate; coordinates that were not shaken
                    // keep whatever value they reached meanwhile.
                    if (axii.Contains(Axis.X) || axii.Contains(Axis.InverseX)) currentPosition.x = startPosition.x;
                    if (axii.Contains(Axis.Y) || axii.Contains(Axis.InverseY)) currentPosition.y = startPosition.y;
                    if (axii.Contains(Axis.Z) || axii.Contains(Axis.InverseZ)) currentPosition.z = startPosition.z;
                    this.m_Transform.position = currentPosition;
                });
        }
    }
}
