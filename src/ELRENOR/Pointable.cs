/*
 * A world object the pointer manager can point at: while enabled it is registered with PointerManager, which asks it
 * whether its hitboxes (2D colliders, its own and its children's by default) contain the pointer and tells it when
 * the pointer enters, leaves, presses, releases and clicks it; each of these raises its UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{
    public class Pointable : ELRENORMono
    {
        public bool overridePriority;
        public int priority;
        [SerializeField] protected Collider2D[] hitboxes;

        public UnityEvent OnPointerEnter = new UnityEvent();
        public UnityEvent OnPointerExit = new UnityEvent();
        public UnityEvent OnPointerPressed = new UnityEvent();
        public UnityEvent OnPointerReleased = new UnityEvent();
        public UnityEvent OnPointerClicked = new UnityEvent();

        public bool isPressed { get; private set; }

        protected virtual Collider2D[] Hitboxes =>
            hitboxes != null && hitboxes.Length > 0 ? hitboxes : (hitboxes = GetComponentsInChildren<Collider2D>(true));

        protected virtual void OnEnable()
        {
            PointerManager.AddPointableObject(this);
        }

        protected virtual void OnDisable()
        {
            PointerManager.RemovePointableObject(this);
            isPressed = false;
        }

        public bool HitboxesContainPoint(Vector2 point)
        {
            foreach (Collider2D hitbox in Hitboxes)
            {
                if (hitbox && hitbox.enabled && hitbox.gameObject.activeInHierarchy && hitbox.OverlapPoint(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The corners of the box around the hitboxes, in the order of RectTransform.GetWorldCorners: bottom left,
        /// top left, top right, bottom right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Bounds? box = null;
            foreach (Collider2D hitbox in Hitboxes)
            {
                if (hitbox)
                {
                    Bounds b = hitbox.bounds;
                    if (box.HasValue)
                    {
                        b.Encapsulate(box.Value);
                    }
                    box = b;
                }
            }
            Bounds bounds = box ?? new Bounds(transformCached.position, Vector3.zero);
            Vector3 min = bounds.min, max = bounds.max;
            fourCornersArray[0] = new Vector3(min.x, min.y, bounds.center.z);
            fourCornersArray[1] = new Vector3(min.x, max.y, bounds.center.z);
            fourCornersArray[2] = new Vector3(max.x, max.y, bounds.center.z);
            fourCornersArray[3] = new Vector3(max.x, min.y, bounds.center.z);
        }

        public void SetPointableIsPressed(bool pressed) => isPressed = pressed;

        public void TriggerOnPointerEnter() => OnPointerEnter.Invoke();

        public void TriggerOnPointerExit() => OnPointerExit.Invoke();

        public void TriggerOnPressed()
        {
            isPressed = true;
            OnPointerPressed.Invoke();
        }

        public void TriggerOnReleased() => OnPointerReleased.Invoke();

        public void TriggerOnClicked() => OnPointerClicked.Invoke();
    }
}
