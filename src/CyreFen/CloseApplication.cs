/*
 * Exposes Close, which quits the running player through Application.Quit.
 */
using UnityEngine;

namespace CyreFen
{
    public class CloseApplication : MonoBehaviour
    {
        public void Close()
        {
            Application.Quit();
        }
    }
}
