/*
 * Sends a character to a destination (a station, an objective, a navmesh point) or straight to an anchor point.
 */
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO.StateParams
{
    public class MoveToParam : ParamForState<States.MoveToState>
    {
        public ICharacterDestination destination;
        public AnchorPoint point;

        public MoveToParam(ICharacterDestination destination)
        {
            this.destination = destination;
        }

        public MoveToParam(AnchorPoint point)
        {
            this.point = point;
        }

        public MoveToParam(Vector3 position, NavmeshPoint.SpaceParam space) : this(new NavmeshPoint(position, space))
        {
        }

        // The point the character walks to; null when there is nowhere to go.
        public AnchorPoint GetPoint(CharacterBehaviour character)
        {
            return point ?? destination?.GetNearestCharacterPoint(character);
        }
    }
}
