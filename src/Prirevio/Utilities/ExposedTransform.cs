/*
 * Closes ExposedReferenceWrapper over Transform; TransformPlayableAsset stores a list of these.
 */
using System;

namespace Prirevio.Utilities
{
    [Serializable]
    public class ExposedTransform : ExposedReferenceWrapper<UnityEngine.Transform>
    { }
}
