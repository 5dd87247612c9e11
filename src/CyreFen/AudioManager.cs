/*
 * Drives the Wwise sound engine for the game: it loads three sound banks on wake, waits for
 * GameManager before pushing six saved volume levels into RTPCs, then relays GameManager's pause
 * event as voice-over pause or resume events. Music and brush effects are tracked as pairs of
 * start and stop event ids, where a start id of 0 means nothing is playing, so each Play call
 * records the pair that the matching Stop call later posts. One-shot effects and brush parameters
 * keep no state.
 */
using UnityEngine;

namespace CyreFen
{
    public class AudioManager : MonoBehaviour
    {
        [Header("Volume Variable RTPC Names")]
        [SerializeField] private AK.Wwise.RTPC m_MasterVolumeRTPC;
        [SerializeField] private AK.Wwise.RTPC m_MusicVolumeRTPC;
        [SerializeField] private AK.Wwise.RTPC m_AmbienceVolumeRTPC;
        [SerializeField] private AK.Wwise.RTPC m_VoiceoverVolumeRTPC;
        [SerializeField] private AK.Wwise.RTPC m_SFXVolumeRTPC;
        [SerializeField] private AK.Wwise.RTPC m_BrushSFXVolumeRTPC;

        [Header("Voice Over Events")]
        [SerializeField] private AK.Wwise.Event m_PauseVOEvent;
        [SerializeField] private AK.Wwise.Event m_ResumeVOEvent;

        [Header("Bank Names")]
        [SerializeField] private string m_GeneralBankName = string.Empty;
        [SerializeField] private string m_MenuBankName = string.Empty;
        [SerializeField] private string m_InGameBankName = string.Empty;

        /// <summary>
        /// Start and stop ids of the current music. A start id of 0 means no music, which is what
        /// IsPlayingMusic checks.
        /// </summary>
        private uint currentStartMusicEvent;
        private uint currentStopMusicEvent;

        /// <summary>
        /// The same pairing for the brush effect. Here the stop id is stored as given, even when it
        /// is 0.
        /// </summary>
        private uint currentStartBrushSFXEvent;
        private uint currentStopBrushSFXEvent;

        public bool IsPlayingMusic => currentStartMusicEvent != 0;
        public bool IsPlayingBrushSFX => currentStartBrushSFXEvent != 0;

        private void Awake()
        {
            // The bank ids returned through the out parameter are discarded, so only the names set
            // in the Inspector matter.
            AkUnitySoundEngine.LoadBank(m_GeneralBankName, out var _);
            AkUnitySoundEngine.LoadBank(m_MenuBankName, out var _);
            AkUnitySoundEngine.LoadBank(m_InGameBankName, out var _);
        }

        /// <summary>
        /// Runs as a coroutine that yields one frame at a time until GameManager exists, because
        /// the saved volumes and the pause event both live on it.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            // Wait until GameManager is initialized
            while (GameManager.Instance == null)
                yield return null;

            SetMasterVolume(GameManager.Instance.ActiveSaveGame.GetVolume("master_volume"));
            SetMusicVolume(GameManager.Instance.ActiveSaveGame.GetVolume("music_volume"));
            SetSFXVolume(GameManager.Instance.ActiveSaveGame.GetVolume("sfx_volume"));
            SetVoiceoverVolume(GameManager.Instance.ActiveSaveGame.GetVolume("voiceover_volume"));
            SetAmbienceVolume(GameManager.Instance.ActiveSaveGame.GetVolume("ambience_volume"));
            SetBrushSFXVolume(GameManager.Instance.ActiveSaveGame.GetVolume("brush_volume"));
            GameManager.Instance.onGamePausedEvent.AddListener(OnGamePaused);
        }

        private void OnDestroy()
        {
            GameManager.Instance.onGamePausedEvent.RemoveListener(OnGamePaused);
        }

        public void PlayMusic(uint startMusicEventId, uint stopMusicEventId)
        {
            if (startMusicEventId == 0)
            {
                Debug.LogWarning("No start music event name provided");
                return;
            }

            // When the same track is requested again, its start event is not posted a second time.
            // A nonzero stop id replaces the stored one, so PlayMusic(A, 0) while A plays keeps
            // A's existing stop id.
            if (currentStartMusicEvent == startMusicEventId && currentStartMusicEvent != 0)
            {
                if (stopMusicEventId != 0)
                {
                    currentStopMusicEvent = stopMusicEventId;
                }
                return;
            }

            // When a different track is playing, StopMusic runs before the new start event is
            // posted. For example, with A playing and stop id SA, PlayMusic(B, SB) posts SA, then
            // B, and stores B and SB.
            if (currentStartMusicEvent != 0 && currentStartMusicEvent != startMusicEventId)
            {
                StopMusic();
            }

            currentStartMusicEvent = startMusicEventId;
            AkUnitySoundEngine.PostEvent(startMusicEventId, gameObject);

            currentStopMusicEvent = stopMusicEventId;
        }

        public void StopMusic()
        {
            if (currentStartMusicEvent == 0)
            {
                Debug.LogWarning("No music playing");
                return;
            }

            // A zero stop id leaves both ids untouched, so IsPlayingMusic stays true.
            if (currentStopMusicEvent == 0)
            {
                Debug.LogWarning($"[AudioManager] Stop requested but stop event id is 0. Preserving current music (start:{currentStartMusicEvent}) and ignoring stop.");
                return;
            }

            AkUnitySoundEngine.PostEvent(currentStopMusicEvent, gameObject);
            currentStartMusicEvent = 0;
            currentStopMusicEvent = 0;
        }

        /// <summary>
        /// Posts a one-shot event and keeps no state. The target test uses Unity's object
        /// truthiness, so a destroyed GameObject falls back to this object, just as null does.
        /// </summary>
        public void PlaySFX(uint sfxEventId, GameObject target = null)
        {
            if (sfxEventId == 0)
            {
                Debug.LogWarning("No sfx event id provided");
                return;
            }

            // Use the specified target, or fall back to this GameObject if none is provided
            AkUnitySoundEngine.PostEvent(sfxEventId, target ? target : gameObject);
        }

        public void PlayBrushSFX(uint startBrushSFXEventId, uint endBrushSFXEventId)
        {
            if (startBrushSFXEventId == 0)
            {
                Debug.LogWarning("No start brush sfx event id provided");
                return;
            }

            // Stop current brush SFX if it's different
            if (currentStartBrushSFXEvent != startBrushSFXEventId && currentStartBrushSFXEvent != 0)
            {
                Debug.LogWarning($"Stopping current brush SFX - Current: {currentStartBrushSFXEvent}, New: {startBrushSFXEventId}");
                StopBrushSFX();
            }

            // Unlike PlayMusic, calling this again with the id already stored posts the start
            // event again. Only a different stored id triggers StopBrushSFX first.
            currentStartBrushSFXEvent = startBrushSFXEventId;
            currentStopBrushSFXEvent = endBrushSFXEventId;
            AkUnitySoundEngine.PostEvent(startBrushSFXEventId, gameObject);
        }

        public void StopBrushSFX()
        {
            if (currentStartBrushSFXEvent == 0)
            {
                Debug.LogWarning("No brush sfx playing");
                return;
            }

            // Stop the brush SFX by posting the stop event
            AkUnitySoundEngine.PostEvent(currentStopBrushSFXEvent, gameObject);
            // Both ids are cleared after posting, whatever stop id was stored, so
            // IsPlayingBrushSFX turns false.
            currentStartBrushSFXEvent = 0;
            currentStopBrushSFXEvent = 0;
        }

        public void SetBrushSFXParameter(uint parameterId, float value)
        {
            if (parameterId == 0)
            {
                Debug.LogWarning("No parameter id provided");
                return;
            }

            // No game object is passed, so the value is set globally rather than on this emitter.
            AkUnitySoundEngine.SetRTPCValue(parameterId, value);
        }

        private void OnGamePaused(bool isPaused)
        {
            GameObject target = null;

            // Picks the object that receives the voice-over event: the scenario timeline object
            // when a scenario is active and ScenarioManager exists, the world map UI timeline
            // object on the world map, and this object otherwise.
            if (GameManager.Instance.IsInScenario() && ScenarioManager.Instance != null)
            {
                target = ScenarioManager.Instance.TimelineManagerGO;
            }
            else if (GameManager.Instance.IsOnWorldMap())
            {
                target = GameManager.Instance.UIManager.WorldMapUI.TimelineManagerGO;
            }
            else
            {
                target = gameObject;
            }

            AkUnitySoundEngine.PostEvent(isPaused ? m_PauseVOEvent.Id : m_ResumeVOEvent.Id, target);
        }

        public void SetMasterVolume(float volume)
        {
            SetVolume(m_MasterVolumeRTPC, volume, 100f);
        }

        public void SetMusicVolume(float volume)
        {
            SetVolume(m_MusicVolumeRTPC, volume, 100f);
        }

        public void SetSFXVolume(float volume)
        {
            SetVolume(m_SFXVolumeRTPC, volume, 100f);
        }

        public void SetVoiceoverVolume(float volume)
        {
            SetVolume(m_VoiceoverVolumeRTPC, volume, 100f);
        }

        public void SetAmbienceVolume(float volume)
        {
            SetVolume(m_AmbienceVolumeRTPC, volume, 100f);
        }

        public void SetBrushSFXVolume(float volume)
        {
            SetVolume(m_BrushSFXVolumeRTPC, volume, 100f);
        }

        /// <summary>
        /// With the default multiplier of 100, a saved volume of 0.75 reaches the RTPC as 75.
        /// </summary>
        private void SetVolume(AK.Wwise.RTPC rtpc, float volume, float multiplier = 100f)
        {
            AkUnitySoundEngine.SetRTPCValue(rtpc.Id, volume * multiplier);
        }
    }
}
