/*
 * Marks a character's head group and keeps its head and the materials it was built with.
 */
using UnityEngine;

namespace ALSATO
{
    public class HeadGroup : MonoBehaviour
    {
        public Transform head;
        public Material headMaterial;
        public Material bodyMaterial;

        public void CopyFrom(HeadGroup other)
        {
            head = other.head;
            headMaterial = other.headMaterial;
            bodyMaterial = other.bodyMaterial;
        }
    }
}
