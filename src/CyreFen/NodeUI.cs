/*
 * Shows one world-map node for a scenario. It reads the ScenarioData's state, switches the node's
 * images to match, and keeps track of the player indicators standing on it. UpdateVisuals must run
 * after SetScenarioData. When a node is first revealed, its images are set to alpha 0, and a later
 * TriggerRevealAnimations call fades them back to their stored colors. Pointer events pulse the
 * node's scale, play Wwise sounds and pass clicks to the world map UI. Update polls a timed unlock
 * each frame so that the data can move on from UnlocksNext.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyreFen
{
    public class NodeUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Header("References to Visuals")]
        [SerializeField] private Image m_InvisibleNodeImage;
        [SerializeField] private Image m_AvailableNodeImage;
        [SerializeField] private Image m_LockedNodeImage;
        [SerializeField] private Image m_UnlockedNextImage;
        [SerializeField] private Image m_CompletedNodeImage;
        /// <summary>
        /// Only objects that are active take part in the fade, but every Image below them is faded,
        /// including images on inactive children.
        /// </summary>
        [SerializeField] private List<GameObject> m_EnvironmentImages;

        [Header("Fade Animation")]
        [SerializeField] private float m_FadeDelay = 0.5f;
        [SerializeField] private float m_FadeDuration = 0.8f;
        
        [Header("Colors")]
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_LockedColor;

        [Header("Player Position")] 
        [SerializeField] private Vector2 m_PlayerPosition;
        [SerializeField] private float m_NextPlayerMinXOffset;
        [SerializeField] private float m_NextPlayerMaxXOffset;
        [SerializeField] private float m_NextPlayerYOffset;

        [Header("Hoover")]
        [SerializeField] private float m_HoverScale = 1.1f;
        [SerializeField] private float m_HoverDuration = 0.2f;

        /// <summary>
        /// Indicators currently on this node. A non-empty list makes an unrevealed node show its
        /// clickable invisible image.
        /// </summary>
        private List<PlayerIndicator> m_Players = new List<PlayerIndicator>();
        private Vector3 m_OriginalScale;
        private Sequence m_HoverSequence;
        /// <summary>
        /// Each image's full color, captured before its alpha is zeroed. FadeInNode tweens back to
        /// these values.
        /// </summary>
        private Dictionary<Image, Color> m_TargetColors = new Dictionary<Image, Color>();

        private ScenarioData.State m_State;
        /// <summary>
        /// Starts as None, so the first UpdateVisuals always applies visuals but never counts as a
        /// reveal.
        /// </summary>
        private ScenarioData.State m_PrevState;
        private List<PathData> m_PathData;
        private ScenarioData m_ScenarioData;
        private RectTransform m_RectTransform;
        
        public ScenarioData.State CurrentState => m_State;
        public List<PathData> PathData => m_PathData;
        public ScenarioData ScenarioData => m_ScenarioData;
        public bool NeedsFadeIn => m_NeedsFadeIn;

        private bool m_NeedsFadeIn;

        [Header("SFX")]
        [SerializeField] private AK.Wwise.Event m_HoverEnterSFXEvent;
        [SerializeField] private AK.Wwise.Event m_HoverExitSFXEvent;
        [SerializeField] private AK.Wwise.Event m_ClickSFXEvent;

        private void Awake()
        {
            // Base scale for the hover tweens and for the reset in OnEnable.
            m_OriginalScale = transform.localScale;
            m_PrevState = ScenarioData.State.None;
            m_RectTransform = GetComponent<RectTransform>();
        }

        private void OnDestroy()
        {
            m_HoverSequence?.Kill();
        }

        private void Update()
        {
            // m_State changes only in UpdateVisuals, so CheckState is called every frame once the
            // unlock time has passed, until UpdateVisuals next refreshes the state.
            if (m_State == ScenarioData.State.UnlocksNext && m_ScenarioData.UnlocksTime < System.DateTimeOffset.UtcNow)
            {
                m_ScenarioData.CheckState();
            }
        }

        private void OnEnable()
        {
            // Drops any hover tween left from before the node was disabled, so it does not come
            // back enlarged.
            m_HoverSequence?.Kill();
            transform.localScale = m_OriginalScale;
        }

        public void SetScenarioData(ScenarioData scenarioData)
        {
            m_ScenarioData = scenarioData;
        }
        
        public void AddPathData(PathData pathData)
        {
            m_PathData ??= new List<PathData>();

            m_PathData.Add(pathData);
        }

        public void UpdateVisuals()
        {
            // With no ScenarioData assigned, the node is treated as Unrevealed.
            m_State = m_ScenarioData ? m_ScenarioData.CurrentState : ScenarioData.State.Unrevealed;

            // This runs before the early return because the player count can change while the
            // state stays the same.
            m_InvisibleNodeImage.gameObject.SetActive(IsUnrevealedButCanBeClicked());
            
            if (m_PrevState == m_State)
            {
                return;
            }
            // Only the step out of Unrevealed into a later state counts as a reveal. For example,
            // Unrevealed to Locked fades in, but Locked to Unlocked does not.
            bool stateChanged = m_PrevState == ScenarioData.State.Unrevealed && m_State > ScenarioData.State.Unrevealed;

            m_PrevState = m_State;

            m_AvailableNodeImage.gameObject.SetActive(IsAvailable());
            m_LockedNodeImage.gameObject.SetActive(IsLocked());
            m_CompletedNodeImage.gameObject.SetActive(IsCompleted());
            m_UnlockedNextImage.gameObject.SetActive(IsUnlocksNext());
            // States up to Unlocked tint the locked image with m_LockedColor. Later states use
            // m_NormalColor.
            m_LockedNodeImage.color = m_State <= ScenarioData.State.Unlocked ? m_LockedColor : m_NormalColor;
            m_EnvironmentImages.ForEach(image => image.SetActive(m_State >= ScenarioData.State.Unlocked));

            if (stateChanged)
            {
                m_NeedsFadeIn = true;
                // Colors must be stored before SetNodeAlpha(0). In the other order, the fade would
                // target fully transparent colors.
                StoreTargetColors();
                SetNodeAlpha(0f);
            }
        }
        private void StoreTargetColors()
        {
            m_TargetColors.Clear();
            
            // Store colors for all active images
            if (m_AvailableNodeImage.gameObject.activeSelf) m_TargetColors[m_AvailableNodeImage] = m_AvailableNodeImage.color;
            if (m_LockedNodeImage.gameObject.activeSelf) m_TargetColors[m_LockedNodeImage] = m_LockedNodeImage.color;
            if (m_CompletedNodeImage.gameObject.activeSelf) m_TargetColors[m_CompletedNodeImage] = m_CompletedNodeImage.color;
            if (m_UnlockedNextImage.gameObject.activeSelf) m_TargetColors[m_UnlockedNextImage] = m_UnlockedNextImage.color;
            foreach (var child in m_EnvironmentImages)
            {
                if (child.activeSelf)
                {
                    // Passing true includes inactive child images, so their colors are captured as
                    // well.
                    foreach (var image in child.GetComponentsInChildren<Image>(true))
                    {
                        m_TargetColors[image] = image.color;
                    }
                }
            }
        }

        private void SetNodeAlpha(float alpha)
        {
            if (m_AvailableNodeImage.gameObject.activeSelf)
            {
                Color color = m_AvailableNodeImage.color;
                color.a = alpha;
                m_AvailableNodeImage.color = color;
            }
            
            if (m_LockedNodeImage.gameObject.activeSelf)
            {
                Color color = m_LockedNodeImage.color;
                color.a = alpha;
                m_LockedNodeImage.color = color;
            }
            
            if (m_CompletedNodeImage.gameObject.activeSelf)
            {
                Color color = m_CompletedNodeImage.color;
                color.a = alpha;
                m_CompletedNodeImage.color = color;
            }
            if (m_UnlockedNextImage.gameObject.activeSelf)
            {
                Color color = m_UnlockedNextImage.color;
                color.a = alpha;
                m_UnlockedNextImage.color = color;
            }
            
            foreach (var child in m_EnvironmentImages)
            {
                if (child.activeSelf)
                {
                    foreach (var image in child.GetComponentsInChildren<Image>(true))
                    {
                        Color color = image.color;
                        color.a = alpha;
                        image.color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Call this after UpdateVisuals. It fires at most once per reveal because it clears the
        /// flag.
        /// </summary>
        public void TriggerRevealAnimations()
        {
            if (m_NeedsFadeIn)
            {
                FadeInNode();
                m_NeedsFadeIn = false;
            }
        }

        private void FadeInNode()
        {
            foreach (var kvp in m_TargetColors)
            {
                var image = kvp.Key;
                var targetColor = kvp.Value;
                
                // Each image tweens from alpha 0 to its stored color, starting after m_FadeDelay.
                image.DOColor(targetColor, m_FadeDuration)
                    .SetDelay(m_FadeDelay);
            }
        }

        public bool IsUnrevealedButCanBeClicked()
        {
            // An unrevealed node is clickable only while at least one player indicator is on it.
            return m_State == ScenarioData.State.Unrevealed && m_Players.Count > 0;
        }

        public bool IsAvailable()
        {
            return m_State >= ScenarioData.State.Unlocked;
        }
        
        public bool IsLocked()
        {
            return m_State > ScenarioData.State.Unrevealed && m_State <= ScenarioData.State.UnlocksNext;
        }
        
        public bool IsCompleted()
        {
            return m_State == ScenarioData.State.Completed;
        }
        
        public bool IsUnlocksNext()
        {
            return m_State == ScenarioData.State.UnlocksNext;
        }

        public Vector2 AddPlayer(PlayerIndicator player)
        {
            // Null or already-present players are not added and get Vector2.zero back.
            if (player == null) return Vector2.zero;

            if (m_Players.Contains(player)) return Vector2.zero;

            m_Players.Add(player);
            return GetPlayerPosition(m_Players.Count - 1);
        }

        private Vector2 GetPlayerPosition(int playerIndex)
        {
            // Example: with offsets min -10, max 10 and y 15, player index 2 gets a random x
            // between -10 and 10 and y = 30, added to anchoredPosition + m_PlayerPosition. Index 0
            // has no offset.
            Vector2 offset = playerIndex == 0
                ? Vector2.zero
                : new Vector2(Random.Range(m_NextPlayerMinXOffset, m_NextPlayerMaxXOffset), m_NextPlayerYOffset * playerIndex);
            return m_RectTransform.anchoredPosition + m_PlayerPosition + offset;
        }

        public void RemovePlayer(PlayerIndicator player)
        {
            if (player == null) return;
            
            if (!m_Players.Contains(player)) return;
            
            // Removing a player does not move the remaining players to new positions.
            m_Players.Remove(player);
        }

        public bool ContainsPlayer(PlayerIndicator player)
        {
            return m_Players.Contains(player);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Nodes in states below Locked ignore hover.
            if (m_State < ScenarioData.State.Locked)
                return;
            
            m_HoverSequence?.Kill();
            
            // The scale-up loops forever in yoyo mode, so the node keeps pulsing until exit,
            // disable or destroy kills the sequence.
            m_HoverSequence = DOTween.Sequence()
                .Join(transform.DOScale(m_OriginalScale * m_HoverScale, m_HoverDuration)
                    .SetEase(Ease.OutBack))
                .SetLoops(-1, LoopType.Yoyo);
            
            GameManager.Instance.AudioManager.PlaySFX(m_HoverEnterSFXEvent.Id);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (m_State < ScenarioData.State.Locked)
                return;
            
            m_HoverSequence?.Kill();
            
            m_HoverSequence = DOTween.Sequence()
                .Join(transform.DOScale(m_OriginalScale, m_HoverDuration)
                    .SetEase(Ease.OutBack));
            
            GameManager.Instance.AudioManager.PlaySFX(m_HoverExitSFXEvent.Id);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks have no state check here. WorldMapUI decides what a click does.
            GameManager.Instance.UIManager.WorldMapUI.OnNodeClicked(this);
            
            GameManager.Instance.AudioManager.PlaySFX(m_ClickSFXEvent.Id);
        }
    }
}
