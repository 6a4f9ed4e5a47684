/*
 * A destination at a given position, on the screen plane or in the world.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class NavmeshPoint : ICharacterDestination
    {
        public enum SpaceParam
        {
            ScreenSpace,
            WorldSpace
        }

        readonly Vector3 position;
        readonly SpaceParam space;
        /// <summary>
        /// One AnchorPoint is reused. Every call reinitializes it and returns the same instance.
        /// </summary>
        readonly AnchorPoint point = new AnchorPoint();

        public NavmeshPoint(Vector3 position, SpaceParam space)
        {
            this.position = position;
            this.space = space;
        }

        public string name => "NavmeshPoint " + position;

        public AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
        {
            var proj = Singleton<PlaneProj>.Instance;
            // World-space positions are reduced to screen x,y when a PlaneProj exists.
            // Screen-space positions, and any position when there is no PlaneProj, are passed
            // through unchanged.
            point.Initialize(space == SpaceParam.WorldSpace && proj ? proj.WorldToScreen(position) : position, proj);
            return point;
        }
    }
}
