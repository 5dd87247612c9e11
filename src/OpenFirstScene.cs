using System.Collections;
using CyreFen;
using UnityEngine;

public class OpenFirstScene : MonoBehaviour
{
    public void OnClick()
    {
        var nextScenario = GameSettings.Instance.AllScenarios[0];
        // A first scenario that is not completed reloads its scene; otherwise the world map
        // opens.
        if (nextScenario.CurrentState < ScenarioData.State.Completed)
        {
            SceneManager.Instance.LoadScene(GameSettings.Instance.AllScenarios[0].SceneData, false);
        }
        else
        {
            // The coroutine runs on the GameManager, so it keeps going after this button is
            // destroyed or disabled.
            GameManager.Instance.StartCoroutine(ShowWorldMapDelayed());
        }
    }

    private IEnumerator ShowWorldMapDelayed()
    {
        // Real-time wait, so it still finishes when timeScale is zero.
        yield return new WaitForSecondsRealtime(1f);
        GameManager.Instance.UIManager.WorldMapUI.Show(true, true);
    }
}
