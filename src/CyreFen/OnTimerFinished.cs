/*
 * Fires a UnityEvent m_Time seconds after StartTimer is called, and starts automatically on each
 * enable when m_StartOnEnable is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CyreFen
{
    public class OnTimerFinished : MonoBehaviour
    {
        [SerializeField] private float m_Time = 1f;
        [SerializeField] private bool m_StartOnEnable = false;
        [SerializeField] public UnityEvent m_OnTimerFinished;

        private void OnEnable()
        {
            if (m_StartOnEnable)
            {
                StartTimer();
            }
        }

        public void StartTimer()
        {
            // Each call queues a separate Invoke, so calling again before the delay ends produces
            // a second event rather than restarting the timer. The delay runs in scaled time.
            Invoke(nameof(OnTimerFinishedEvent), m_Time);
        }
    
        private void OnTimerFinishedEvent()
        {
            m_OnTimerFinished?.Invoke();
        }
    }
}
