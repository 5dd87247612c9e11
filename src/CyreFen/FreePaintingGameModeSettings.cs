/*
 * Game mode settings asset for free painting; OnValidate pins its mode to FreePainting, and
 * starting the mode does nothing.
 */
using UnityEngine;

namespace CyreFen
{

  [CreateAssetMenu(fileName = "GameModeSettings_FreePainting", menuName = "CyreFen/Game Mode/Free Painting Game Mode Settings")]
  public class FreePaintingGameModeSettings : GameModeSettings
  {
    protected override void OnValidate()
    {
      m_GameMode = GameModes.FreePainting;
    }

    public override void StartGameMode()
    {
    }
  }
}
