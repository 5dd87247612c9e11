using UnityEngine;

namespace CyreFen
{
	public class RestartGame : MonoBehaviour
	{
		public void Restart()
		{
			SceneManager.Instance.LoadScene(GameSettings.Instance.SplashScreenSceneData);
		}
	}
}
