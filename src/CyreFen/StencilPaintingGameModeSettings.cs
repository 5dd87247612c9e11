/*
 * Game mode settings asset for stencil painting: starting the mode chooses a stencil, either the
 * first or a random one, records it as current and raises StencilChangedEvent with it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CyreFen
{

  [CreateAssetMenu(fileName = "GameModeSettings_StencilPainting", menuName = "CyreFen/Game Mode/Stencil Painting Game Mode Settings")]
  public class StencilPaintingGameModeSettings : GameModeSettings
  {
    [SerializeField] private bool m_RandomizeStencils = false;
    [SerializeField] private List<StencilData> m_Stencils;

    [HideInInspector] public UnityEvent<StencilData> StencilChangedEvent = new UnityEvent<StencilData>();

    [System.NonSerialized] private StencilData m_CurrentStencil;
    public StencilData CurrentStencil => m_CurrentStencil;

    protected override void OnValidate()
    {
      m_GameMode = GameModes.Stencil;
    }

    public override void StartGameMode()
    {
     SelectStencil();
    }

    private StencilData SelectStencil()
    {
      if (m_Stencils == null || m_Stencils.Count <= 0)
        return null;

      if (m_RandomizeStencils)
      {
        // Integer Random.Range excludes its upper bound, so with 4 stencils i is 0 to 3.
        int i = Random.Range(0, m_Stencils.Count);
        m_CurrentStencil = m_Stencils[i];
      }
      else
      {
        m_CurrentStencil = m_Stencils[0];
      }

      StencilChangedEvent?.Invoke(m_CurrentStencil);

      return m_CurrentStencil;
    }

    private int GetCurrentStecilIndex()
    {
      // Returns -1 when the list is missing or empty, and also when the current stencil is not in
      // the list, since IndexOf gives -1.
      if (m_Stencils == null || m_Stencils.Count <= 0)
        return -1;
      else
        return m_Stencils.IndexOf(m_CurrentStencil);
    }
  }
}
