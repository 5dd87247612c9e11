/*
 * Runs the in-game settings panel. Opening it pauses the game and wires six volume sliders to the
 * AudioManager and the active save; closing it saves, resumes and resets those sliders. Each
 * slider's Initialize gets an AudioManager setter, plus a setter and getter pair that write and
 * read one named volume on the active save. SaveGeneralSettings serializes every slider and writes
 * the save only if all succeed. The panel also offers actions that unlock the next or all
 * scenarios and one that leaves the current scenario, each closing the panel afterwards.
 */
using System.Collections;
using Prirevio.UIUtilities;
using UnityEngine;

namespace CyreFen
{
    public class SettingsUIPanel : FullScreenUIPanel
    {
        [Header("UI")]
        [SerializeField]
        private VolumeSliderUI m_MasterVolumeSlider;
        [SerializeField]
        private VolumeSliderUI m_MusicVolumeSlider;
        [SerializeField]
        private VolumeSliderUI m_SFXVolumeSlider;
        [SerializeField]
        private VolumeSliderUI m_VoiceoverVolumeSlider;
        [SerializeField]
        private VolumeSliderUI m_BrushSFXVolumeSlider;
        [SerializeField]
        private VolumeSliderUI m_AmbienceVolumeSlider;

        /// <summary>
        /// Only one of these two button groups is active, chosen on each Show by whether the world
        /// map is visible.
        /// </summary>
        [SerializeField]
        private GameObject m_ParentMapButtons;
        [SerializeField]
        private GameObject m_ParentScenearioButtons;


        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Hidden instantly once base setup ends. Because this goes through the overridden
            // Hide, it also attempts a save and calls ResumeGame.
            Hide(true, true);
        }

        public override void Show(bool skipAnimation = false, bool skipAudio = false)
        {
            // Pausing happens before the save check below, so the game is paused even when the
            // slider setup is skipped.
            GameManager.Instance.PauseGame();

            base.Show(skipAnimation, skipAudio);
            // Checked after base.Show; the world map panel's own visibility decides which group
            // appears.
            m_ParentMapButtons.SetActive(GameManager.Instance.UIManager.WorldMapUI.IsVisible());
            m_ParentScenearioButtons.SetActive(!GameManager.Instance.UIManager.WorldMapUI.IsVisible());

            // Without a save the sliders are left uninitialized, since their getters and setters
            // read GameManager's ActiveSaveGame.
            if (GameManager.Instance.ActiveSaveGame == null)
            {
                Debug.LogError("No save game found");
                return;
            }

            AudioManager audioManager = GameManager.Instance.AudioManager;
            VolumeSliderUI.SetVolumeDelegate setMasterVolumeDelegate = null;
            VolumeSliderUI.SetVolumeDelegate setMusicVolumeDelegate = null;
            VolumeSliderUI.SetVolumeDelegate setSFXVolumeDelegate = null;
            VolumeSliderUI.SetVolumeDelegate setVoiceoverVolumeDelegate = null;
            VolumeSliderUI.SetVolumeDelegate setAmbienceVolumeDelegate = null;
            VolumeSliderUI.SetVolumeDelegate setBrushVolumeDelegate = null;

            // With no AudioManager each slider still gets its save getter and setter, but a null
            // AudioManager setter.
            if (audioManager != null)
            {
                setMasterVolumeDelegate = audioManager.SetMasterVolume;
                setMusicVolumeDelegate = audioManager.SetMusicVolume;
                setSFXVolumeDelegate = audioManager.SetSFXVolume;
                setVoiceoverVolumeDelegate = audioManager.SetVoiceoverVolume;
                setAmbienceVolumeDelegate = audioManager.SetAmbienceVolume;
                setBrushVolumeDelegate = audioManager.SetBrushSFXVolume;
            }

            // Missing sliders are skipped, and the same null checks guard Hide and
            // SaveGeneralSettings.
            if (m_MasterVolumeSlider != null)
            {
                m_MasterVolumeSlider.Initialize(setMasterVolumeDelegate, SetMasterVolume, GetMasterVolume);
            }

            if (m_MusicVolumeSlider != null)
            {
                m_MusicVolumeSlider.Initialize(setMusicVolumeDelegate, SetMusicVolume, GetMusicVolume);
            }

            if (m_SFXVolumeSlider != null)
            {
                m_SFXVolumeSlider.Initialize(setSFXVolumeDelegate, SetSFXVolume, GetSFXVolume);
            }

            if (m_VoiceoverVolumeSlider != null)
            {
                m_VoiceoverVolumeSlider.Initialize(setVoiceoverVolumeDelegate, SetVoiceoverVolume, GetVoiceoverVolume);
            }

            if (m_BrushSFXVolumeSlider != null)
            {
                m_BrushSFXVolumeSlider.Initialize(setBrushVolumeDelegate, SetBrushSFXVolume, GetBrushSFXVolume);
            }

            if (m_AmbienceVolumeSlider != null)
            {
                m_AmbienceVolumeSlider.Initialize(setAmbienceVolumeDelegate, SetAmbienceVolume, GetAmbienceVolume);
            }
        }

        /// <summary>
        /// Each getter must use the same key as its setter, or a slider would read back a different
        /// value than it wrote.
        /// </summary>
        private void SetMasterVolume(float volume)
        {
            GameManager.Instance.ActiveSaveGame.SetVolume("master_volume", volume, false);
        }
        private float GetMasterVolume()
        {
            return GameManager.Instance.ActiveSaveGame.GetVolume("master_volume");
        }

        private void SetMusicVolume(float volume)
        {
            GameManager.Instance.ActiveSaveGame.SetVolume("music_volume", volume, false);
        }
        private float GetMusicVolume()
        {
            return GameManager.Instance.ActiveSaveGame.GetVolume("music_volume");
        }

        private void SetSFXVolume(float volume)
        {
            GameManager.Instance.ActiveSaveGame.SetVolume("sfx_volume", volume, false);
        }
        private float GetSFXVolume()
        {
            return GameManager.Instance.ActiveSaveGame.GetVolume("sfx_volume");
        }

        private void SetBrushSFXVolume(float volume)
        {
            GameManager.Instance.ActiveSaveGame.SetVolume("brush_volume", volume, false);
        }
        private float GetBrushSFXVolume()
        {
            return GameManager.Instance.ActiveSaveGame.GetVolume("brush_volume");
        }

        private void SetAmbienceVolume(float volume)
        {
            GameManager.Instance.ActiveSaveGame.SetVolume("ambience_volume", volume, false);
        }
        private float GetAmbienceVolume()
        {
            return GameManager.Instance.ActiveSaveGame.GetVolume("ambience_volume");
        }

        
        private void SetVoiceoverVolume(float volume)
        {
            GameManager.Instance.ActiveSaveGame.SetVolume("voiceover_volume", volume, false);
        }

        private float GetVoiceoverVolume()
        {
            return GameManager.Instance.ActiveSaveGame.GetVolume("voiceover_volume");
        }


        public override void Hide(bool skipAnimation = false, bool skipAudio = false)
        {
            // Saving comes first, so the sliders are serialized before ResetSliderAndVolume runs
            // on them below.
            SaveGeneralSettings();
            // ResumeGame runs on every Hide, including the instant one from Start.
            GameManager.Instance.ResumeGame();
            base.Hide(skipAnimation, skipAudio);


            if (m_MasterVolumeSlider != null)
            {
                m_MasterVolumeSlider.ResetSliderAndVolume();
            }
            if (m_MusicVolumeSlider != null)
            {
                m_MusicVolumeSlider.ResetSliderAndVolume();
            }
            if (m_SFXVolumeSlider != null)
            {
                m_SFXVolumeSlider.ResetSliderAndVolume();
            }
            if (m_VoiceoverVolumeSlider != null)
            {
                m_VoiceoverVolumeSlider.ResetSliderAndVolume();
            }
            if (m_BrushSFXVolumeSlider != null)
            {
                m_BrushSFXVolumeSlider.ResetSliderAndVolume();
            }
            if (m_AmbienceVolumeSlider != null)
            {
                m_AmbienceVolumeSlider.ResetSliderAndVolume();
            }
        }

        /// <summary>
        /// Returns false and does not write the save if any slider fails to serialize.
        /// </summary>
        private bool SaveGeneralSettings()
        {
            // Without a save nothing is serialized and false is returned.
            if (GameManager.Instance.ActiveSaveGame == null)
            {
                return false;
            }

            // A missing slider counts as valid. Every present slider is serialized even after an
            // earlier one fails, since each result is stored before the combined check.
            bool isMasterValid = true;
            if (m_MasterVolumeSlider != null)
            {
                isMasterValid = m_MasterVolumeSlider.SerializeVolume();
            }

            bool isMusicValid = true;
            if (m_MusicVolumeSlider != null)
            {
                isMusicValid = m_MusicVolumeSlider.SerializeVolume();
            }

            bool isSFXValid = true;
            if (m_SFXVolumeSlider != null)
            {
                isSFXValid = m_SFXVolumeSlider.SerializeVolume();
            }

            bool isVoiceoverValid = true;
            if (m_VoiceoverVolumeSlider != null)
            {
                isVoiceoverValid = m_VoiceoverVolumeSlider.SerializeVolume();
            }

            bool isBrushSFXValid = true;
            if (m_BrushSFXVolumeSlider != null)
            {
                isBrushSFXValid = m_BrushSFXVolumeSlider.SerializeVolume();
            }

            bool isAmbienceValid = true;
            if (m_AmbienceVolumeSlider != null)
            {
                isAmbienceValid = m_AmbienceVolumeSlider.SerializeVolume();
            }

            if (!isMasterValid || !isMusicValid || !isSFXValid || !isVoiceoverValid || !isBrushSFXValid || !isAmbienceValid)
            {
                return false;
            }

            GameManager.Instance.ActiveSaveGame.Save(false);
            return true;
            
        }

        public void OnSavePressed()
        {
            // The panel stays open; only the settings are saved.
            SaveGeneralSettings();
        }

        public void OnBackPressed()
        {
            // Hide saves as well, so settings are serialized twice on this path.
            SaveGeneralSettings();
            Hide();
        }

        public void OnUnlockScenariosToBeNextUnlockedPressed()
        {
            // Only the first scenario in UnlocksNext state is unlocked. With none, no scenario
            // changes, but the map still refreshes and the panel closes.
            ScenarioData nextUnlockingScenario = GameSettings.Instance.AllScenarios.Find(
                s => s.CurrentState == ScenarioData.State.UnlocksNext
            );

            if(nextUnlockingScenario != null)
            {
                nextUnlockingScenario.UpdateState(ScenarioData.State.Unlocked);
            }

            // The map visuals are refreshed before hiding so the unlock is already shown when the
            // panel closes.
            GameManager.Instance.UIManager.WorldMapUI.UpdateVisuals(true);
            Hide();
        }

        public void OnUnlockAllScenariosPressed()
        {
            foreach (ScenarioData scenario in GameSettings.Instance.AllScenarios)
            {
                // Compares enum values, so every state ordered below Unlocked is raised to it and
                // states at or above it are left as they are.
                if (scenario.CurrentState < ScenarioData.State.Unlocked)
                {
                    scenario.UpdateState(ScenarioData.State.Unlocked);
                }
            }

            GameManager.Instance.UIManager.WorldMapUI.UpdateVisuals(true);
            Hide();
        }

        public void OnReturnToMapPressed()
        {
            // Leaves the scenario first, then closes the panel, which also saves and resumes the
            // game.
            GameManager.Instance.ExitScenarioEarly();
            Hide();
        }
    }
}
