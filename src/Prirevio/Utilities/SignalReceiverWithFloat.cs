/*
 * Receiver invoking float events for matching float-carrying signal emitters.
 */
namespace Prirevio.Utilities
{
    public class SignalReceiverWithFloat : ParameterizedSignalReceiver<SignalAssetEventPair<float>, float>
    {
    }
}
