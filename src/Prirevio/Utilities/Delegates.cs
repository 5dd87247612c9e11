using UnityEngine;

namespace Prirevio.Utilities
{
    /// <summary>
    /// Shared callback shapes: one takes nothing, the other a MonoBehaviour.
    /// </summary>
    public delegate void VoidDelegate();
    public delegate void MonoBehaviourDelegate(MonoBehaviour monoBehaviour);
}
