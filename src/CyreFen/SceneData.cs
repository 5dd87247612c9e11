using UnityEngine;

namespace CyreFen
{
  /// <summary>
  /// Represents configuration data for a scene in the game, including its name and loading behaviors.
  /// This ScriptableObject allows defining scene properties and relationships without modifying code,
  /// providing a flexible approach to scene management that can be extended without breaking compatibility.
  /// </summary>
  [CreateAssetMenu(fileName = "SceneData", menuName = "CyreFen/Scene Data")]
  public class SceneData : ScriptableObject
  {
    /// <summary>
    /// Must match the Unity scene file name exactly; SceneManager keys its lookup map and its
    /// loaded-scene set by this string.
    /// </summary>
    [SerializeField] private string m_SceneName;
    /// <summary>
    /// Persistent scenes are skipped when a new scene replaces the current non-persistent ones.
    /// </summary>
    [SerializeField] private bool m_IsPersistent;
    [SerializeField] private bool m_RequiresLoadingScreen = true;
    /// <summary>
    /// Seconds, measured from the start of the async load until it reaches 90 percent; zero or less
    /// adds no wait.
    /// </summary>
    [SerializeField] private float m_MinimumLoadingTime = 0.5f;
    [SerializeField] private bool m_RequiresClickToContinueAfterLoading = true;
    /// <summary>
    /// Loaded additively before this scene, and only if not already tracked as loaded.
    /// </summary>
    [SerializeField] private SceneData[] m_RequiredScenes;

    public string SceneName => m_SceneName;
    public bool IsPersistent => m_IsPersistent;
    public bool RequiresLoadingScreen => m_RequiresLoadingScreen;
    public float MinimumLoadingTime => m_MinimumLoadingTime;
    public bool RequiresClickToContinueAfterLoading => m_RequiresClickToContinueAfterLoading;
    public SceneData[] RequiredScenes => m_RequiredScenes;
  }
}
