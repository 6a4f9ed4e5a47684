/*
 * A point placed on the screen plane at an offset from its owner, with a direction. Once initialized with
 * the owner's screen position it gives its world and navmesh positions through the plane projection;
 * before that the offset is taken from the screen origin.
 */
using System;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class AnchorPoint
    {
        public Vector2 ScreenOffset;
        public Vector2 ScreenDirection = Vector2.down;

        [NonSerialized] Vector2 origin;
        [NonSerialized] PlaneProj proj;

        PlaneProj Proj => proj ? proj : Singleton<PlaneProj>.Instance;

        public void Initialize(Vector3 ownerScreenPosition, PlaneProj planeProj)
        {
            origin = ownerScreenPosition;
            proj = planeProj;
        }

        public Vector2 ScreenPosition => origin + ScreenOffset;

        public Vector3 WorldPosition => Proj ? Proj.ScreenToWorld(ScreenPosition) : (Vector3)ScreenPosition;

        public Vector3 NavMeshPosition => Proj ? Proj.ScreenToNavmesh(ScreenPosition) : WorldPosition;
    }
}
