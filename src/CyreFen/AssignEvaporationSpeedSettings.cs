/*
 * Turns the scenario's evaporation speed into settings on a paint fade component. Start subscribes
 * to the speed-changed event and applies the current speed at once, OnDestroy unsubscribes, and
 * every value goes through SetEvaporationSpeedSettings.
 */
using PaintCore;
using UnityEngine;

namespace CyreFen
{
    public class AssignEvaporationSpeedSettings : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private CwGraduallyFade m_PaintFadeHandler;
        
        /// <summary>
        /// The last speed actually applied; it stays unchanged when the fade handler reference is
        /// missing.
        /// </summary>
        private float m_CurrentEvaporationSpeed;
        public float CurrentEvaporationSpeed => m_CurrentEvaporationSpeed;

        private void Start()
        {
            ScenarioManager.Instance.onEvaporationSpeedChangedEvent.AddListener(OnEvaporationSpeedChanged);
            OnEvaporationSpeedChanged(ScenarioManager.Instance.GetEvaporationSpeed());
        }
        
        private void OnDestroy()
        {
            ScenarioManager.Instance.onEvaporationSpeedChangedEvent.RemoveListener(OnEvaporationSpeedChanged);
        }

        private void SetEvaporationSpeedSettings(float evaporationSpeed)
        {
            if (ScenarioManager.Instance == null || m_PaintFadeHandler == null) return;

            AssignEvaporationSpeedToPaintFadeHandler(m_PaintFadeHandler, evaporationSpeed);
            
            m_CurrentEvaporationSpeed = evaporationSpeed;
        }

        private void AssignEvaporationSpeedToPaintFadeHandler(CwGraduallyFade paintFadeHandler, float evaporationSpeed)
        {
            if (paintFadeHandler == null) return;
            
            // Zero or a negative speed switches the fade component off and leaves its previous
            // Speed in place.
            bool evaporationSpeedIsPositive = evaporationSpeed > 0;    
            paintFadeHandler.enabled = evaporationSpeedIsPositive;
        
            if (!evaporationSpeedIsPositive) return;
        
            // evaporationSpeed for fluid settings: 1 = 1ml/s, 100 = 100ml/s, so convert to l/s
            float evaporationSpeedInLitresPerSecond = evaporationSpeed / 1000f;
            // A larger evaporation speed gives a smaller Speed: 50 becomes 0.05 and then 20, and
            // 500 becomes 0.5 and then 2.
            float fadeSpeed = 1 / evaporationSpeedInLitresPerSecond; // flip fraction to get the fade speed
            paintFadeHandler.Speed = fadeSpeed;
        }

        private void OnEvaporationSpeedChanged(float evaporationSpeed)
        {
            SetEvaporationSpeedSettings(evaporationSpeed);
        }
        
    }
}
