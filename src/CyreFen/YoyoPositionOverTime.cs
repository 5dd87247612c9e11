/*
 * Moves the object endlessly back and forth in world space along a set direction while it is
 * enabled, and puts it back on disable.
 */
using UnityEngine;
using DG.Tweening;

namespace CyreFen
{
    public class YoyoPositionOverTime : MonoBehaviour
    {
        [SerializeField] private Vector3 direction = Vector3.up; // Set this to Vector3.up in the Inspector for a vertical pulse.
        [SerializeField] private float amount = 0.5f; // The intensity of movement.
        [SerializeField] private float duration = 1.0f; // The duration for each movement step.
        [SerializeField] private Ease easeType = Ease.InOutSine;

        private Vector3 startPosition;
        private Sequence yoyoSequence;

        private void OnEnable()
        {
            startPosition = transform.position;
            StartYoyo();
        }

        private void StartYoyo()
        {
            yoyoSequence?.Kill();

            yoyoSequence = DOTween.Sequence();

            // Each loop goes out and back to the start, so every restart is seamless. With
            // direction up, amount 0.5 and a duration of 1 s, starting at (0,2,0), the object
            // reaches (0,2.5,0) after 1 s and is back after 2 s.
            yoyoSequence.Append(transform.DOMove(startPosition + direction * amount, duration).SetEase(easeType))
                        .Append(transform.DOMove(startPosition, duration).SetEase(easeType)).SetLoops(-1);
        }

        private void OnDisable()
        {
            // The position is restored before the kill, so the next OnEnable captures the original
            // start rather than a point mid-move.
            transform.position = startPosition;
            yoyoSequence?.Kill();
        }
    }
}
