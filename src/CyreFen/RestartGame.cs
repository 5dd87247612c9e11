using UnityEngine;

namespace CyreFen
{
	public class RestartGame : MonoBehaviour
	{
		public void Restart()
		{
			// The end scene is reached paused (WorldMapUI.OnBackPressed), so play resumes here.
			GameManager.Instance.ResumeGame();
			SceneManager.Instance.LoadScene(GameSettings.Instance.SplashScreenSceneData);
		}
	}
}
