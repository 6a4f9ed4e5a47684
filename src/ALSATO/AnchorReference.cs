/*
 * The anchor points of an object (where characters stand, where balloons and effects appear). The object's
 * Anchor component initializes them from its position; with no point the reference stands for that
 * position itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class AnchorReference
    {
        public List<AnchorPoint> points = new List<AnchorPoint>();

        [NonSerialized] AnchorPoint origin;

        public int Count => points.Count;

        public AnchorPoint this[int index] => points[index];

        public AnchorPoint Modulo(int index) => points[(index % Count + Count) % Count];

        AnchorPoint Origin => origin ?? (origin = new AnchorPoint());

        AnchorPoint First => Count > 0 ? points[0] : Origin;

        public Vector2 ScreenPosition => First.ScreenPosition;

        public Vector3 WorldPosition => First.WorldPosition;

        public void Initialize(Vector3 ownerScreenPosition, PlaneProj planeProj)
        {
            Origin.Initialize(ownerScreenPosition, planeProj);
            foreach (AnchorPoint point in points)
            {
                point.Initialize(ownerScreenPosition, planeProj);
            }
        }
    }
}
