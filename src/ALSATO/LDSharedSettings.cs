/*
 * Level-design settings shared by the level-design tools (navmesh generation, sanity checks).
 */
using UnityEngine;

namespace ALSATO
{
    public class LDSharedSettings : ScriptableObject
    {
    }
}
