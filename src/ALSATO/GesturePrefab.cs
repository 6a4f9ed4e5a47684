/*
 * Serializable pairing of a GestureType with the BaseGesture prefab used for it.
 */
using System;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class GesturePrefab
    {
        public GestureType type;

        public BaseGesture prefabForType;
    }
    
}
