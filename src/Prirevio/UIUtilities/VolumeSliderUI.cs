/*
 * Connects a UI slider to a volume through three delegates passed to Initialize: one sets the
 * mixer volume, one stores the options value and one reads it. Initialize loads the stored value
 * into both the slider and the mixer. Slider changes update only the mixer, and SerializeVolume
 * writes the slider value back to the options when it lies in 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prirevio.UIUtilities
{
    public class VolumeSliderUI : MonoBehaviour
    {
        // Delegates because we can't serialize a Function Method (One way of doing this, cleanest)
        public delegate float GetVolumeDelegate();
        public delegate void SetVolumeDelegate(float volume);

        [SerializeField]
        private Slider m_Slider = null;

        private SetVolumeDelegate m_SetMixerVolumeMethod = null;

        private SetVolumeDelegate m_SetOptionsVolumeMethod = null;
        private GetVolumeDelegate m_GetOptionsVolumeMethod = null;

        /// <summary>
        /// Until this runs the delegates are null: the other methods then return without effect,
        /// and SerializeVolume returns false.
        /// </summary>
        public void Initialize(SetVolumeDelegate setMixerVolumeMethod, SetVolumeDelegate setOptionsVolumeMethod, GetVolumeDelegate getOptionsVolumeMethod)
        {
            m_SetMixerVolumeMethod = setMixerVolumeMethod;

            m_SetOptionsVolumeMethod = setOptionsVolumeMethod;
            m_GetOptionsVolumeMethod = getOptionsVolumeMethod;

            ResetSliderAndVolume();
        }

        private void SetSliderValue(float normalizedVolume)
        {
            if (m_Slider != null)
            {
                m_Slider.value = normalizedVolume;
            }
        }

        private void SetVolume(float normalizedVolume) 
        {
            if (m_SetMixerVolumeMethod != null)
            { 
                m_SetMixerVolumeMethod.Invoke(normalizedVolume);
            }
        }

        /// <summary>
        /// Returns false without storing anything when the setter or slider is missing or the value
        /// lies outside 0 to 1. Example: 0.75 is stored and true is returned, while 1.2 is
        /// rejected.
        /// </summary>
        public bool SerializeVolume()
        {
            if (m_SetOptionsVolumeMethod == null || m_Slider == null)
            {
                return false;
            }

            float normalizedVolume = 0;

            if (m_Slider == null)
            {
                Debug.Log("VolumeSliderUI (SerializeVolume): Slider not assigned", this);
                return false;
            }

            float value = m_Slider.value;

            // The slider must be displaying a normalized value
            if (value < 0 || value > 1)
            {
                Debug.Log("VolumeSliderUI (SerializeVolume): Slider is not a normalized value", this);
                return false;
            }

            normalizedVolume = value;

            m_SetOptionsVolumeMethod.Invoke(normalizedVolume);
            return true;
        }

        // Loads the volume from Settings (or default options) and updates slider and audio mixer volume
        public void ResetSliderAndVolume()
        {
            if(m_GetOptionsVolumeMethod == null)
            {
                return;
            }

            // Pushes the stored value to both the slider and the mixer so the two agree.
            float normalizedVolume = m_GetOptionsVolumeMethod.Invoke();

            SetSliderValue(normalizedVolume);
            SetVolume(normalizedVolume);
        }

        /// <summary>
        /// Changes only the live mixer volume; the stored option stays as it is until
        /// SerializeVolume runs.
        /// </summary>
        public void OnSliderValueChanged(float value)
        {
            SetVolume(value);
        }
    }
}
