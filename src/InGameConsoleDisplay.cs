/*
 * Polls each frame until GameManager.Instance exists, then shows or hides its object by the
 * in-game console setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameConsoleDisplay : MonoBehaviour
{
    private IEnumerator Start()
    {
        while (CyreFen.GameManager.Instance == null)
        {
            yield return null;
        }

        gameObject.SetActive(GameSettings.Instance.ShowInGameConsole);
    }
}
