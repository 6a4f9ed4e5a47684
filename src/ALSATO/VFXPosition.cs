/*
 * Where to show a named visual effect.
 */
using UnityEngine;

namespace ALSATO
{
    public struct VFXPosition
    {
        public Transform transform;
        public string vfxName;

        public VFXPosition(Transform transform, string vfxName)
        {
            this.transform = transform;
            this.vfxName = vfxName;
        }
    }
}
