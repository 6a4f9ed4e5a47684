/*
 * A character driven by cinematics and mini-games rather than by the level's customer flow.
 */
namespace ALSATO
{
    public class CinematicCharacter : CharacterBehaviour
    {
    }
}
