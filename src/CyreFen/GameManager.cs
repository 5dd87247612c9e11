/*
 * Holds one persistent instance that exposes the other managers, the loaded save game, a shared
 * list of other players' data, and the started, paused and play-mode state. Start is a coroutine:
 * it waits until SceneManager finishes its startup loading, then claims the singleton, caches
 * manager references and starts the save game. Until then Instance stays null. Pausing and
 * resuming do nothing until OnDoneLoggingIn marks the game as started. Focus changes drive
 * pausing, and quitting ends the save game.
 */
using UnityEngine;
using CW.Common;

namespace CyreFen {
	public class GameManager : MonoBehaviour {
		public static GameManager Instance { get; private set; }
		private AudioManager m_AudioManager;
		private UIManager m_UIManager;
		private FirebaseManager m_FirebaseManager;
		private UserSaveGame activeSaveGame;


		#region Public
		public AudioManager AudioManager { get { return m_AudioManager; } }
		public UIManager UIManager { get { return m_UIManager; } }
		public FirebaseManager FirebaseManager { get { return m_FirebaseManager; } }
		public UserSaveGame ActiveSaveGame { get { return activeSaveGame; } }

		private System.Collections.Generic.List<FirebaseManager.FirebaseUserData> m_OtherPlayers = new System.Collections.Generic.List<FirebaseManager.FirebaseUserData>();

		public System.Collections.Generic.List<FirebaseManager.FirebaseUserData> OtherPlayers {
			get { return m_OtherPlayers; }
		}

		/// <summary>
		/// Stores the caller's list itself rather than a copy, so later changes to that list show
		/// through OtherPlayers.
		/// </summary>
		public void SetOtherPlayers(System.Collections.Generic.List<FirebaseManager.FirebaseUserData> otherPlayers) {
			m_OtherPlayers = otherPlayers;
		}

		#endregion

		private bool m_IsGameStarted = false;

		public bool IsGameStarted
		{
			get{return m_IsGameStarted;}
		}

		public void OnDoneLoggingIn(){
			// Nothing in this class sets the flag back to false, so once login is done, pausing
			// stays enabled.
			m_IsGameStarted = true;
		}

		private bool m_IsGamePaused = false;
		public bool IsGamePaused
		{
			get{return m_IsGamePaused;}
		}

		public UnityEngine.Events.UnityEvent<bool> onGamePausedEvent = new UnityEngine.Events.UnityEvent<bool>();

		private GameSettings.PlayMode m_PlayMode = GameSettings.PlayMode.All;

		public GameSettings.PlayMode PlayMode
		{
			get{return m_PlayMode;}
		}

		public UnityEngine.Events.UnityEvent<GameSettings.PlayMode> onPlayModeChangedEvent = new UnityEngine.Events.UnityEvent<GameSettings.PlayMode>();


		public void SetPlayMode(GameSettings.PlayMode playMode)
		{
			m_PlayMode = playMode;
			// Fires even when the mode is unchanged, so listeners must tolerate repeat values.
			onPlayModeChangedEvent?.Invoke(playMode);
		}

		private System.Collections.IEnumerator Start() {
			// Wait for SceneManager to finish loading persistent scenes
			while (SceneManager.Instance.LoadingDuringStartup) {
				yield return null; // Wait one frame
			}

			// The duplicate check runs only after the wait, so a second instance lives through the
			// loading frames before being destroyed.
			if (Instance == null) {
				Instance = this;
				DontDestroyOnLoad(gameObject);

				// Cache component references
				m_FirebaseManager = FindFirstObjectByType<FirebaseManager>();
				m_AudioManager = FindFirstObjectByType<AudioManager>();
				m_UIManager = FindFirstObjectByType<UIManager>();
				// The asset name must match exactly; if none is found, an in-memory instance with
				// the same name is used instead.
				activeSaveGame = Resources.Load<UserSaveGame>("UserSaveGame");

				if(activeSaveGame == null)
				{
					Debug.LogWarning("No save game found, newly created");
					activeSaveGame = ScriptableObject.CreateInstance<UserSaveGame>();
					activeSaveGame.name = "UserSaveGame";
				}

				activeSaveGame.StartSaveGame();
			} else {
				Destroy(gameObject);
			}
		}

		public void Update() {
			if (CwInput.GetKeyWentDown(KeyCode.Escape)) {
				// Escape only closes settings while the world map is shown or a scenario is in a
				// non-None state; elsewhere it is ignored here.
				if(IsGameStarted) {
					//if on map or inscenario, esccape just closes the settings ui
					if (UIManager.WorldMapUI.IsVisible() || 
					    (ScenarioManager.Instance != null && ScenarioManager.Instance.CurrentGameState != ScenarioManager.GameState.None)) {
						UIManager.SettingsUIPanel.ToggleVisibility(false, false);
					}
				}
			}
		}

		public bool IsOnWorldMap(){
			return IsGameStarted && UIManager.WorldMapUI.IsVisible();
		}

		public bool IsInScenario(){
			return IsGameStarted && ScenarioManager.Instance != null && ScenarioManager.Instance.CurrentGameState != ScenarioManager.GameState.None;
		}


		/// <summary>
		/// Fires the event even if already paused, so repeated focus losses notify listeners again.
		/// </summary>
		public void PauseGame() {
			if (!m_IsGameStarted)
			{
				return;
			}
			m_IsGamePaused = true;
			onGamePausedEvent?.Invoke(true);
		}

		public void ResumeGame() {
			if (!m_IsGameStarted)
			{
				return;
			}
			m_IsGamePaused = false;
			onGamePausedEvent?.Invoke(false);
		}

		public void ExitScenarioEarly() {
			ScenarioManager.Instance.OnExitScenarioEarly();
		}

		private void OnApplicationQuit() {
			// If this object was a destroyed duplicate, or quit came before setup, there is no
			// save game to end.
			if (activeSaveGame != null)
				activeSaveGame.EndSaveGame();
		}

		//hacked together way to pause in VR, might conflict with other systems
		private void OnApplicationFocus(bool focus)
		{
			if(focus)
				ResumeGame();
			else
				PauseGame();
		}
	}
}
