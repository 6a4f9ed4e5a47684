/*
 * A Pointable for an element drawn on a UI canvas: activating it takes the canvas depth, by which the pointer picks
 * the nearest pointable, and turns it on or off.
 */
using UnityEngine;

namespace ELRENOR
{
    public class UIPointable : Pointable
    {
        public void ActivateUIPointable(Vector3 canvasPosition, bool active)
        {
            Vector3 position = transformCached.position;
            position.z = canvasPosition.z;
            transformCached.position = position;
            enabled = active;
        }
    }
}
