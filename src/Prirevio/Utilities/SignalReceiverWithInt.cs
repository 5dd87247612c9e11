/*
 * Receiver invoking int events for matching int-carrying signal emitters.
 */
namespace Prirevio.Utilities
{
    public class SignalReceiverWithInt : ParameterizedSignalReceiver<SignalAssetEventPair<int>, int>
    {
    }
}
