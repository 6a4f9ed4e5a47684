/*
 * Makes the world-space canvases that hold UI shown in the scene (work gauges, balloons) at a world position.
 */
using UnityEngine;

namespace ALSATO
{
    public static class PlaneProjHelper
    {
        // A canvas pixel is a hundredth of a world unit.
        const float canvasScale = 0.01f;

        public static Canvas AddWorldCanvas(string name, Vector3 position, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Canvas));
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            go.transform.localScale = Vector3.one * canvasScale;
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.worldCamera = PlaneProj.GetMainCamera();
            return canvas;
        }

        public static Canvas AddWorkGaugeCanvas(Vector3 position) => AddWorldCanvas("WorkGaugeCanvas", position);
    }
}
