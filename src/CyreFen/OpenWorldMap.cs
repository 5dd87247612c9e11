/*
 * On click, shows the world map UI held by the game manager's UI manager.
 */
using UnityEngine;

namespace CyreFen
{
	public class OpenWorldMap : MonoBehaviour
	{
		public void OnClick()
		{
			GameManager.Instance.UIManager.WorldMapUI.Show();
		}
	}
}
