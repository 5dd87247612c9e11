/*
 * Each frame, shows objectToShow only while the game manager reports the world map or a scenario
 * and the matching flag is set. Otherwise it hides the object, including while no GameManager
 * exists.
 */
using UnityEngine;

namespace CyreFen
{
	public class ShowInGameState : MonoBehaviour
	{
		[SerializeField] private bool showInScenario = false;
		[SerializeField] private bool showInWorldMap = false;
		[SerializeField] private GameObject objectToShow;

		private bool shouldShow = false;

		// Update is called once per frame
		void Update()
		{
			// Checked first so the state queries below never run without a manager.
			if(GameManager.Instance == null)
			{
				shouldShow = false;
			}
			else if(showInWorldMap && GameManager.Instance.IsOnWorldMap())
			{
				shouldShow = true;
			}
			else if(showInScenario && GameManager.Instance.IsInScenario())
			{
				shouldShow = true;
			}
			else
			{
				shouldShow = false;
			}

			// SetActive is called only when the state changes. If objectToShow is this same
			// object, hiding it stops Update, so it would not reappear.
			if(shouldShow != objectToShow.activeSelf)
			{
				objectToShow.SetActive(shouldShow);
			}
		}
	}
}
