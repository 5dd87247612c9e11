/*
 * Runs one scenario scene as a state machine that moves through Arriving, OpeningRitual, Painting,
 * ClosingRitual and Leaving. Start waits until the game is ready and then calls StartScenario,
 * which resets everything, shows the arrival panel, plays the arriving timeline and music, and
 * spawns the owned brushes. SetGameState first runs exit work for the old state and then entry
 * work for the new one, and leaving the Leaving state completes, saves and unloads the scenario.
 * Bell clicks, skips and the first brush pickup move the timeline on through TimelineManager's
 * checkpoint markers. Listeners follow brush, evaporation speed and rain strength through the
 * three UnityEvents.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CyreFen
{
    public class ScenarioManager : MonoBehaviour
    {
        [Header("Scenario Data")]
        [SerializeField] private ScenarioData m_scenarioData;

        [Header("Scene References")]
        [SerializeField] private BrushContainer m_BrushContainer;
        [SerializeField] private GameObject m_BrushTutorialPosition;
        [SerializeField] private GameObject m_BellTutorialPosition;
        [SerializeField] private GameObject m_DecalTutorialPosition;
        [SerializeField] private TimelineManager m_TimelineManager;

        [HideInInspector] public UnityEvent<Brush> onBrushChangedEvent = new UnityEvent<Brush>();
        [HideInInspector] public UnityEvent<float> onEvaporationSpeedChangedEvent = new UnityEvent<float>();
        [HideInInspector] public UnityEvent<float> onRainStrengthChangedEvent = new UnityEvent<float>();

        private GameModeSettings m_CurrentGameModeSettings;
        private Brush m_CurrentBrush;
        private float m_RainStrengthNormalized;
        private GameState m_CurrentGameState;
        private float m_EvaporationTimeMultiplier = 1f;

        public ScenarioData ScenarioData { get { return m_scenarioData; } }
        public GameObject TimelineManagerGO { get { return m_TimelineManager.gameObject; } }
        public Brush CurrentBrush { get { return m_CurrentBrush; } }
        public float RainStrengthNormalized { get { return m_RainStrengthNormalized; } }
        public GameState CurrentGameState { get { return m_CurrentGameState; } }
        /// <summary>
        /// True in the opening ritual only while the brush container is still closed, and in the
        /// closing ritual only while it is still open, so it turns false once a bell click has
        /// opened or closed the container.
        /// </summary>
        public bool IsRitualActive { get { return (m_CurrentGameState == GameState.OpeningRitual && !m_BrushContainer.IsOpen) || (m_CurrentGameState == GameState.ClosingRitual && m_BrushContainer.IsOpen); } }
        public static ScenarioManager Instance { get; private set; }

        private void Awake()
        {
            // A newer instance replaces an older one by destroying the older one's GameObject, so
            // Instance always points at the last scenario that woke up.
            if (Instance != null)
            {
                Destroy(Instance.gameObject);
            }
            Instance = this;
        }

        /// <summary>
        /// Waits for the game to start, for the loading screen's click and for any arrival/leaving
        /// panel already on screen to close, so the scenario never starts underneath them.
        /// </summary>
        private IEnumerator Start()
        {
            // The loading screen asks for its click only after this scene is activated, so its
            // flag is read from the next frame on.
            yield return null;
            // Polls once per frame until a GameManager exists, the game has started and the
            // loading screen no longer waits for its click.
            while (GameManager.Instance == null || !GameManager.Instance.IsGameStarted || SceneManager.Instance.WaitingForLoadingScreenClick)
            {
                yield return null;
            }

            if (GameManager.Instance.UIManager.ArrivingLeavingUIPanel.gameObject.activeSelf)
            {
                yield return new WaitUntil(() => !GameManager.Instance.UIManager.ArrivingLeavingUIPanel.gameObject.activeSelf);
            }

            StartScenario();
        }

        public void StartScenario()
        {
            ResetScenario();
            // Evaporation and rain start at zero, so GetEvaporationSpeed reports 0 until
            // OnEvaporationTimeMultiplierChanged sets a multiplier; the events below broadcast
            // these zeros and the null brush left by ResetScenario.
            m_EvaporationTimeMultiplier = 0;
            m_RainStrengthNormalized = 0;

            GameManager.Instance.UIManager.ArrivingLeavingUIPanel.SetScenarioData(m_scenarioData, true);
            GameManager.Instance.UIManager.ArrivingLeavingUIPanel.Show(true, true);

            m_CurrentGameModeSettings = m_scenarioData.GameModeSettings;
            // The game mode settings come from the scenario data and are started fresh on every
            // StartScenario.
            m_CurrentGameModeSettings.StartGameMode();

            onEvaporationSpeedChangedEvent.Invoke(GetEvaporationSpeed());
            onRainStrengthChangedEvent.Invoke(m_RainStrengthNormalized);
            onBrushChangedEvent.Invoke(CurrentBrush);

            m_TimelineManager.SetPlayableAsset(m_scenarioData.ArrivingTimeLine, true);
            GameManager.Instance.AudioManager.PlayMusic(m_scenarioData.MusicStartEvent.Id, m_scenarioData.MusicStopEvent.Id);

            // Only allowed brushes marked Owned are spawned; if none are owned, an empty list is
            // passed.
            System.Collections.Generic.List<BrushData> availableBrushes = new System.Collections.Generic.List<BrushData>();
            foreach (var brush in m_scenarioData.AllowedBrushes)
            {
                if (brush.Owned)
                {
                    availableBrushes.Add(brush);
                }
            }
            m_BrushContainer.SpawnBrushes(availableBrushes);
        }

        /// <summary>
        /// Brings the scenario back to the None state. The timeline is reset before
        /// SetCurrentBrush(null) runs, and with state None and a null brush neither jump condition
        /// in SetCurrentBrush holds, so no checkpoint jump happens here.
        /// </summary>
        private void ResetScenario()
        {
            m_CurrentGameModeSettings = null;
            m_CurrentGameState = GameState.None;
            m_TimelineManager.ResetPlayableAsset();
            m_TimelineManager.OnHideSubtitleImmediately();
            OnHideTutorial();
            SetCurrentBrush(null);
            m_BrushContainer.CloseBrushContainer(false);
            m_FirstBrushPickedUp = false;
        }

        /// <summary>
        /// Unlike the normal Leaving exit, this marks nothing completed and saves nothing; the
        /// world map gets no scenario timeline.
        /// </summary>
        public void OnExitScenarioEarly()
        {
            ResetScenario();
            GameManager.Instance.UIManager.WorldMapUI.SetTimeline(null, false);
            GameManager.Instance.UIManager.WorldMapUI.Show(false, false);
            GameManager.Instance.UIManager.ArrivingLeavingUIPanel.Hide(false, false);
            SceneManager.Instance.UnloadScene(m_scenarioData.SceneData);
        }

        /// <summary>
        /// The values are consecutive from -1, and OnGotoNextGameState relies on that by adding 1,
        /// so None + 1 is Arriving.
        /// </summary>
        public enum GameState
        {
            None = -1,
            Arriving,
            OpeningRitual,
            Painting,
            ClosingRitual,
            Leaving
        }

        private void SetGameState(GameState state)
        {
            // Executed when leaving the current state
            switch (m_CurrentGameState)
            {
                case GameState.Arriving:
                    // Leaving Arriving records this scenario as the last one in the active save.
                    GameManager.Instance.ActiveSaveGame.SetLastScenario(m_scenarioData);
                    m_TimelineManager.ResetPlayableAsset();
                    GameManager.Instance.UIManager.ArrivingLeavingUIPanel.Hide(false, false);
                    break;
                case GameState.ClosingRitual:
                    // The leaving timeline starts as soon as the closing ritual ends, so it
                    // already plays during the Leaving state.
                    m_TimelineManager.SetPlayableAsset(m_scenarioData.LeavingTimeLine, true);
                    break;
                case GameState.Leaving:
                    m_TimelineManager.ResetPlayableAsset();
                    GameManager.Instance.AudioManager.StopMusic();
                    // Completion is recorded and saved only when the Leaving state is exited.
                    m_scenarioData.UpdateState(ScenarioData.State.Completed);
                    GameManager.Instance.ActiveSaveGame.Save();
                    // The remote user data update runs without being awaited; its only failure
                    // handling is logging the exception.
                    GameManager.Instance.FirebaseManager.UpdateUserData().ContinueWith((t) =>
                    {
                        if (t.Exception != null)
                        {
                            Debug.LogError(t.Exception);
                        }
                    });
                    StartCoroutine(ShowWorldMapAfterDelay());
                    SceneManager.Instance.UnloadScene(m_scenarioData.SceneData);
                    Debug.Log("Scenario completed!");
                    break;
            }

            // Executed on any new state
            Debug.Log("Setting game state to " + state);
            // The new state is stored before the entry switch, so the entry actions see the
            // updated state.
            m_CurrentGameState = state;
            switch (m_CurrentGameState)
            {
                case GameState.OpeningRitual:
                    m_TimelineManager.SetPlayableAsset(m_scenarioData.InGameTimeLine, true);
                    break;
                case GameState.Leaving:
                    GameManager.Instance.UIManager.ArrivingLeavingUIPanel.SetScenarioData(m_scenarioData, false);
                    GameManager.Instance.UIManager.ArrivingLeavingUIPanel.Show(false, false);
                    break;
            }
        }

        private IEnumerator ShowWorldMapAfterDelay()
        {
            yield return new WaitForSeconds(0.5f);
            GameManager.Instance.UIManager.WorldMapUI.SetTimeline(m_scenarioData);
            GameManager.Instance.UIManager.WorldMapUI.Show(false, false);
            GameManager.Instance.UIManager.ArrivingLeavingUIPanel.Hide(false, false);
        }

        public void OnGotoFirstGameState()
        {
            SetGameState(GameState.Arriving);
        }

        public void OnGotoNextGameState()
        {
            // Steps one state forward, e.g. Painting (2) + 1 gives ClosingRitual (3); from Leaving
            // it goes to None, which runs the Leaving exit work and ends the scenario.
            SetGameState(m_CurrentGameState != GameState.Leaving ? m_CurrentGameState + 1 : GameState.None);
        }

        public void OnEvaporationTimeMultiplierChanged(float multiplier)
        {
            m_EvaporationTimeMultiplier = multiplier;
            onEvaporationSpeedChangedEvent.Invoke(GetEvaporationSpeed());
        }

        public void OnRainStrengthChanged(float normalizedStrength)
        {
            // Scenarios without rain always report a strength of 0, whatever value is passed in.
            m_RainStrengthNormalized = m_scenarioData.HasRain ? normalizedStrength : 0;
            onRainStrengthChangedEvent.Invoke(m_RainStrengthNormalized);
        }

        public void OnShowBellTutorial()
        {
            GameManager.Instance.UIManager.TutorialIndicatorUI.ShowTutorial(m_BellTutorialPosition);
        }

        /// <summary>
        /// On the first showing the tutorial indicator points at the brush; once a brush has been
        /// picked up this step is skipped by jumping to the next checkpoint.
        /// </summary>
        public void OnShowBrushTutorial()
        {
            // If it's the first time the player sees the brush, show tutorial icon
            if (!m_FirstBrushPickedUp)
            {
                GameManager.Instance.UIManager.TutorialIndicatorUI.ShowTutorial(m_BrushTutorialPosition);
            }
            // If it's the second time the player sees the brush, jump to next marker
            else
            {
                m_TimelineManager.JumpToNextCheckpointMarker();
            }
        }

        public void OnShowDecalTutorial()
        {
            if (m_DecalTutorialPosition == null)
            {
                Debug.LogError("ScenarioManager.OnShowDecalTutorial: m_DecalTutorialPosition is null! Please assign it in the inspector.");
                return;
            }
            // The null-conditional chain catches a missing GameManager, UIManager or indicator in
            // one check.
            if (GameManager.Instance?.UIManager?.TutorialIndicatorUI == null)
            {
                Debug.LogError("ScenarioManager.OnShowDecalTutorial: TutorialIndicatorUI is null!");
                return;
            }
            GameManager.Instance.UIManager.TutorialIndicatorUI.ShowTutorial(m_DecalTutorialPosition);
        }

        public void OnHideTutorial()
        {
            GameManager.Instance.UIManager.TutorialIndicatorUI.HideTutorial();
        }

        /// <summary>
        /// Works only in the two ritual states, whatever the caller checked. The opening ritual
        /// hides the tutorial and opens the container; the closing ritual first returns the held
        /// brush and then closes the container. In both cases the timeline then moves to the next
        /// checkpoint.
        /// </summary>
        public void OnBellClicked()
        {
            // Check if the game is in the opening or closing ritual
            if (m_CurrentGameState != GameState.OpeningRitual && m_CurrentGameState != GameState.ClosingRitual)
            {
                return;
            }

            if (m_CurrentGameState == GameState.OpeningRitual)
            {
                OnHideTutorial();
                m_BrushContainer.OpenBrushContainer();
            }
            else if (m_CurrentGameState == GameState.ClosingRitual)
            {
                ReturnCurrentBrush();
                m_BrushContainer.CloseBrushContainer();
            }

            m_TimelineManager.JumpToNextCheckpointMarker();
        }

        public void OnSkipClicked()
        {
            // Check if the game is in the Arriving or Leaving state
            if (m_CurrentGameState != GameState.Arriving && m_CurrentGameState != GameState.Leaving)
            {
                return;
            }

            m_TimelineManager.JumpToNextCheckpointMarker();
        }

        /// <summary>
        /// Scales the scenario's base speed by the current multiplier, e.g. speed 2 with multiplier
        /// 0.5 gives 1; without scenario data it is 0.
        /// </summary>
        public float GetEvaporationSpeed()
        {
            if (m_scenarioData == null)
            {
                return 0;
            }
            return m_scenarioData.EvaporationSpeed * m_EvaporationTimeMultiplier;
        }

        /// <summary>
        /// Without a held brush the size is 0.
        /// </summary>
        public float GetBrushSize()
        {
            if (m_CurrentBrush == null)
            {
                return 0;
            }
            return m_CurrentBrush.BrushData.Size;
        }

        /// <summary>
        /// Set once a non-null brush is picked up in this run, and cleared again by ResetScenario.
        /// </summary>
        private bool m_FirstBrushPickedUp = false;
        /// <summary>
        /// Advances the tutorial when the first brush is picked up while the timeline waits on a
        /// marker, or when any brush change happens during Painting with the timeline running and
        /// no brush yet picked up. The previously held brush is sent back to its original position
        /// before the new one is stored. Returns whether a brush was held before the call.
        /// </summary>
        public bool SetCurrentBrush(Brush brush)
        {
            // Go to next tutorial step if this is the first brush the player picks up on the timeline
            if ((m_TimelineManager.TimeLineIsPaused && !m_FirstBrushPickedUp && brush != null) ||
                (!m_TimelineManager.TimeLineIsPaused && !m_FirstBrushPickedUp && CurrentGameState == GameState.Painting))
            {
                m_TimelineManager.JumpToNextCheckpointMarker();
            }

            // Set first brush picked up
            if (brush != null && !m_FirstBrushPickedUp)
            {
                m_FirstBrushPickedUp = true;
            }

            bool hasBrush = m_CurrentBrush != null;

            if (m_CurrentBrush != null)
            {
                m_CurrentBrush.ReturnToOriginalPosition();
            }
            m_CurrentBrush = brush;
            onBrushChangedEvent.Invoke(CurrentBrush);
            return hasBrush;
        }

        public void ReturnCurrentBrush()
        {
            SetCurrentBrush(null);
        }
    }
}
