/*
 * Destinations that return the anchor point nearest a given character and expose a name.
 */
namespace ALSATO
{
    public interface ICharacterDestination
    {
        AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character);
        string name { get; }
    }
}
