/*
 * The projection of the scene. The main camera is orthographic and looks along +z, so a "screen" position is
 * a world x,y on the camera's plane. The ground seen on that plane is a flat navmesh viewed in perspective
 * from eyeHeight, its vanishing line at screen y = horizon: a screen point below the horizon is a navmesh
 * point (x, 0, depth). A world position keeps the screen x,y and takes the depth as z, so z orders
 * what is drawn.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class PlaneProj : Singleton<PlaneProj>
    {
        [SerializeField] float horizon = 6f;
        [SerializeField] float vanishingX = 0f;
        [SerializeField] float eyeHeight = 2f;
        [Tooltip("Screen units per navmesh unit at depth 1")]
        [SerializeField] float focal = 4f;
        [SerializeField] float sortingOrdersPerUnit = 100f;

        const float minDepthGap = 0.01f;

        public static Camera GetMainCamera() => Camera.main;

        public Vector3 ScreenToNavmesh(Vector3 screen)
        {
            float depth = focal * eyeHeight / Mathf.Max(horizon - screen.y, minDepthGap);
            return new Vector3((screen.x - vanishingX) * depth / focal, 0f, depth);
        }

        public Vector3 NavmeshToScreen(Vector3 navmesh)
        {
            float depth = Mathf.Max(navmesh.z, minDepthGap);
            return new Vector3(vanishingX + focal * navmesh.x / depth, horizon - focal * eyeHeight / depth, 0f);
        }

        public Vector3 ScreenToWorld(Vector3 screen) => new Vector3(screen.x, screen.y, ScreenToNavmesh(screen).z);

        public Vector3 WorldToScreen(Vector3 world) => new Vector3(world.x, world.y, 0f);

        public Vector3 WorldToNavmesh(Vector3 world) => ScreenToNavmesh(WorldToScreen(world));

        public Vector3 NavmeshToWorld(Vector3 navmesh) => ScreenToWorld(NavmeshToScreen(navmesh));

        // Nearer (smaller z) is drawn over farther.
        public int GetSortingOrder(float z) => -Mathf.RoundToInt(z * sortingOrdersPerUnit);
    }
}
