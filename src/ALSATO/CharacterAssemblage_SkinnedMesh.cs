/*
 * A character part that is a skinned mesh (a haircut, or a body).
 */
using UnityEngine;

namespace ALSATO
{
    public class CharacterAssemblage_SkinnedMesh : CharacterAssemblage
    {
        public Mesh mesh;
    }
}
