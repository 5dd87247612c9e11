// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by host-registered builders. Not the real library.
using StandIn;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive = 1
    }

    public struct Scene
    {
        internal readonly SceneRecord m_Record;

        internal Scene(SceneRecord record)
        {
            m_Record = record;
        }

        public string name => m_Record?.m_Name;
    }

    public class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Player.ActiveScene);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Player.QueueLoad(sceneName);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Player.QueueUnload(sceneName);
        }
    }
}
