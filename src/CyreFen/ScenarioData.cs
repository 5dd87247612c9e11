/*
 * Holds a scenario's fixed settings (texts, scene, rain curves, brushes, timelines, music events)
 * together with its saveable progress state and unlock time. UpdateState caps the requested state
 * at maxState, opens or locks successor scenarios the first time this one is completed, starts the
 * unlock timer for UnlocksNext, and writes the scenario to the active save. CheckState turns a
 * waiting scenario into Unlocked once the stored Unix time has passed, and refreshes the world
 * map. The JSON methods store the id, the state name and the unlock time.
 */
using SimpleJSON;
using System;

using UnityEngine;
using UnityEngine.Timeline;

namespace CyreFen
{
    [CreateAssetMenu(
        fileName = "ScenarioData",
        menuName = "CyreFen/Scenario Data/Scenario Data")]
    public class ScenarioData : ScriptableObject, ISaveableJSON
    {
        public enum State
        {
            /// <summary>
            /// Because None is -1, Unrevealed is 0. Comparisons such as CurrentState &lt;
            /// UnlocksNext depend on this order, so Unrevealed and Locked count as below
            /// UnlocksNext.
            /// </summary>
            None = -1,

            Unrevealed,
            Locked,
            UnlocksNext,
            Unlocked,
            Completed
        }

        public int ScenarioID { get { return scenarioID; } }

        public string ScenarioName { get { return scenarioName; } }

        public string TagLine { get { return tagLine; } }

        public string TagLineLocked { get { return tagLineLocked; } }

        public string Description { get { return description; } }

        public SceneData SceneData { get { return sceneData; } }

        public bool IsHubScenario { get { return isHubScenario; } }

        public State MaxState { get { return maxState; } }

        public State CurrentState { get { return state; } }

        /// <summary>
        /// m_UnlocksTime holds UTC seconds since the Unix epoch; this property converts it to the
        /// local time zone.
        /// </summary>
        public DateTimeOffset UnlocksTime { get {  return DateTimeOffset.FromUnixTimeSeconds(m_UnlocksTime).ToLocalTime(); } }

        public bool ShowTutorial { get { return showTutorial; } }

        public int EvaporationSpeed { get {  return evaporationSpeed; } }

        public bool HasRain {  get { return hasRain; } }

        public int RainIntensities {  get { return rainIntensities; } }

        /// <summary>
        /// A two-slope curve. With the defaults and a breakpoint of 0.4, input 0.2 gives progress
        /// 0.5 and Lerp(5, 100, 0.5) = 52.5. Input 0.7 gives 0.3 / 0.6 = 0.5 and Lerp(100, 1000,
        /// 0.5) = 550. Mathf.Lerp clamps its factor, so inputs outside 0 to 1 stop at the end
        /// values.
        /// </summary>
        public float GetRainAmount(float normalizedRainAmount)
        {
            if (normalizedRainAmount <= emissionZoneBreakpoint)
            {
                float segmentProgress = normalizedRainAmount / emissionZoneBreakpoint;
                return Mathf.Lerp(minRainAmount, midRainAmount, segmentProgress);
            }
            else
            {
                float segmentProgress = (normalizedRainAmount - emissionZoneBreakpoint) / (1f - emissionZoneBreakpoint);
                return Mathf.Lerp(midRainAmount, maxRainAmount, segmentProgress);
            }
        }

        /// <summary>
        /// With the defaults, speed runs from 0.5 at input 0 to 2 at input 1, clamped outside that
        /// range.
        /// </summary>
        public float GetRainSpeed(float normalizedRainAmount) { return Mathf.Lerp(minRainSpeed, maxRainSpeed, normalizedRainAmount); }

        /// <summary>
        /// Both radius bounds grow with strength. At input 0.5 the defaults give a minimum of 0.021
        /// and, from the next method, a maximum of 0.04.
        /// </summary>
        public float GetMinimumRainRadius(float normalizedRainAmount) { return Mathf.Lerp(minRainRadiusAtMinimumStrength, minRainRadiusAtMaximumStrength, normalizedRainAmount); }

        public float GetMaximumRainRadius(float normalizedRainAmount) { return Mathf.Lerp(maxRainRadiusAtMinimumStrength, maxRainRadiusAtMaximumStrength, normalizedRainAmount); }

        public GameModeSettings GameModeSettings { get { return gameModeSettings; } }

        public BrushData[] AllowedBrushes { get { return allowedBrushes; } }

        public TimelineAsset ArrivingTimeLine { get { return arrivingTimeLine; } }

        public TimelineAsset InGameTimeLine { get { return inGameTimeLine; } }

        public TimelineAsset LeavingTimeLine { get { return leavingTimeLine; } }

        public TimelineAsset WorldMapTimeLine { get { return worldMapTimeLine; } }
        public AK.Wwise.Event MusicStartEvent { get { return musicStartEvent; } }
        public AK.Wwise.Event MusicStopEvent { get { return musicStopEvent; } }

        [SerializeField] private int scenarioID;

        [SerializeField] private string scenarioName;

        [SerializeField] private string tagLine;

        [SerializeField] private string tagLineLocked;

        // Max unlocked state
        [SerializeField] private State maxState = State.Completed;

        [SerializeField] private string description;

        [SerializeField] private SceneData sceneData;

        [SerializeField] private bool isHubScenario = false;

        [SerializeField] private bool showTutorial = true;

        [Tooltip("Evaporation speed in milliseconds")]
        [SerializeField] private int evaporationSpeed = 30000;

        [SerializeField] private bool hasRain = false;

        [SerializeField] private int rainIntensities = 6;
        [SerializeField] private float minRainAmount = 5f;
        [SerializeField] private float midRainAmount = 100f;
        [SerializeField] private float maxRainAmount = 1000f;
        [Range(0f, 1f)]
        [Tooltip("Normalized value where emission rate switches from gentle slope (min->mid) to steeper slope (mid->max)")]
        [SerializeField] private float emissionZoneBreakpoint = 0.4f;

        [SerializeField] private float minRainSpeed = 0.5f;
        [SerializeField] private float maxRainSpeed = 2f;
        [SerializeField] private float minRainRadiusAtMinimumStrength = 0.017f;
        [SerializeField] private float maxRainRadiusAtMinimumStrength = 0.03f;
        [SerializeField] private float minRainRadiusAtMaximumStrength = 0.025f;
        [SerializeField] private float maxRainRadiusAtMaximumStrength = 0.05f;

        [SerializeField] private GameModeSettings gameModeSettings;

        [SerializeField] private BrushData[] allowedBrushes;

        [SerializeField] private TimelineAsset arrivingTimeLine;

        [SerializeField] private TimelineAsset inGameTimeLine;

        [SerializeField] private TimelineAsset leavingTimeLine;

        [SerializeField] private TimelineAsset worldMapTimeLine;

        [SerializeField] private AK.Wwise.Event musicStartEvent;

        [SerializeField] private AK.Wwise.Event musicStopEvent;

        /// <summary>
        /// Serialized on the asset, but LoadFromJSON replaces it with the saved value.
        /// </summary>
        [SerializeField] private State state;
        /// <summary>
        /// Not serialized by Unity; it is kept only through the JSON methods.
        /// </summary>
        private long m_UnlocksTime;

        /// <summary>
        /// For example, scenarioID 3 gives the key "scenario_3".
        /// </summary>
        public string SaveKey => string.Format("scenario_{0}", scenarioID);

        public void UpdateState(State state)
        {
            // With maxState Locked, a request for Completed stores Locked, so the completion
            // branch below does not run.
            if (state > maxState)
            {
                state = maxState;
            }

            // Guarded so that completing again does not restart successors' timers or relock them;
            // a successor already waiting, unlocked or completed through another path keeps its
            // state.
            if (state == State.Completed && this.state != State.Completed)
            {
                // Find all paths that contain this scenario
                var pathsContainingThisScenario = GameSettings.Instance.AllPaths.FindAll(path => path.ScenariosInOrder.Contains(this));
                
                // A scenario on several paths can affect several successors. Only a successor on
                // the path the save last took gets the timed UnlocksNext state; successors on
                // other paths become Locked.
                foreach (var path in pathsContainingThisScenario)
                {
                    var nextScenario = path.GetNextScenario(this);
                    // Only successors that are still None, Unrevealed or Locked are changed.
                    if (nextScenario != null && nextScenario.CurrentState < State.UnlocksNext)
                    {
                        if (GameManager.Instance.ActiveSaveGame.LastPathId == path.PathID)
                        {
                            // This recursive call saves the successor and starts its timer. The
                            // successor is not being completed, so the recursion goes only one
                            // level deep.
                            nextScenario.UpdateState(State.UnlocksNext);
                        }
                        else
                        {
                            nextScenario.UpdateState(State.Locked);
                        }
                    }
                }
            }

            // The timer restarts every time UnlocksNext is requested, so requesting it again for a
            // waiting scenario moves its unlock time later.
            if (state == State.UnlocksNext)
            {
                SetUnlocksNextTo24Hours();
            }

            this.state = state;

            // Every call writes to the active save, even when the state has not changed.
            GameManager.Instance.ActiveSaveGame.SetScenarioData(this, false);
        }

        public void CheckState()
        {
            if (state == State.UnlocksNext)
            {
                // The comparison is strict, so the unlock happens on the first check after the
                // stored second has passed.
                if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() > m_UnlocksTime)
                {
                    UpdateState(State.Unlocked);
                    GameManager.Instance.UIManager.WorldMapUI.UpdateVisuals(true);
                }
            }
        }

        private void SetUnlocksNextToNow()
        {
            m_UnlocksTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            CheckState();
        }

        private void SetUnlocksNextTo24Hours()
        {
            // The delay comes from GameSettings and is added directly to Unix seconds.
            m_UnlocksTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + GameSettings.Instance.TimeToUnlockNextScenario;
            GameManager.Instance.ActiveSaveGame.SetScenarioData(this, true);
        }

        public JSONNode SaveToJSON()
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject["id"] = scenarioID;
            // The state is saved by name, such as "UnlocksNext", so renumbering the enum leaves
            // saves readable but renaming a member does not.
            jsonObject["status"] = state.ToString();
            jsonObject["set_to_unlocks_next_time"] = m_UnlocksTime;
            return jsonObject;
        }

        public void LoadFromJSON(JSONNode node)
        {
            if (node == null)
            {
                return;
            }

            scenarioID = node["id"];
            // If the name does not parse, TryParse leaves the default value 0, which is
            // Unrevealed.
            Enum.TryParse(node["status"], out State state);
            m_UnlocksTime = node["set_to_unlocks_next_time"];

            // Assigned directly rather than through UpdateState, so loading does not cap at
            // maxState, does not touch successors and does not write back to the save.
            this.state = state;
        }

        public JSONObject DefaultJSON()
        {
            JSONObject jsonObject = new JSONObject();

            jsonObject["id"] = scenarioID;
            jsonObject["status"] = State.Unrevealed.ToString();
            // A fresh scenario starts Unrevealed, with an unlock time of -1.
            jsonObject["set_to_unlocks_next_time"] = -1;

            return jsonObject;
        }
    }
}
