/*
 * Serializable wrapper around an ExposedReference; Resolve looks the referenced object up through
 * the given playable graph's resolver, so lists of these can be stored and resolved at graph build
 * time.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    [Serializable]
    public class ExposedReferenceWrapper<T> where T : UnityEngine.Object
    {
        [SerializeField]
        private ExposedReference<T> m_ExposedReference;

        public ExposedReference<T> ExposedReference { get { return this.m_ExposedReference; } }

        public T Resolve(PlayableGraph graph)
        {
            return this.ExposedReference.Resolve(graph.GetResolver());
        }
    }
}
