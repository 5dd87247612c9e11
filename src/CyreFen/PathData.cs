/*
 * Describes one path as an ordered list of scenarios and derives the path's status from their
 * states: started checks the first scenario, available and visible check the second (or the only
 * one), and completed checks the last. Lookups return a scenario by index, by asset name, or as
 * the one after a given scenario. IsCurrent compares the path ID with the last path ID in the
 * active save.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CyreFen
{

  /// <summary>
  /// Represents it a path is startable, visible, available, or completed.
  /// This is used in the scenario system to determine how scenarios and paths are loaded.
  /// </summary>
  [CreateAssetMenu(fileName = "PathData", menuName = "CyreFen/Scenario Data/Path Data")]
  public class PathData : ScriptableObject
  {
    [SerializeField] private int m_PathID;
    [SerializeField] private string m_PathName;
    [SerializeField] private string m_Description;
    [SerializeField] private Sprite m_Sigil;
    [SerializeField] private int m_AmountOfScenarios;
    [SerializeField] private List<ScenarioData> m_ScenariosInOrder;

    public int PathID => m_PathID;
    public string PathName => m_PathName;
    public string Description => m_Description;
    public Sprite Sigil => m_Sigil;
    public int AmountOfScenarios => m_AmountOfScenarios;
    public List<ScenarioData> ScenariosInOrder => m_ScenariosInOrder;

    private void OnValidate()
    {
      // Editor-only callback, so the stored count matches the list as it was last edited in the
      // inspector.
      m_AmountOfScenarios = m_ScenariosInOrder.Count;
    }

    public ScenarioData GetScenario(int index)
    {
      if (index < 0 || index >= m_ScenariosInOrder.Count)
      {
        Debug.LogError("Index out of range");
        return null;
      }
      return m_ScenariosInOrder[index];
    }

    public ScenarioData GetScenario(string name)
    {
      // Matches the Unity asset name, not PathName; the first match is returned, or null if none
      // matches.
      return m_ScenariosInOrder.Find((scenario) => scenario.name == name);
    }

    public ScenarioData GetNextScenario(ScenarioData currentScenario)
    {
      // Finds the current scenario by reference; in a list of three, the scenario at index 1 gives
      // index 2, while the one at index 2 (the last) or an unlisted scenario gives null.
      int currentIndex = m_ScenariosInOrder.FindIndex((scenario) => scenario == currentScenario);
      if (currentIndex == -1)
      {
        Debug.LogWarning("Current scenario not found");
        return null;
      }
      if (currentIndex == m_ScenariosInOrder.Count - 1)
      {
        Debug.LogWarning("Current scenario is the last scenario in the path");
        return null;
      }
      return m_ScenariosInOrder[currentIndex + 1];
    }

    public ScenarioData GetNextScenarioToUnlock()
    {
      // Returns the first scenario, in path order, whose state is UnlocksNext.
      int unlockIndex = m_ScenariosInOrder.FindIndex((scenario) => scenario.CurrentState == ScenarioData.State.UnlocksNext);
      if (unlockIndex == -1)
      {
        Debug.LogWarning("Current scenario not found");
        return null;
      }
      return m_ScenariosInOrder[unlockIndex];
    }

    // Returns whether this path's scenarios have started
    public bool IsPathStarted()
    {
      if (m_ScenariosInOrder.Count == 0)
      {
        Debug.LogWarning("No scenarios in path");
        return false;
      }
      // Every state at or above Unlocked in the State enum's order counts as started.
      return m_ScenariosInOrder[0].CurrentState >= ScenarioData.State.Unlocked;
    }

    // Returns whether this path's scenarios are available, meaning the user can select it
    public bool IsPathAvailable()
    {
      if (m_ScenariosInOrder.Count == 0)
      {
        Debug.LogWarning("No scenarios in path");
        return false;
      }
      // This checks the second scenario, or the only one of a single-scenario path.
      return m_ScenariosInOrder[Mathf.Min(1, m_ScenariosInOrder.Count - 1)].CurrentState >= ScenarioData.State.Unlocked;
    }

    public bool IsPathVisible()
    {
      if (m_ScenariosInOrder.Count == 0)
      {
        Debug.LogWarning("No scenarios in path");
        return false;
      }
      // Uses the same index as IsPathAvailable but also accepts Locked; with three scenarios index
      // 1 is checked, with one scenario index 0.
      return m_ScenariosInOrder[Mathf.Min(1, m_ScenariosInOrder.Count - 1)].CurrentState >= ScenarioData.State.Locked;
    }

    public bool IsPathCompleted()
    {
      if (m_ScenariosInOrder.Count == 0)
      {
        Debug.LogWarning("No scenarios in path");
        return false;
      }
      // Only the last scenario's state decides completion.
      return m_ScenariosInOrder[m_ScenariosInOrder.Count - 1].CurrentState == ScenarioData.State.Completed;
    }

    public bool IsCurrent()
    {
      return m_PathID == GameManager.Instance.ActiveSaveGame.LastPathId;
    }
  }
}
