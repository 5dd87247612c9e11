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
    /// Not serialized, so it holds a value only after OnValidate has run.
    /// </summary>
    protected GameModes m_GameMode;

    protected abstract void OnValidate();
    public abstract void StartGameMode();
  }
}
