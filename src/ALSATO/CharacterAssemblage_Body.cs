/*
 * A body mesh and the body type (animations) that goes with it.
 */
namespace ALSATO
{
    public class CharacterAssemblage_Body : CharacterAssemblage_SkinnedMesh
    {
        public CharacterBodyType bodyType;
    }
}
