/*
 * A plain full-screen panel using only the inherited show and hide behaviour.
 */
using UnityEngine;

namespace CyreFen
{
    public class LoadingUIPanel : FullScreenUIPanel
    {
    }
}
