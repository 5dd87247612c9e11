/*
 * Signal emitter marker that carries one serialized value of type T to receivers.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    public class ParameterizedSignalEmitter<T> : SignalEmitter
    {
        public T parameter;
    }
}
