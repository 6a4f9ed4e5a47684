/*
 * Helpers on the engine's objects: transform resets, searches and paths, children, components, coroutines, animator
 * parameters, world corners and types.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace ELRENOR
{
    public static class UnityExtensions
    {
        public static void Reset(this Transform transform)
        {
            transform.ResetPositionAndRotation();
            transform.localScale = Vector3.one;
        }

        public static void ResetPositionAndRotation(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// The first descendant with that name, depth first, or null.
        /// </summary>
        public static Transform FindRecursive(this Transform transform, string name)
        {
            foreach (Transform child in transform)
            {
                Transform found = child.name == name ? child : child.FindRecursive(name);
                if (found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// "Root/Parent/Object"; with includeScene, the scene's name and a colon come first.
        /// </summary>
        public static string HierarchyPath(this Transform transform, bool includeScene = false)
        {
            string path = transform.name;
            for (Transform parent = transform.parent; parent; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            return includeScene ? transform.gameObject.scene.name + ":" + path : path;
        }

        public static void DestroyAllChildren(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public static void DestroyAllChildren(this GameObject gameObject) => gameObject.transform.DestroyAllChildren();

        public static void SetChildrenActive(this Transform transform, bool active)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(active);
            }
        }

        public static void SetChildrenActive(this GameObject gameObject, bool active) => gameObject.transform.SetChildrenActive(active);

        public static T EnsureExists<T>(this GameObject gameObject) where T : Component =>
            gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();

        public static Component EnsureExists(this GameObject gameObject, Type type) =>
            gameObject.GetComponent(type) ?? gameObject.AddComponent(type);

        /// <summary>
        /// Stops the coroutine if it runs and forgets it.
        /// </summary>
        public static void DestroyCoroutine(this MonoBehaviour behaviour, ref Coroutine coroutine)
        {
            if (coroutine != null)
            {
                behaviour.StopCoroutine(coroutine);
                coroutine = null;
            }
        }

        public static void StopAndStartCoroutine(this MonoBehaviour behaviour, ref Coroutine coroutine, IEnumerator routine)
        {
            behaviour.DestroyCoroutine(ref coroutine);
            coroutine = behaviour.StartCoroutine(routine);
        }

        public static bool HasProperty(this Animator animator, string name) => animator.parameters.Any(p => p.name == name);

        /// <summary>
        /// The centre of a rect of a screen-space overlay canvas, whose world space is the screen's pixels.
        /// </summary>
        public static Vector3 GetCenterFromScreenUIOverlayToScreenCoordinates(this RectTransform rectTransform)
        {
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            return (corners[0] + corners[2]) / 2f;
        }

        /// <summary>
        /// The corners of the box around the object's renderers, aligned on parent's axes (the world's when null), in
        /// the order of RectTransform.GetWorldCorners: bottom left, top left, top right, bottom right.
        /// </summary>
        public static void GetWorldCorners(this GameObject gameObject, Vector3[] fourCornersArray, Transform parent)
        {
            Vector3 ToLocal(Vector3 p) => parent ? parent.InverseTransformPoint(p) : p;
            var box = new Bounds(ToLocal(gameObject.transform.position), Vector3.zero);
            bool first = true;
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
            {
                Bounds b = renderer.bounds;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = ToLocal(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z));
                    box = first ? new Bounds(corner, Vector3.zero) : box;
                    box.Encapsulate(corner);
                    first = false;
                }
            }
            Vector3 min = box.min, max = box.max;
            fourCornersArray[0] = new Vector3(min.x, min.y, box.center.z);
            fourCornersArray[1] = new Vector3(min.x, max.y, box.center.z);
            fourCornersArray[2] = new Vector3(max.x, max.y, box.center.z);
            fourCornersArray[3] = new Vector3(max.x, min.y, box.center.z);
            for (int i = 0; parent && i < 4; i++)
            {
                fourCornersArray[i] = parent.TransformPoint(fourCornersArray[i]);
            }
        }

        public static bool DerivesFrom(this Type type, Type baseType) => baseType.IsAssignableFrom(type);
    }
}
