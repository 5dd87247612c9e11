using UnityEngine;
using DG.Tweening;

namespace CyreFen
{
    public class PulseOverTime : MonoBehaviour
    {
        // The amount by which to scale the object
        [SerializeField] private float amount = 0.5f;
        // The time taken to complete the animation
        [SerializeField] private float duration = 1.0f;
        // The type of easing to apply to the animation
        [SerializeField] private Ease easeType = Ease.InOutSine;

        // The initial scale of the object
        private Vector3 startScale;
        // The sequence of animations to perform
        private Sequence pulseSequence;

        /// <summary>
        /// Called when the object is enabled
        /// </summary>
        private void OnEnable()
        {
            // The rest scale is captured on every enable. OnDisable restores it, so the next
            // enable does not capture a mid-pulse scale.
            startScale = transform.localScale;
            StartPulse();
        }

        /// <summary>
        /// Starts a pulse animation for the object using DOTween
        /// </summary>
        private void StartPulse()
        {
            // Only one sequence may drive the scale at a time.
            pulseSequence?.Kill();

            pulseSequence = DOTween.Sequence();

            // amount multiplies the scale. With 0.5 the object shrinks to half size and back, and
            // values above 1 grow it. One cycle takes twice duration, and -1 loops it forever.
            pulseSequence.Append(transform.DOScale(startScale * amount, duration).SetEase(easeType))
                .Append(transform.DOScale(startScale, duration).SetEase(easeType)).SetLoops(-1);
        }

        /// <summary>
        /// Called when the object is disabled
        /// </summary>
        private void OnDisable()
        {
            transform.localScale = startScale;
            pulseSequence?.Kill();
        }
    }
}
