/*
 * Receiver invoking bool events for matching bool-carrying signal emitters.
 */
namespace Prirevio.Utilities
{
    public class SignalReceiverWithBool : ParameterizedSignalReceiver<SignalAssetEventPair<bool>, bool>
    {
    }
}
