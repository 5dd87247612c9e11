/*
 * Binds one PathData to its chain of NodeUI and PathSegmentUI objects and drives the path's emblem
 * and title. Initialize caches the inspector colors, gives each scenario in order to a node, links
 * each segment to the two nodes it joins, and then runs UpdateVisuals. UpdateVisuals refreshes
 * every node and segment and decides whether the emblem shows at once or waits hidden for a fade.
 * TriggerRevealAnimations then plays that fade along with the nodes' and segments' own reveal
 * animations. Until Initialize has run, m_HasSigilAndTitleRefs is false and the emblem and title
 * are left untouched.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Prirevio.UIUtilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    /// <summary>
    /// Shows one path's emblem and title above its chain of nodes and segments, and fills those
    /// nodes and segments from PathData. The emblem and title appear once the chosen trigger node
    /// leaves the Unrevealed state.
    /// </summary>
    public class PathUI : MonoBehaviour
    {
        [Header("Visuals")]
        [SerializeField] private Image m_Sigil;
        [SerializeField] private GameObject m_SigilParent;
        [SerializeField] private TextMeshProUGUI m_Title;
        /// <summary>
        /// A negative value, or one past the last node, keeps the emblem hidden for good.
        /// </summary>
        [Tooltip("Which node index (0-based) triggers the PathUI reveal. Use 0 for first node, 1 for second node (useful for intersection paths).")]
        [SerializeField] private int m_RevealTriggerNodeIndex = 0;

        /// <summary>
        /// Both values are in seconds and apply to each of the three DOColor tweens in
        /// FadeInPathVisuals.
        /// </summary>
        [Header("Fade Animation")]
        [SerializeField] private float m_FadeDelay = 0.5f;
        [SerializeField] private float m_FadeDuration = 0.8f;
        
        

        [Header("Data")]
        [SerializeField] private PathData m_PathData;
        public PathData PathData => m_PathData;
        /// <summary>
        /// These lists should hold at least AmountOfScenarios entries each. When either runs short,
        /// SetNodeAndPathData logs an error and stops filling.
        /// </summary>
        [SerializeField] private List<NodeUI> m_NodesInOrder;
        [SerializeField] private List<PathSegmentUI> m_PathSegmentsInOrder;

        /// <summary>
        /// This stays false when PathData is missing, so GetNode will try the fill again.
        /// </summary>
        private bool m_DataSet;
        
        // Original colors
        private Color m_OriginalSigilColor;
        private Color m_OriginalSigilParentColor;
        private Color m_OriginalTitleColor;
        private Image m_SigilParentImage;
        
        // Track if Initialize has been called
        private bool m_Initialized = false;
        // Track if we need to do fade-in animation
        private bool m_NeedsFadeIn = false;
        /// <summary>
        /// True only when the sigil, its parent and the title are all assigned. When it is false,
        /// the emblem part of UpdateVisuals and the fade in TriggerRevealAnimations are skipped.
        /// </summary>
        private bool m_HasSigilAndTitleRefs = false;


        public void Initialize()
        {
            if (m_Initialized) return;
            
            // Cache whether sigil/title refs are valid (prefab may have them unassigned)
            m_HasSigilAndTitleRefs = m_Sigil != null && m_SigilParent != null && m_Title != null;
            
            // Store original colors only if refs are assigned
            if (m_Sigil != null)
                m_OriginalSigilColor = m_Sigil.color;
            if (m_SigilParent != null)
            {
                m_SigilParentImage = m_SigilParent.GetComponent<Image>();
                if (m_SigilParentImage != null)
                    m_OriginalSigilParentColor = m_SigilParentImage.color;
            }
            if (m_Title != null)
                m_OriginalTitleColor = m_Title.color;
            
            // The data has to be set before UpdateVisuals, because the reveal check reads the
            // trigger node's ScenarioData.
            SetNodeAndPathData();
            
            // Set initial visual state (will set to invisible/locked if needed)
            UpdateVisuals();
            m_Initialized = true;
        }

        private void SetNodeAndPathData()
        {
            if (m_DataSet)
                return;

            if (m_PathData == null)
            {
                Debug.LogError($"PathUI '{name}' has no PathData assigned.");
                return;
            }

            // Node i gets scenario i and this path, and segment i joins nodes i and i+1. For 4
            // scenarios, segments 0 to 2 are linked and the last pass links none. Because the
            // segment count is checked before that last-pass test, the segment list needs as many
            // entries as there are scenarios to avoid the error log.
            for (int i = 0; i < m_PathData.AmountOfScenarios; i++)
            {
                if (i >= m_NodesInOrder.Count)
                {
                    Debug.LogError($"Not enough nodes for path: {m_PathData.PathName}");
                    break;
                }

                m_NodesInOrder[i].SetScenarioData(m_PathData.ScenariosInOrder[i]);
                m_NodesInOrder[i].AddPathData(m_PathData);

                if (i >= m_PathSegmentsInOrder.Count)
                {
                    Debug.LogError($"Not enough path segments for path: {m_PathData.PathName}");
                    break;
                }

                if (i < m_PathData.AmountOfScenarios - 1)
                {
                    m_PathSegmentsInOrder[i].SetPathData(m_PathData);
                    m_PathSegmentsInOrder[i].SetNodes(m_NodesInOrder[i], m_NodesInOrder[i + 1]);
                }
            }
            
            // This is set even after a short list broke the loop, so a partial fill is not
            // retried.
            m_DataSet = true;
        }

        public void UpdateVisuals()
        {
            m_NodesInOrder.ForEach(node =>
            {
                node.UpdateVisuals();
            });
            
            m_PathSegmentsInOrder.ForEach(pathSegment =>
            {
                pathSegment.UpdateVisuals();
            });

            if (!m_HasSigilAndTitleRefs) return;

            // Check state to determine if PathUI should be visible
            bool shouldBeVisible = false;
            bool needsFadeIn = false;
            
            // With index 1, the emblem waits until the second node's scenario leaves Unrevealed,
            // whatever the first node's state is.
            if (m_RevealTriggerNodeIndex >= 0 && m_RevealTriggerNodeIndex < m_NodesInOrder.Count)
            {
                var triggerNode = m_NodesInOrder[m_RevealTriggerNodeIndex];
                // Only show if the trigger node is in Locked state (1) or higher
                shouldBeVisible = triggerNode.ScenarioData != null && 
                                triggerNode.ScenarioData.CurrentState > ScenarioData.State.Unrevealed;
                
                if (shouldBeVisible)
                {
                    needsFadeIn = triggerNode.NeedsFadeIn;
                }
            }

            if (shouldBeVisible)
            {
                // The emblem stays inactive here. TriggerRevealAnimations later activates it at
                // zero alpha and fades it in.
                if (needsFadeIn)
                {
                    // Hide visuals initially, will fade in later
                    m_NeedsFadeIn = true;
                    m_SigilParent.SetActive(false);
                }
                else
                {
                    // Show normally with original colors
                    m_SigilParent.SetActive(true);
                    m_Sigil.sprite = m_PathData.Sigil;
                    m_Sigil.color = m_OriginalSigilColor;
                    m_Title.text = m_PathData.PathName;
                    m_Title.color = m_OriginalTitleColor;
                    if (m_SigilParentImage != null)
                    {
                        m_SigilParentImage.color = m_OriginalSigilParentColor;
                    }
                }
            }
            else
            {
                // Hide if trigger node is not sufficiently revealed
                m_SigilParent.SetActive(false);
                m_Sigil.sprite = null;
                m_Sigil.color = new Color(1f, 1f, 1f, 0f);
                m_Title.text = "";
            }
        }

        /// <summary>
        /// Fills the nodes on demand, so lookups work even before Initialize. It returns null when
        /// no node holds that scenario.
        /// </summary>
        public NodeUI GetNode(ScenarioData scenarioData)
        {
            if (!m_DataSet)
                SetNodeAndPathData();
            return m_NodesInOrder.Find(node => node.ScenarioData == scenarioData);
        }

        /// <summary>
        /// This should follow UpdateVisuals, since only a fade flagged there runs here. The flag is
        /// then cleared, so the fade plays once.
        /// </summary>
        public void TriggerRevealAnimations()
        {
            // Trigger fade-in for PathUI visuals if needed
            if (m_NeedsFadeIn && m_HasSigilAndTitleRefs)
            {
                // Show the visuals but keep alpha at 0
                m_SigilParent.SetActive(true);
                m_Sigil.sprite = m_PathData.Sigil;
                m_Title.text = m_PathData.PathName;
                
                // Set initial transparent state
                var transparentSigilColor = m_OriginalSigilColor;
                transparentSigilColor.a = 0f;
                m_Sigil.color = transparentSigilColor;
                
                if (m_SigilParentImage != null)
                {
                    var transparentBgColor = m_OriginalSigilParentColor;
                    transparentBgColor.a = 0f;
                    m_SigilParentImage.color = transparentBgColor;
                }
                
                var transparentTitleColor = m_OriginalTitleColor;
                transparentTitleColor.a = 0f;
                m_Title.color = transparentTitleColor;
                
                // Trigger the fade animation
                FadeInPathVisuals();
                m_NeedsFadeIn = false;
            }

            // Trigger animations for all nodes
            m_NodesInOrder.ForEach(node =>
            {
                node.TriggerRevealAnimations();
            });

            // Trigger animations for all path segments
            m_PathSegmentsInOrder.ForEach(pathSegment =>
            {
                pathSegment.TriggerRevealAnimations();
            });
        }
        
        /// <summary>
        /// Each tween waits m_FadeDelay and then runs for m_FadeDuration toward the stored original
        /// color. With the defaults, the emblem is fully visible 1.3 seconds after the call.
        /// </summary>
        private void FadeInPathVisuals()
        {
            if (m_Sigil != null)
            {
                m_Sigil.DOColor(m_OriginalSigilColor, m_FadeDuration).SetDelay(m_FadeDelay);
            }
            
            if (m_SigilParentImage != null)
            {
                m_SigilParentImage.DOColor(m_OriginalSigilParentColor, m_FadeDuration).SetDelay(m_FadeDelay);
            }

            if (m_Title != null)
            {
                m_Title.DOColor(m_OriginalTitleColor, m_FadeDuration).SetDelay(m_FadeDelay);
            }
        }
    }
}
