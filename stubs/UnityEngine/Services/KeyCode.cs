// Stand-in for UnityEngine (Unity engine): KeyCode, the keys the game names, with Unity's values. Not the real library.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }
}
