/*
 * Receiver invoking string events for matching string-carrying signal emitters.
 */
namespace Prirevio.Utilities
{
    public class SignalReceiverWithString : ParameterizedSignalReceiver<SignalAssetEventPair<string>, string>
    {
    }
}
