// Stand-in for UnityEngine (Unity engine): Application, Screen, Cursor and their enums, settings from the environment. Not the real library.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum CursorMode
    {
        Auto
    }

    public static class Application
    {
        /// <summary>
        /// Read from the UNITY_INTERNET_REACHABILITY variable, defaulting to local network, while
        /// Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY"), true, out NetworkReachability value)
                ? value
                : NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "PersistentData" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version => StandIn.Services.Version;

        /// <summary>
        /// Only prints the URL to the console, while Unity opens it on the device.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void Quit() => StandIn.Player.Quit();
    }

    public static class Screen
    {
        public static int width => Size().width;

        public static int height => Size().height;

        static (int width, int height) Size()
        {
            string[] parts = (Environment.GetEnvironmentVariable("UNITY_SCREEN_SIZE") ?? "").ToLowerInvariant().Split('x');
            if (parts.Length == 2 && int.TryParse(parts[0], out int w) && int.TryParse(parts[1], out int h) && w > 0 && h > 0)
                return (w, h);
            return (1920, 1080);
        }
    }

    public static class Cursor
    {
        internal static Texture2D texture;
        internal static Vector2 hotspot;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}
