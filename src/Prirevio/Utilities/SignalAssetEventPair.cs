/*
 * Serializable pairing of a signal asset with a UnityEvent taking a T, which
 * ParameterizedSignalReceiver matches against emitters and invokes with their parameter.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [Serializable]
    public class SignalAssetEventPair<T>
    {
        [Serializable]
        public class ParameterizedEvent : UnityEvent<T> { }

        [SerializeField]
        private SignalAsset m_Signal;
        [SerializeField]
        private ParameterizedEvent m_Events;

        public SignalAsset Signal { get { return this.m_Signal; } }
        public ParameterizedEvent Events { get { return this.m_Events; } }
    }
}
