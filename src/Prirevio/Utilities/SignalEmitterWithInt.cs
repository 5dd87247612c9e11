/*
 * Signal emitter marker carrying an int for SignalReceiverWithInt.
 */
namespace Prirevio.Utilities
{
    public class SignalEmitterWithInt : ParameterizedSignalEmitter<int>
    {
    }
}
