/*
 * Game mode settings asset for guided mandalas: starting the mode picks a mandala from the
 * configured list, stores it as the current one and announces it to listeners through
 * MandalaChangedEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CyreFen
{

  [CreateAssetMenu(fileName = "GameModeSettings_GuidedMandala", menuName = "CyreFen/Game Mode/Guided Mandala Game Mode Settings")]
  public class GuidedMandalaGameModeSettings : GameModeSettings
  {
    [SerializeField] private bool m_RandomizeMandala = false;
    [SerializeField] private List<MandalaData> m_Mandalas;

    [HideInInspector] public UnityEvent<MandalaData> MandalaChangedEvent = new UnityEvent<MandalaData>();

    /// <summary>
    /// Not serialized, so the chosen mandala is not kept in the asset and stays null until
    /// StartGameMode picks one.
    /// </summary>
    [System.NonSerialized] private MandalaData m_CurrentMandala;
    public List<MandalaData> Mandalas => m_Mandalas;
    public MandalaData CurrentMandala => m_CurrentMandala;

    protected override void OnValidate()
    {
      m_GameMode = GameModes.Mandala;
    }

    public override void StartGameMode()
    {
      SelectMandala();
    }

    private MandalaData SelectMandala()
    {
      List<MandalaData> mandalas = m_Mandalas;
      // With no list or an empty list, nothing is chosen and no event fires.
      if (mandalas == null || mandalas.Count <= 0)
        return null;

      if (m_RandomizeMandala)
      {
        int i = Random.Range(0, mandalas.Count);
        m_CurrentMandala = mandalas[i];
      }
      else
      {
        m_CurrentMandala = mandalas[0];
      }

      MandalaChangedEvent.Invoke(m_CurrentMandala);

      return m_CurrentMandala;
    }
  }
}
