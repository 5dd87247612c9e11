/*
 * Runs the world map screen, a full-screen panel that shows paths, their nodes and stone
 * indicators for the local player and any other online players. Start waits for the base panel,
 * initializes every path, subscribes to scene loading, places the player indicators, and then
 * hides the panel at once. Show checks each scenario's state, starts the theme music, refreshes
 * the visuals and plays the timeline, and once the open animation has run it triggers each path's
 * reveal animations. The local player's node is kept in m_CurrentNode, and OnNodeClicked moves the
 * indicator between nodes and opens the node popup.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace CyreFen
{
    public class WorldMapUI : FullScreenUIPanel
    {
        [Header("References")]
        [SerializeField] private TextMeshProUGUI m_CurrentPathName;
        /// <summary>
        /// Target for the tutorial pointer that OnShowExitGameTutorial shows.
        /// </summary>
        [SerializeField] private RectTransform m_CloseButtonTutorialPosition;
        /// <summary>
        /// The path UIs on the map; SetupPlayers finds a player's path here by comparing PathData.
        /// </summary>
        [SerializeField] private List<PathUI> m_Paths;
        [SerializeField] private NodePopupUI m_NodePopup;
        [SerializeField] private TimelineManager m_TimelineManager;
        [SerializeField] private PlayerIndicator m_PlayerPrefab;
        [SerializeField] private Transform m_PlayersParent;

        private PathUI m_CurrentPath;
        /// <summary>
        /// Node holding the local indicator; it stays null until OnNodeClicked gets a non-null
        /// node.
        /// </summary>
        private NodeUI m_CurrentNode;
        private PlayerIndicator m_Player;
        /// <summary>
        /// Cached in SetupPlayers before it first calls OnNodeClicked, which places the indicator
        /// through it.
        /// </summary>
        private RectTransform m_PlayerRectTransform;

        private List<PlayerIndicator> m_OtherPlayers = new List<PlayerIndicator>();
        /// <summary>
        /// Cleared by the first Show, which opens the panel without its audio.
        /// </summary>
        private bool m_IsFirstLoad = true;

        public GameObject TimelineManagerGO => m_TimelineManager.gameObject;
        public PathUI CurrentPath => m_CurrentPath;
        public NodeUI CurrentNode => m_CurrentNode;

        /// <summary>
        /// Paths are initialized before players are placed on their nodes, and Hide(true, true)
        /// closes the panel with no animation and without stopping music.
        /// </summary>
        protected override IEnumerator Start()
        {
            yield return base.Start();

            m_Paths.ForEach(path => path.Initialize());

            SceneManager.Instance.OnSceneStartLoadingEvent.AddListener(OnSceneStartLoading);

            SetupPlayers();

            Hide(true, true);
        }

        /// <summary>
        /// A null scenario clears the timeline; otherwise its world map timeline is assigned and
        /// only played when play is true.
        /// </summary>
        public void SetTimeline(ScenarioData scenarioData, bool play = false)
        {
            if (scenarioData == null)
            {
                m_TimelineManager.ResetPlayableAsset();
                return;
            }

            m_TimelineManager.SetPlayableAsset(scenarioData.WorldMapTimeLine, play);
        }

        public override void Show(bool skipAnimation = false, bool skipAudio = false)
        {
            // Each scenario's state is checked before UpdateVisuals, so the refreshed path visuals
            // use the checked states.
            GameSettings.Instance.AllScenarios.ForEach(scenario => scenario.CheckState());
            GameManager.Instance.AudioManager.PlayMusic(GameSettings.Instance.ThemeMusicStartEvent.Id, GameSettings.Instance.ThemeMusicStopEvent.Id);

            // Forced because the panel may still be inactive before base.Show, and UpdateVisuals
            // would otherwise return early.
            UpdateVisuals(true);

            if (m_IsFirstLoad)
            {
                base.Show(skipAnimation, true);
                m_IsFirstLoad = false;
            } 
            else
            {
                base.Show(skipAnimation, skipAudio);
            }

            m_TimelineManager.PlayPlayableAsset();

            // Reveal waits for the open animation, or 0 when it is skipped; the trailing true
            // makes DOTween ignore time scale, so it fires even while time is paused.
            float revealTime = skipAnimation ? 0f : m_OpenAnimationDuration;
            DOVirtual.DelayedCall(revealTime, () => TriggerRevealAnimations(), true);
        }

        private void TriggerRevealAnimations()
        {
            m_Paths.ForEach(path => path.TriggerRevealAnimations());
        }

        /// <summary>
        /// Without force, an inactive panel is left alone. A forced call also re-feeds the current
        /// node to the popup, but only if the popup is already open.
        /// </summary>
        public void UpdateVisuals(bool force = false)
        {
            if (gameObject.activeSelf == false && force == false)
                return;

            m_Paths.ForEach(path => path.UpdateVisuals());
            // m_CurrentPath is set only when SetupPlayers resolves it from the save; if that
            // failed, the path name is left as it is.
            if (m_CurrentPath != null)
                m_CurrentPathName.text = "The " + m_CurrentPath.PathData.PathName;

            if (m_NodePopup.gameObject.activeSelf && force)
            {
                m_NodePopup.SetNode(m_CurrentNode, force);
            }
        }

        /// <summary>
        /// Places other online players first, then the local player, who is put on the node from
        /// the active save.
        /// </summary>
        private void SetupPlayers()
        {
            int lastScenarioID = -1;
            ScenarioData lastScenario = null;
            PathData lastPathData = null;

            if (GameManager.Instance.PlayMode != GameSettings.PlayMode.Offline
                && GameManager.Instance.OtherPlayers != null
                && GameManager.Instance.OtherPlayers.Count > 0)
            {
                // Loops over a copy because invalid players are removed from GameManager's list
                // inside the loop.
                foreach (FirebaseManager.FirebaseUserData playerData in new List<FirebaseManager.FirebaseUserData>(GameManager.Instance.OtherPlayers))
                {
                    lastScenarioID = playerData.lastScenarioId;
                    // Every check below drops the player from GameManager's list and moves on, so
                    // no indicator is made for bad data.
                    lastScenario = GameSettings.Instance.AllScenarios.Find(scenario => scenario.ScenarioID == lastScenarioID);
                    if (lastScenario == null)
                    {
                        Debug.LogError("Player " + playerData.playerName + " didn't have valid last scenario, removing them");
                        GameManager.Instance.OtherPlayers.Remove(playerData);
                        continue;
                    }

                    lastPathData = GameSettings.Instance.AllPaths.Find(path => path.ScenariosInOrder.Contains(lastScenario));
                    if (lastPathData == null)
                    {
                        Debug.LogError("Player " + playerData.playerName + " didn't have valid last path, removing them");
                        GameManager.Instance.OtherPlayers.Remove(playerData);
                        continue;
                    }

                    PathUI lastPath = m_Paths.Find(path => path.PathData == lastPathData);
                    if (lastPath == null)
                    {
                        Debug.LogError("Player " + playerData.playerName + " didn't have valid last path, removing them");
                        GameManager.Instance.OtherPlayers.Remove(playerData);
                        continue;
                    }

                    NodeUI lastNode = lastPath.GetNode(lastScenario);
                    if (lastNode == null)
                    {
                        Debug.LogError("Player " + playerData.playerName + " didn't have valid last node, removing them");
                        GameManager.Instance.OtherPlayers.Remove(playerData);
                        continue;
                    }

                    // With three stone images, only ids 0 to 2 pass; 3 or -1 drop the player.
                    if (playerData.stoneImgId < 0 || playerData.stoneImgId >= GameSettings.Instance.AllStoneImages.Count)
                    {
                        Debug.LogError("Player " + playerData.playerName + " had invalid stone image id, removing them");
                        GameManager.Instance.OtherPlayers.Remove(playerData);
                        continue;
                    }

                    PlayerIndicator player = Instantiate(m_PlayerPrefab, m_PlayersParent);
                    player.SetPlayer(GameSettings.Instance.AllStoneImages[playerData.stoneImgId]);
                    // AddPlayer returns the slot position on the node, which becomes the
                    // indicator's anchored position.
                    player.GetComponent<RectTransform>().anchoredPosition = lastNode.AddPlayer(player);
                    m_OtherPlayers.Add(player);

                    Debug.Log("Added other player " + playerData.playerName + " to the map");
                }
            }

            m_Player = Instantiate(m_PlayerPrefab.gameObject, m_PlayersParent).GetComponent<PlayerIndicator>();
            m_Player.SetPlayer(GameSettings.Instance.AllStoneImages[GameManager.Instance.ActiveSaveGame.StoneImgId]);
            m_PlayerRectTransform = m_Player.GetComponent<RectTransform>();

            lastScenarioID = GameManager.Instance.ActiveSaveGame.LastScenarioId;
            lastScenario = GameSettings.Instance.AllScenarios.Find(scenario => scenario.ScenarioID == lastScenarioID);
            // The saved path id comes first; if it matches no path, the path whose ordered
            // scenarios contain the saved scenario is used.
            lastPathData = GameSettings.Instance.AllPaths.Find(path => path.PathID == GameManager.Instance.ActiveSaveGame.LastPathId);
            if (lastPathData == null && lastScenario != null)
            {
                lastPathData = GameSettings.Instance.AllPaths.Find(path => path.ScenariosInOrder.Contains(lastScenario));
            }
            m_CurrentPath = m_Paths.Find(path => path.PathData == lastPathData);
            if (m_CurrentPath != null && lastScenario != null)
            {
                NodeUI lastNode = m_CurrentPath.GetNode(lastScenario);
                // firstTime places the indicator without opening the popup.
                OnNodeClicked(lastNode, true);
            }
            else
            {
                Debug.LogWarning("[WorldMapUI] Could not resolve current path/node from save; skipping initial placement.");
            }
        }

        /// <summary>
        /// skipAudio also leaves the music playing, as Start relies on.
        /// </summary>
        public override void Hide(bool skipAnimation = false, bool skipAudio = false)
        {
            if (!skipAudio)
                GameManager.Instance.AudioManager.StopMusic();

            m_TimelineManager.ResetPlayableAsset();
            m_NodePopup.Hide();

            OnHideTutorial();

            base.Hide(skipAnimation, skipAudio);
        }

        protected override void OnDestroy()
        {
            // Removes the listener that Start added.
            SceneManager.Instance.OnSceneStartLoadingEvent.RemoveListener(OnSceneStartLoading);
            base.OnDestroy();
        }

        /// <summary>
        /// Pauses the game before loading the end game scene.
        /// </summary>
        public void OnBackPressed()
        {
            GameManager.Instance.PauseGame();
            SceneManager.Instance.LoadScene(GameSettings.Instance.EndGameScene, false);
        }

        /// <summary>
        /// The timeline is reset at once, and the panel hides one second later in unscaled time.
        /// </summary>
        private void OnSceneStartLoading()
        {
            m_TimelineManager.ResetPlayableAsset();

            DOVirtual.DelayedCall(1.0f, () => Hide(), true);
        }

        /// <summary>
        /// A null node is ignored. The local indicator leaves its old node, joins the new one, and
        /// the popup opens unless firstTime is set.
        /// </summary>
        public void OnNodeClicked(NodeUI node, bool firstTime = false)
        {
            if (node == null)
                return;

            if (m_CurrentNode != null && m_CurrentNode != node)
            {
                m_CurrentNode.RemovePlayer(m_Player);
            }

            m_CurrentNode = node;
            
            // Clicking the node the player is already on keeps the same slot instead of adding the
            // indicator twice.
            if (!m_CurrentNode.ContainsPlayer(m_Player))
            {
                m_PlayerRectTransform.anchoredPosition = m_CurrentNode.AddPlayer(m_Player);
            }

            if (!firstTime)
            {
                m_NodePopup.SetNode(m_CurrentNode, true);
            }
        }

        public void OnShowExitGameTutorial()
        {
            // Points the shared tutorial indicator at the close button position.
            GameManager.Instance.UIManager.TutorialIndicatorUI.ShowTutorial(m_CloseButtonTutorialPosition);
        }

        public void OnHideTutorial()
        {
            // Called from Hide too, so closing the map always clears the tutorial pointer.
            GameManager.Instance.UIManager.TutorialIndicatorUI.HideTutorial();
        }
    }
} 
