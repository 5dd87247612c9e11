/*
 * On click, marks SignUpClicked as true on the active save game.
 */
using UnityEngine;

namespace CyreFen
{
	public class SetSignUpClickedSaveData : MonoBehaviour
	{
		public void OnClick()
		{
			GameManager.Instance.ActiveSaveGame.SignUpClicked = true;
		}
	}
}
