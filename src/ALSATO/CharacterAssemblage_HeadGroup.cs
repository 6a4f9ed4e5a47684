/*
 * A head: the prefab of the head group (head, eyes, balloon anchor) put under the character's meshes.
 */
using UnityEngine;

namespace ALSATO
{
    public class CharacterAssemblage_HeadGroup : CharacterAssemblage
    {
        public GameObject headGroup;
    }
}
