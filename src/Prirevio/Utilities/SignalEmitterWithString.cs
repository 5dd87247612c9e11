/*
 * Signal emitter marker carrying a string for SignalReceiverWithString.
 */
namespace Prirevio.Utilities
{
    public class SignalEmitterWithString : ParameterizedSignalEmitter<string>
    {
    }
}
