/*
 * Signal emitter marker carrying a float for SignalReceiverWithFloat.
 */
namespace Prirevio.Utilities
{
    public class SignalEmitterWithFloat : ParameterizedSignalEmitter<float>
    {
    }
}
