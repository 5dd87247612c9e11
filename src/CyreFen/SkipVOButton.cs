/*
 * Waits until a GameManager exists, then shows or hides this button from the ShowSkipVOButton
 * setting. A click forwards the skip to the scenario manager.
 */
using System.Collections;
using UnityEngine;

namespace CyreFen
{
	public class SkipVOButton : MonoBehaviour
	{
		IEnumerator Start()
		{
			// Polls once per frame because the settings are read only after the manager is
			// available.
			while(GameManager.Instance == null)
			{
				yield return null;
			}
			gameObject.SetActive(GameSettings.Instance.ShowSkipVOButton);
		}

		public void OnSkipClicked()
		{
			ScenarioManager.Instance.OnSkipClicked();
		}
	}
}
