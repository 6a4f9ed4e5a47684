/*
 * A serializable GameEvent whose listeners receive an ICharacterDestination.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CharacterDestinationEvent : GameEvent<ICharacterDestination>
    {
    }
}
