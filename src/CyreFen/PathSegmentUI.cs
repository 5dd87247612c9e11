/*
 * Draws the path segment leading into a node. The segment's look comes from the end node's
 * CurrentState, so the NodeUI's UpdateVisuals must run before this one. A serialized flag chooses
 * between the two-image mode and a single solid line. In two-image mode, locked states use the
 * locked-path image. In solid mode, the color alone shows the state. A segment whose end node
 * leaves Unrevealed is set to alpha 0 and faded in later by TriggerRevealAnimations.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class PathSegmentUI : MonoBehaviour
    {
        [Header("Fade Animation")]
        [SerializeField] private float m_FadeDelay = 0.5f;
        [SerializeField] private float m_FadeDuration = 0.8f;

        [Header("Line Display Settings")]
        [SerializeField] private bool m_AlwaysUseSolidLine;
        
        [Header("Line Images")]
        [SerializeField] private Image m_AvailablePathImage;
        [SerializeField] private Image m_LockedPathImage;

        [Header("Colors")]
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_CurrentColor;
        [SerializeField] private Color m_LockedColor;
        
        private PathData m_PathData;
        private NodeUI m_StartNode;
        private NodeUI m_EndNode;
        
        /// <summary>
        /// Starts as None, so the first UpdateVisuals can never count as a reveal.
        /// </summary>
        private ScenarioData.State m_PreviousState = ScenarioData.State.None;
        private bool m_NeedsFadeIn;
        private Color m_TargetColor;

        public void SetPathData(PathData pathData)
        {
            m_PathData = pathData;
        }

        public void SetNodes(NodeUI startNode, NodeUI endNode)
        {
            m_StartNode = startNode;
            m_EndNode = endNode;
        }

        public void UpdateVisuals()
        {
            // With no end node, the segment is treated as Unrevealed and hidden.
            ScenarioData.State state = m_EndNode ? m_EndNode.CurrentState : ScenarioData.State.Unrevealed;
            // A reveal is the step from Unrevealed into any later state, the same rule NodeUI
            // uses.
            bool stateChanged = m_PreviousState == ScenarioData.State.Unrevealed && state > ScenarioData.State.Unrevealed;

            if (m_AlwaysUseSolidLine)
            {
                switch (state)
                {
                    case ScenarioData.State.Locked:
                        m_AvailablePathImage.gameObject.SetActive(true);
                        m_LockedPathImage.gameObject.SetActive(false);
                        m_AvailablePathImage.color = m_LockedColor;
                        break;
                    
                    case ScenarioData.State.UnlocksNext:
                        m_AvailablePathImage.gameObject.SetActive(true);
                        m_LockedPathImage.gameObject.SetActive(false);
                        m_AvailablePathImage.color = m_NormalColor;
                        break;
                    
                    case ScenarioData.State.Unlocked:
                    case ScenarioData.State.Completed:
                        m_AvailablePathImage.gameObject.SetActive(true);
                        // PathData.IsCurrent picks the highlight color. Otherwise the normal color
                        // is used.
                        m_AvailablePathImage.color = m_PathData.IsCurrent() ? m_CurrentColor : m_NormalColor;
                        m_LockedPathImage.gameObject.SetActive(false);
                        break;
                    
                    case ScenarioData.State.Unrevealed:
                        m_AvailablePathImage.gameObject.SetActive(false);
                        m_LockedPathImage.gameObject.SetActive(false);
                        break;
                
                    // Any state not listed, such as None, hides both images and logs an error.
                    default:
                        m_AvailablePathImage.gameObject.SetActive(false);
                        m_LockedPathImage.gameObject.SetActive(false);
                        Debug.LogError($"Invalid state: {state}");
                        break;
                }
            }
            else
            {
                // In two-image mode, Locked and UnlocksNext show the locked-path image, tinted
                // locked or normal.
                switch (state)
                {
                    case ScenarioData.State.Locked:
                        m_AvailablePathImage.gameObject.SetActive(false);
                        m_LockedPathImage.gameObject.SetActive(true);
                        m_LockedPathImage.color = m_LockedColor;
                        break;
                    
                    case ScenarioData.State.UnlocksNext:
                        m_AvailablePathImage.gameObject.SetActive(false);
                        m_LockedPathImage.gameObject.SetActive(true);
                        m_LockedPathImage.color = m_NormalColor;
                        break;
                    
                    case ScenarioData.State.Unlocked:
                    case ScenarioData.State.Completed:
                        m_AvailablePathImage.gameObject.SetActive(true);
                        m_AvailablePathImage.color = m_PathData.IsCurrent() ? m_CurrentColor : m_NormalColor;
                        m_LockedPathImage.gameObject.SetActive(false);
                        break;
                    
                    case ScenarioData.State.Unrevealed:
                        m_AvailablePathImage.gameObject.SetActive(false);
                        m_LockedPathImage.gameObject.SetActive(false);
                        break;
                    
                    default:
                        m_AvailablePathImage.gameObject.SetActive(false);
                        m_LockedPathImage.gameObject.SetActive(false);
                        Debug.LogError($"Invalid state: {state}");
                        break;
                }
            }
            
            if (stateChanged)
            {
                m_NeedsFadeIn = true;
                // The color just set by the switch becomes the fade target. Only its alpha is
                // zeroed now. If neither image is active, the locked-path image is used.
                var image = m_AvailablePathImage.gameObject.activeSelf ? m_AvailablePathImage : m_LockedPathImage;
                m_TargetColor = image.color;
                var startColor = m_TargetColor;
                startColor.a = 0f;
                image.color = startColor;
            }
                
            // Updated on every call, so a reveal is detected only on the first update after
            // leaving Unrevealed.
            m_PreviousState = state;
        }
        
        
        /// <summary>
        /// Call this after UpdateVisuals. The flag makes each reveal fade only once.
        /// </summary>
        public void TriggerRevealAnimations()
        {
            if (m_NeedsFadeIn)
            {
                FadeInSegment();
                m_NeedsFadeIn = false;
            }
        }

        private void FadeInSegment()
        {
            // This picks the image by the same rule as UpdateVisuals, so the fade applies to the
            // image that was made transparent.
            var image = m_AvailablePathImage.gameObject.activeSelf ? m_AvailablePathImage : m_LockedPathImage;
            image.DOColor(m_TargetColor, m_FadeDuration)
                .SetDelay(m_FadeDelay);
        }
    }
}
