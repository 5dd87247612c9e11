using AK.Wwise;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyreFen
{
    /// <summary>
    /// Clickable bell that rings differently depending on whether a ritual is waiting for it.
    /// </summary>
    public class Bell : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private AK.Wwise.Event m_ActiveSoundEvent;
        [SerializeField] private AK.Wwise.Event m_InactiveSoundEvent;
        [SerializeField] private float clickCooldownTime = 0.1f; // Selectable cooldown time

        private float clickCooldownTimer = 0f;

        private void Update()
        {
            // Update the cooldown timer
            if (clickCooldownTimer > 0)
            {
                clickCooldownTimer -= Time.deltaTime;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Check if the cooldown timer is still active
            if (clickCooldownTimer > 0f)
            {
                // Ignore the click if the cooldown is still active
                return;
            }

            // Reset the cooldown timer
            clickCooldownTimer = clickCooldownTime;

            // Not executed if the ritual is not active
            if (ScenarioManager.Instance.IsRitualActive)
            {
                // Play the bell sound
                GameManager.Instance.AudioManager.PlaySFX(m_ActiveSoundEvent.Id, null);
                ScenarioManager.Instance.OnBellClicked();
            }
            else
            {
                // Outside a ritual the bell only plays its inactive sound.
                GameManager.Instance.AudioManager.PlaySFX(m_InactiveSoundEvent.Id, null);
            }
        }
    }
}
