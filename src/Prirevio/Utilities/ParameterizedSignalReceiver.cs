/*
 * Component receiving Timeline notifications; for each emitter carrying a U parameter it invokes,
 * in list order, the events of every pair whose signal asset equals the emitter's asset, passing
 * the parameter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    public class ParameterizedSignalReceiver<T, U> : MonoBehaviour, INotificationReceiver where T : SignalAssetEventPair<U>
    {
        [SerializeField]
        private List<T> m_SignalAssetEventPairs;

        public void OnNotify(Playable origin, INotification notification, object context)
        {
            // Other notifications, including plain signal emitters and emitters of another
            // parameter type, fail this cast and are ignored.
            ParameterizedSignalEmitter<U> signalEmitter = notification as ParameterizedSignalEmitter<U>;
            if (signalEmitter != null)
            {
                foreach (T signalAssetEventPair in this.m_SignalAssetEventPairs.Where(x => x.Signal == signalEmitter.asset))
                {
                    signalAssetEventPair.Events.Invoke(signalEmitter.parameter);
                }
            }
        }
    }
}
