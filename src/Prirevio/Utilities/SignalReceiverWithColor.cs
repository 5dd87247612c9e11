/*
 * Receiver invoking Color events for matching Color-carrying signal emitters.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public class SignalReceiverWithColor : ParameterizedSignalReceiver<SignalAssetEventPair<Color>, Color>
    {
    }
}
