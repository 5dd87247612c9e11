/*
 * Signal emitter marker carrying a bool for SignalReceiverWithBool.
 */
namespace Prirevio.Utilities
{
    public class SignalEmitterWithBool : ParameterizedSignalEmitter<bool>
    {
    }
}
