using UnityEngine;

namespace CyreFen
{
  public abstract class GameModeSettings : ScriptableObject
  {
    /// <summary>
    /// Flag values are powers of two so modes can be combined with bitwise OR.
    /// </summary>
    [System.Flags]
    public enum GameModes
    {
      FreePainting = 1,
      Mandala = 2,
      Stencil = 4,
      Prompt = 8
    }
    [HideInInspector] public GameModes GameMode => m_GameMode;
    /// <summary>
    /// Serialized, so the value OnValidate sets in the editor is kept in the asset for a built
    /// player.
    /// </summary>
    [SerializeField] protected GameModes m_GameMode;

    protected abstract void OnValidate();
    public abstract void StartGameMode();
  }
}
