/*
 * Rocks the object endlessly about a local axis by a set angle to each side while it is enabled,
 * and restores its rotation on disable.
 */
using UnityEngine;
using DG.Tweening;

namespace CyreFen
{
    public class YoyoRotationOverTime : MonoBehaviour
    {
        [SerializeField] private Vector3 axis = Vector3.up; // Default axis for rotation
        [SerializeField] private float amount = 3f; // Angle to rotate to each side
        [SerializeField] private float duration = 0.3f; // Duration for each way of the yoyo
        [SerializeField] private Ease easeType = Ease.InOutSine;

        private Quaternion startRotation;
        private Vector3 rotationVector;
        private Sequence yoyoSequence;

        private void OnEnable()
        {
            startRotation = transform.localRotation;
            // With axis up and amount 3, this is (0, 3, 0) in Euler degrees.
            rotationVector = axis * amount;
            StartYoyo();
        }

        private void StartYoyo()
        {
            yoyoSequence?.Kill();

            yoyoSequence = DOTween.Sequence();
            // Both targets come from the Euler angles at build time. The Yoyo loop plays the
            // sequence forward and then backward, so the angle runs 0, −3, +3, then +3, −3, 0,
            // with each leg taking duration (0.3 s).
            yoyoSequence.Append(transform.DOLocalRotate(transform.localEulerAngles - rotationVector, duration).SetEase(easeType))
                        .Append(transform.DOLocalRotate(transform.localEulerAngles + rotationVector, duration).SetEase(easeType))
                        .SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDisable()
        {
            transform.localRotation = startRotation;
            yoyoSequence?.Kill();
        }
    }
}
