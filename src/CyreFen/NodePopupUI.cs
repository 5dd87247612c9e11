/*
 * Fills and shows the popup for one selected map node: its title, the path it is shown on, a row
 * of progress dots, another path crossing the scenario, the players standing there, and either a
 * start button or a status line. SetNode is the entry point. It resets the popup, stores the node,
 * and then picks the locked or the known layout by comparing the node's state with UnlocksNext.
 * Dots and player rows come from two pools that Reset empties, so each SetNode rebuilds them from
 * scratch. While a node at UnlocksNext or below is shown, Update reruns the status step every
 * frame so the countdown keeps ticking.
 */
using System;
using System.Collections.Generic;
using Prirevio.Utilities;
using Prirevio.UIUtilities;
using TMPro;
using UnityEngine;

namespace CyreFen
{
    public class NodePopupUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_Title;
        [SerializeField] private TextMeshProUGUI m_CurrentPathText;
        [SerializeField] private Transform m_CurrentPathNodeParent;
        [SerializeField] private GameObject m_NodeIndicatorPrefab;
        
        [SerializeField] private GameObject m_IntersectionObject;
        [SerializeField] private string m_LockedScenarioTitle = "";
        [SerializeField] private TextMeshProUGUI m_IntersectionText;
        
        [SerializeField] private Transform m_OtherPlayersIndicatorParent;
        [SerializeField] private GameObject m_OtherPlayersIndicatorPrefab;
        
        [SerializeField] private TextMeshProUGUI m_ScenarioStatusText;
        [SerializeField] private Pressable m_StartScenarioButton;
        
        /// <summary>
        /// Both pools are built in Awake and emptied with ReleaseAll in Reset, so Awake must have
        /// run before SetNode or Hide is called.
        /// </summary>
        private MonoBehaviourPool<NodeIndicatorInPopupUI> m_NodeIndicatorPool;
        private MonoBehaviourPool<PlayerIndicatorInPopupUI> m_OtherPlayersIndicatorPool;

        /// <summary>
        /// This is null while the popup is hidden, and Update, UpdateScenarioStatus and the start
        /// button handler all return early when it is null.
        /// </summary>
        private NodeUI m_CurrentNode;
        public NodeUI CurrentNode => m_CurrentNode;

        private void Awake()
        {
            // The prefab must carry a NodeIndicatorInPopupUI, because that component, not the
            // GameObject, is what seeds the pool.
            m_NodeIndicatorPool = new MonoBehaviourPool<NodeIndicatorInPopupUI>(
                m_NodeIndicatorPrefab.GetComponent<NodeIndicatorInPopupUI>(), m_CurrentPathNodeParent, false);
            
            m_OtherPlayersIndicatorPool = new MonoBehaviourPool<PlayerIndicatorInPopupUI>(
                m_OtherPlayersIndicatorPrefab.GetComponent<PlayerIndicatorInPopupUI>(), m_OtherPlayersIndicatorParent, false);
            
            // Subscribe to pressable release event
            if (m_StartScenarioButton != null)
            {
                // The button is optional, and every later use checks it for null. A popup without
                // a button shows nothing in its place once a node is Unlocked.
                m_StartScenarioButton.ReleaseEvent.AddListener(OnStartScenarioButtonClicked);
            }
        }

        public void Update()
        {
            if (m_CurrentNode == null)
                return;
            
            // Only states up to UnlocksNext are refreshed each frame, which keeps the UnlocksNext
            // countdown live. For later states the status is set once, when SetNode builds the
            // layout.
            if (m_CurrentNode.CurrentState <= ScenarioData.State.UnlocksNext)
            {
                UpdateScenarioStatus();
            }
        }

        /// <summary>
        /// Passing null hides the popup. The same node is ignored unless force is true, so force is
        /// the way to redraw a node whose state or data has changed.
        /// </summary>
        public void SetNode(NodeUI node, bool force = false)
        {
            if (node == null)
            {
                Hide();
                return;
            }
            
            if (node == m_CurrentNode && !force)
                return;
            
            // Reset clears m_CurrentNode, so it has to run before the assignment below or the new
            // node would be wiped.
            Reset();
            m_CurrentNode = node;

            // A node at exactly UnlocksNext still counts as unknown, so its name stays hidden
            // while its countdown runs.
            if (m_CurrentNode.CurrentState <= ScenarioData.State.UnlocksNext)
            {
                SetUnknownScenarioText();
            }
            else
            {
                SetKnownScenarioText();
            }

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            Reset();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears everything either layout can fill, including m_CurrentNode. The optional status
        /// text and button are touched only when they are assigned.
        /// </summary>
        private void Reset()
        {
            m_CurrentNode = null;

            m_Title.text = "";
            m_CurrentPathText.text = "";
            
            if (m_ScenarioStatusText != null)
            {
                m_ScenarioStatusText.text = "";
                m_ScenarioStatusText.gameObject.SetActive(false);
            }
            
            if (m_StartScenarioButton != null)
            {
                m_StartScenarioButton.gameObject.SetActive(false);
            }
            
            m_NodeIndicatorPool.ReleaseAll();
            m_OtherPlayersIndicatorPool.ReleaseAll();
            
            m_IntersectionObject.SetActive(false);
            m_IntersectionText.text = "";
        }

        private void SetKnownScenarioText()
        {
            ScenarioData scenarioData = m_CurrentNode.ScenarioData;
            
            // Decide which path we should treat as "current" for this node/popup
            PathData pathDataForPopup = null;
            // WorldMapUI must exist; a current path the save did not resolve gives no path data.
            PathData currentPath = GameManager.Instance.UIManager.WorldMapUI.CurrentPath?.PathData;

            // Path choice, with current path P: for a node on paths [Q, P] whose scenario is in
            // P's order, P is used. If the scenario is not in P, the first entry Q is used. A node
            // with no paths uses P, which may be null.
            if (m_CurrentNode.PathData != null && m_CurrentNode.PathData.Count > 0)
            { 
                // Prefer the current path if it contains this node
                if (currentPath != null && m_CurrentNode.PathData.Contains(currentPath) && currentPath.ScenariosInOrder.Contains(scenarioData))
                {
                    pathDataForPopup = currentPath;
                }
                else
                {
                    // Otherwise fall back to the first path in the list
                    pathDataForPopup = m_CurrentNode.PathData[0];
                }
            }
            else
            {
                // If node has no paths, fall back to the global current path
                pathDataForPopup = currentPath;
            }

            // This is -1 when no path was resolved or the scenario is not in its order; then no
            // index satisfies i <= -1 and every dot stays dark.
            int scenarioIndexInPath = pathDataForPopup != null
                ? pathDataForPopup.ScenariosInOrder.IndexOf(scenarioData)
                : -1;
                
            m_Title.text = scenarioData.ScenarioName;
            if (m_CurrentPathText != null)
            {
                string pathName = pathDataForPopup != null ? pathDataForPopup.PathName : null;
                // A missing path and a blank or whitespace-only name both show as "--" and log a
                // warning.
                bool usedFallback = string.IsNullOrWhiteSpace(pathName);
                m_CurrentPathText.text = usedFallback ? "--" : pathName;
                if (usedFallback)
                {
                    Debug.LogWarning("[NodePopupUI] CurrentPath.PathName is empty or null; substituting '--'. Please set a PathName on the PathData.");
                }
            }
            
            // Hub scenarios get no progress row, and hub entries are skipped when counting. With
            // the order [hub, A, B, C] and the node at B (index 2), three dots are drawn, and A
            // and B are lit. With no path resolved there is no row either.
            if (!scenarioData.IsHubScenario && pathDataForPopup != null)
            {
                for (int i = 0; i < pathDataForPopup.ScenariosInOrder.Count; i++)
                {
                    if (pathDataForPopup.ScenariosInOrder[i].IsHubScenario)
                        continue;

                    var nodeIndicator = m_NodeIndicatorPool.Get();
                    // i is the index in the full list, hubs included, so comparing it with
                    // scenarioIndexInPath stays correct even though hub entries produce no dot.
                    nodeIndicator.Set(i <= scenarioIndexInPath);
                }
            }

            // Only a scenario on more than one path shows the intersection. The first listed path
            // other than the chosen one supplies the label, and the break stops after that one.
            List<PathData> intersectedPaths = GameSettings.Instance.GetPaths(scenarioData);
            if (intersectedPaths.Count > 1)
            {
                foreach (var intersectedPath in intersectedPaths)
                {
                    if (intersectedPath == pathDataForPopup)
                        continue;
                    
                    m_IntersectionText.text = intersectedPath.PathName;
                    m_IntersectionObject.SetActive(true);
                    break;
                }
            }

            SetPlayerIndicators();
            UpdateScenarioStatus();
        }

        /// <summary>
        /// In the locked layout, the title is the configured placeholder. The path is picked as in
        /// SetKnownScenarioText, except that the scenario need not be in the current path's order.
        /// No dots or intersection are drawn, and a missing GameManager, UIManager or WorldMapUI
        /// simply yields no current path.
        /// </summary>
        private void SetUnknownScenarioText()
        {
            m_Title.text = m_LockedScenarioTitle;
            
            // Fill Current Path text using same logic as known scenario
            if (m_CurrentPathText != null && m_CurrentNode != null)
            {
                PathData pathDataForPopup = null;
                PathData currentPath = GameManager.Instance?.UIManager?.WorldMapUI?.CurrentPath?.PathData;

                if (m_CurrentNode.PathData != null && m_CurrentNode.PathData.Count > 0)
                {
                    if (currentPath != null && m_CurrentNode.PathData.Contains(currentPath))
                    {
                        pathDataForPopup = currentPath;
                    }
                    else
                    {
                        pathDataForPopup = m_CurrentNode.PathData[0];
                    }
                }
                else
                {
                    pathDataForPopup = currentPath;
                }

                string pathName = pathDataForPopup != null ? pathDataForPopup.PathName : null;
                bool usedFallback = string.IsNullOrWhiteSpace(pathName);
                m_CurrentPathText.text = usedFallback ? "--" : pathName;
                if (usedFallback)
                {
                    Debug.LogWarning("[NodePopupUI] Could not resolve PathName for locked node; substituting '--'.");
                }
            }
            
            SetPlayerIndicators();
            UpdateScenarioStatus();
        }

        /// <summary>
        /// Reads the node's state fresh on each call, so Update can reuse it every frame. Unlocked
        /// and later states get the button; earlier states get the text.
        /// </summary>
        private void UpdateScenarioStatus()
        {
            if (m_CurrentNode == null)
                return;

            // This relies on the State enum order: every value from Unlocked
            // upward is startable.
            if (m_CurrentNode.CurrentState >= ScenarioData.State.Unlocked)
            {
                // Show button, hide text
                if (m_StartScenarioButton != null)
                {
                    m_StartScenarioButton.gameObject.SetActive(true);
                }
                if (m_ScenarioStatusText != null)
                {
                    m_ScenarioStatusText.gameObject.SetActive(false);
                }
            }
            else
            {
                // Hide button, show text
                if (m_StartScenarioButton != null)
                {
                    m_StartScenarioButton.gameObject.SetActive(false);
                }
                if (m_ScenarioStatusText != null)
                {
                    m_ScenarioStatusText.gameObject.SetActive(true);

                    if (m_CurrentNode.CurrentState == ScenarioData.State.UnlocksNext)
                    {
                        // The countdown is clamped at zero so it never shows a negative time. The
                        // hours are the whole hours left, so a wait of more than a day shows them
                        // all.
                        TimeSpan remainingTime = m_CurrentNode.ScenarioData.UnlocksTime - DateTimeOffset.UtcNow;
                        if (remainingTime < TimeSpan.Zero)
                            remainingTime = TimeSpan.Zero;

                        // For 26 hours, 5 minutes and 9 seconds left, TotalHours truncates to 26
                        // and the format adds ":05:09", giving "Come back in 26:05:09". Three
                        // hours pads to "03".
                        m_ScenarioStatusText.text = "Come back in " + ((int)remainingTime.TotalHours).ToString("00") + remainingTime.ToString(@"\:mm\:ss");
                    }
                    else 
                    {
                        // A locked node that can still be clicked but is unrevealed gets the fixed
                        // message. Any other locked node shows the scenario's TagLineLocked.
                        m_ScenarioStatusText.text = m_CurrentNode.IsUnrevealedButCanBeClicked() ?
                            "You can't go here, because you don't know the way." : m_CurrentNode.ScenarioData.TagLineLocked;
                    }
                }
            }
        }


        /// <summary>
        /// Adds a row for each non-null other player whose last scenario matches this node's, then
        /// one row for the local player. The local player is passed the node's own scenario id, so
        /// its row passes the id check whenever the stone image list exists.
        /// </summary>
        private void SetPlayerIndicators()
        {
            if (m_CurrentNode == null || m_CurrentNode.ScenarioData == null)
            {
                return;
            }

            if (GameManager.Instance == null)
            {
                return;
            }

            if (GameManager.Instance.OtherPlayers != null)
            {
                foreach (var player in GameManager.Instance.OtherPlayers)
                {
                    if (player == null)
                    {
                        continue;
                    }
                    
                    AddPlayerIndicator(player.lastScenarioId, player.stoneImgId, player.playerName);
                }
            }
            
            // Also add the current player
            AddPlayerIndicator(m_CurrentNode.ScenarioData.ScenarioID, GameManager.Instance.ActiveSaveGame.StoneImgId, GameManager.Instance.ActiveSaveGame.PlayerName);
        }

        /// <summary>
        /// Returns whether a row was added. It returns false when the ids differ or GameSettings or
        /// its stone images are missing. stoneImgId indexes AllStoneImages directly, so it must be
        /// in range.
        /// </summary>
        private bool AddPlayerIndicator(int lastScenarioId, int stoneImgId, string playerName)
        {
            if (lastScenarioId != m_CurrentNode.ScenarioData.ScenarioID)
                return false;

            if (GameSettings.Instance == null || GameSettings.Instance.AllStoneImages == null)
            {
                return false;
            }

            var playerIndicator = m_OtherPlayersIndicatorPool.Get();
            playerIndicator.Set(GameSettings.Instance.AllStoneImages[stoneImgId], playerName);
            return true;
        }
        
        /// <summary>
        /// The state is checked again at click time, so a button that is still visible cannot start
        /// a scenario below Unlocked.
        /// </summary>
        private void OnStartScenarioButtonClicked(Pressable button)
        {
            if (m_CurrentNode == null || m_CurrentNode.CurrentState < ScenarioData.State.Unlocked)
                return;
            
            SceneManager.Instance.LoadScene(m_CurrentNode.ScenarioData.SceneData);
        }
    }
}
