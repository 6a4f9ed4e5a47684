/*
 * Places UI prefabs: an instance under a parent that keeps the prefab's anchors, pivot, size and position.
 */
using UnityEngine;

namespace ELRENOR
{
    public static class UI_Helper
    {
        /// <summary>
        /// Instantiates under the parent in local space, then copies the prefab's RectTransform
        /// layout onto the copy, so anchors, size and offsets are the prefab's own.
        /// </summary>
        public static T PopUIPrefabWithAnchors<T>(T prefab, Transform parent) where T : Component
        {
            T instance = Object.Instantiate(prefab, parent, false);
            ApplyRectTransformOnGameObject(instance.gameObject, prefab.GetComponent<RectTransform>());
            return instance;
        }

        public static void ApplyRectTransformOnGameObject(GameObject gameObject, RectTransform source)
        {
            RectTransform target = gameObject.GetComponent<RectTransform>();
            // Returns without change when either side has no RectTransform, or when both are the
            // same component and there is nothing to copy.
            if (!target || !source || target == source)
            {
                return;
            }
            // Anchors and pivot are set before size and anchored position, since those two are
            // read relative to them.
            target.anchorMin = source.anchorMin;
            target.anchorMax = source.anchorMax;
            target.pivot = source.pivot;
            target.sizeDelta = source.sizeDelta;
            target.anchoredPosition = source.anchoredPosition;
            target.localRotation = source.localRotation;
            target.localScale = source.localScale;
        }
    }
}
