/*
 * Asset, creatable from the Create menu, that stores a cursor texture and its hotspot; the static
 * SetCursor applies one such asset as the system cursor.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    [CreateAssetMenu(fileName = "CursorData", menuName = "Prirevio/Cursor Data")]
    public class CursorData : ScriptableObject
    {
        [SerializeField]
        private Texture2D m_Texture;

        [SerializeField]
        private Vector2 m_Hotspot = Vector2.zero;

        //------------------------------------------------------------------------------------------------------------------
        // Public
        //------------------------------------------------------------------------------------------------------------------
        public static void SetCursor(CursorData cursorData)
        {
            // A null asset or a missing texture leaves the current cursor unchanged.
            if (cursorData == null || cursorData.m_Texture == null)
            {
                return;
            }

            Cursor.SetCursor(cursorData.m_Texture, cursorData.m_Hotspot, CursorMode.Auto);
        }
    }
}
