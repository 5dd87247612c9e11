using UnityEngine;

namespace CyreFen
{
  /// <summary>
  /// A MonoBehaviour that can be attached to a UI button or menu item to unload a scene.
  /// It references a SceneData asset and calls the unload method on the SceneManager.
  /// </summary>
  public class SceneUnloader : MonoBehaviour
  {
    [SerializeField] private SceneData m_SceneData;

    public void UnloadScene()
    {
      // Does nothing if the scene is not currently tracked as loaded.
      SceneManager.Instance.UnloadScene(m_SceneData);
    }
  }
}
