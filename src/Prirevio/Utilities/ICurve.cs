using UnityEngine;

namespace Prirevio.Utilities
{
    /// <summary>
    /// A curve sampled by t from 0 (start) to 1 (end).
    /// </summary>
    public interface ICurve
    {
        event VoidDelegate UpdatedEvent;

        bool IsValid();
        Vector3 GetPosition(float t);
    }
}
