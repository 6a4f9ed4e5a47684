/*
 * The untyped side of a reference to an asset under Resources: the type it refers to and the asset itself.
 */
using System;

namespace ALSATO
{
    [Serializable]
    public abstract class BaseResourceReference
    {
        public abstract Type ReferenceType { get; }

        public abstract UnityEngine.Object Resource { get; set; }
    }
}
