/*
 * Signal emitter marker carrying a Color for SignalReceiverWithColor.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public class SignalEmitterWithColor : ParameterizedSignalEmitter<Color>
    {
    }
}
