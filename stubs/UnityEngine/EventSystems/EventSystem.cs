// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, event data, ExecuteEvents (bubbling to the
// nearest handler), EventSystem, UIBehaviour and the raycasters. The pointer input that the player injects is
// dispatched here (Pointer), once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public bool used { get; private set; }
        public void Use() => used = true;
        public void Reset() => used = false;
        public GameObject selectedObject { get => EventSystem.current?.currentSelectedGameObject; set => EventSystem.current?.SetSelectedGameObject(value); }
        /// <summary>
        /// The event system argument is ignored here, so selectedObject always goes through
        /// EventSystem.current, whereas Unity's event data reads and sets the selection on the
        /// event system it was built with.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        /// <summary>
        /// Only the game object is checked in this stub; Unity's isValid also needs a module, which
        /// Pointer never sets.
        /// </summary>
        public bool isValid => gameObject != null;
        public void Clear() => this = default;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject lastPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        /// <summary>
        /// Pointer leaves module unset on every raycast it builds, so enterEventCamera and
        /// pressEventCamera give null here, where Unity gives the raycaster's camera.
        /// </summary>
        public Camera enterEventCamera => pointerCurrentRaycast.module?.eventCamera;
        public Camera pressEventCamera => pointerPressRaycast.module?.eventCamera;
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static T Data<T>(BaseEventData d) where T : BaseEventData => d as T;

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(Data<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(Data<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(Data<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(Data<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(Data<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(Data<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(Data<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(Data<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(Data<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(Data<PointerEventData>(d));
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(Data<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        /// <summary>
        /// Unity sends no events to an object that is not active in the hierarchy; this stub only
        /// filters out disabled Behaviours, so a handler that is not a Behaviour on an inactive
        /// object still receives events.
        /// </summary>
        static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler =>
            go.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => go != null && Handlers<T>(go).Any();

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool any = false;
            foreach (T h in Handlers<T>(target))
            {
                any = true;
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return any;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root?.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject h = GetEventHandler<T>(root);
            Execute(h, eventData, callbackFunction);
            return h;
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current { get => s_Current != null ? s_Current : null; set => s_Current = value; }

        public int pixelDragThreshold = 10;
        public bool sendNavigationEvents = true;
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Fixed to false in this stub; Unity gives true while a SetSelectedGameObject call is
        /// running and refuses a nested one with an error.
        /// </summary>
        public bool alreadySelecting => false;

        protected override void OnEnable()
        {
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        protected override void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected)
            {
                return;
            }
            var data = new BaseEventData(this);
            ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.deselectHandler);
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.selectHandler);
        }

        /// <summary>
        /// The pointer data is ignored here; Unity hands it to the deselect and select handlers
        /// instead of fresh BaseEventData.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => SetSelectedGameObject(selected);

        // The scenes' raycasters are the canvases' GraphicRaycasters only: no physics raycaster reports the world.
        public bool IsPointerOverGameObject() => Pointer.RaycastAll(Input.mousePosition, false).Count > 0;
        /// <summary>
        /// The pointer id is ignored; Unity checks the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        /// <summary>
        /// Only gameObject and screenPosition are filled here, with no module, distance or depth,
        /// and the order comes from Pointer.RaycastAll rather than from the scene's raycasters as
        /// in Unity.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(Pointer.RaycastAll(eventData.position).Select(g => new RaycastResult { gameObject = g, screenPosition = eventData.position }));
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    /// <summary>
    /// Empty here, as is TouchInputModule: these modules process no input, and Pointer dispatches
    /// what the player injects.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule
    {
    }

    public class TouchInputModule : BaseInputModule
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        /// <summary>
        /// Unity's BaseRaycaster leaves eventCamera abstract; here every raycaster reports
        /// Camera.main, and none casts rays itself.
        /// </summary>
        public virtual Camera eventCamera => Camera.main;
        public virtual int sortOrderPriority => 0;
        public virtual int renderOrderPriority => 0;
    }

    public class PhysicsRaycaster : BaseRaycaster
    {
        public LayerMask eventMask = -1;
    }

    public class Physics2DRaycaster : PhysicsRaycaster
    {
    }

    /// <summary>Dispatches the player's pointer input; not an engine type.</summary>
    internal static class Pointer
    {
        /// <summary>Set by the physics stand-in: the collider hit at a screen point, if any.</summary>
        internal static Func<Vector2, GameObject> WorldRaycast;

        static readonly List<Action> queued = new List<Action>();
        static PointerEventData data;

        internal static void Reset()
        {
            queued.Clear();
            data = null;
            EventSystem.current = null;
        }

        internal static void Step()
        {
            foreach (Action a in queued.ToArray())
            {
                a();
            }
            queued.Clear();
        }

        static bool Receives(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.blocksRaycasts)
                    {
                        return false;
                    }
                    if (g.enabled && g.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        internal static void Press(Vector2 p, GameObject target)
        {
            Input.Press(p);
            if (target != null && !Receives(target))
            {
                Debug.LogWarning(Player.PathOf(target) + " does not receive pointer events (a CanvasGroup blocks them)");
                target = null;
            }
            queued.Add(() =>
            {
                var hit = new RaycastResult { gameObject = target, screenPosition = p, worldPosition = target != null ? target.transform.position : default };
                data = new PointerEventData(EventSystem.current)
                {
                    position = p,
                    pressPosition = p,
                    pointerCurrentRaycast = hit,
                    pointerPressRaycast = hit,
                    eligibleForClick = true,
                    clickCount = 1,
                    clickTime = Time.unscaledTime,
                };
                if (target == null)
                {
                    return;
                }
                Enter(target);
                GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                    ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
                data.pointerPress = press;
                data.rawPointerPress = target;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
                if (data.pointerDrag != null)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
                }
            });
        }

        // The pointer moved over another object: the objects it left get exit, those it entered get enter.
        static void Hover(GameObject over)
        {
            if (over == data.pointerEnter)
            {
                return;
            }
            var chain = new List<GameObject>();
            for (Transform t = over != null ? over.transform : null; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            foreach (GameObject left in data.hovered.Where(h => !chain.Contains(h)).ToList())
            {
                data.hovered.Remove(left);
                ExecuteEvents.Execute(left, data, ExecuteEvents.pointerExitHandler);
            }
            data.pointerEnter = over;
            foreach (GameObject entered in chain.Where(g => !data.hovered.Contains(g)).ToList())
            {
                data.hovered.Add(entered);
                ExecuteEvents.Execute(entered, data, ExecuteEvents.pointerEnterHandler);
            }
        }

        static void Enter(GameObject target)
        {
            data.pointerEnter = target;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                data.hovered.Add(t.gameObject);
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            }
        }

        internal static void Move(Vector2 p)
        {
            Input.Move(p);
            queued.Add(() =>
            {
                // Moves with no press in progress send nothing, so hovering without a press raises
                // no enter or exit here, unlike Unity's mouse input.
                if (data == null)
                {
                    return;
                }
                data.delta = p - data.position;
                data.position = p;
                data.pointerCurrentRaycast = new RaycastResult { gameObject = Raycast(p), screenPosition = p };
                Hover(data.pointerCurrentRaycast.gameObject);
                if (data.pointerDrag == null)
                {
                    return;
                }
                // useDragThreshold is ignored, so a drag always waits for the threshold, where
                // Unity starts it at once when that flag is false. Example: press at (0,0), move
                // to (6,8): distance 10 meets the default threshold of 10 and the drag begins.
                if (!data.dragging && (p - data.pressPosition).magnitude >= (EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10))
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                    data.eligibleForClick = false;
                }
                if (data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
            });
        }

        internal static void Release(Vector2 p, GameObject target)
        {
            Input.Release(p);
            queued.Add(() =>
            {
                if (data == null)
                {
                    return;
                }
                data.delta = p - data.position;
                data.position = p;
                data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = p };
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                GameObject click = target != null ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) : null;
                if (data.eligibleForClick && click != null && click == data.pointerPress)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                }
                else if (data.dragging && target != null)
                {
                    ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
                }
                if (data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                }
                foreach (GameObject h in data.hovered)
                {
                    ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                }
                data = null;
            });
        }

        /// <summary>The screen point at the centre of an object: its rectangle on a canvas, else its projection.</summary>
        internal static Vector2 ScreenPosition(GameObject go)
        {
            if (go.transform is RectTransform rt)
            {
                Canvas canvas = go.GetComponentInParent<Canvas>();
                Vector3 center = rt.TransformPoint(rt.rect.center);
                if (canvas == null || canvas.rootCanvas.renderMode != RenderMode.WorldSpace)
                {
                    return center;
                }
                Camera cam = canvas.rootCanvas.worldCamera != null ? canvas.rootCanvas.worldCamera : Camera.main;
                return cam != null ? (Vector2)cam.WorldToScreenPoint(center) : (Vector2)center;
            }
            return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }

        internal static GameObject Raycast(Vector2 p) => RaycastAll(p).FirstOrDefault();

        /// <summary>The objects under a screen point, top first: canvas graphics that a GraphicRaycaster on their canvas sees,
        /// by sorting order, then, as the raycasters answer in turn, the root canvas that came first, then drawing order
        /// within it; then the world.</summary>
        internal static List<GameObject> RaycastAll(Vector2 p, bool withWorld = true)
        {
            var hits = new List<(GameObject go, int order, int root, int index)>();
            var indexOf = new Dictionary<GameObject, int>();
            int index = 0;
            foreach (GameObject go in Player.AllLiveObjects())
            {
                indexOf[go] = ++index;
                if (!go.activeInHierarchy || !(go.transform is RectTransform rt))
                {
                    continue;
                }
                UI.Graphic g = go.GetComponent<UI.Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget || !Receives(go))
                {
                    continue;
                }
                Canvas canvas = g.canvas;
                if (canvas == null || !canvas.enabled || canvas.GetComponent<UI.GraphicRaycaster>()?.enabled != true)
                {
                    continue;
                }
                Vector3[] c = new Vector3[4];
                rt.GetWorldCorners(c);
                Canvas root = canvas.rootCanvas;
                if (root.renderMode == RenderMode.WorldSpace)
                {
                    Camera cam = root.worldCamera != null ? root.worldCamera : Camera.main;
                    if (cam == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        c[i] = cam.WorldToScreenPoint(c[i]);
                    }
                }
                // The hit test uses the axis-aligned box around the four corners, so a rotated
                // rectangle also catches points in the corners of its box, where Unity tests the
                // rotated rectangle itself.
                float xMin = c.Min(v => v.x), xMax = c.Max(v => v.x), yMin = c.Min(v => v.y), yMax = c.Max(v => v.y);
                if (p.x >= xMin && p.x <= xMax && p.y >= yMin && p.y <= yMax && UI.Mask.Reaches(go, p))
                {
                    // Sorting layers are not compared here, unlike Unity's raycast sort. Example:
                    // an overlay canvas with sortingOrder 5 sorts at 1048581, above any camera or
                    // world canvas whose sortingOrder is below 1048576.
                    int order = (root.renderMode == RenderMode.ScreenSpaceOverlay ? 1 << 20 : 0) + canvas.sortingOrder;
                    hits.Add((go, order, indexOf[root.gameObject], index));
                }
            }
            var result = hits.OrderByDescending(h => h.order).ThenBy(h => h.root).ThenByDescending(h => h.index).Select(h => h.go).ToList();
            GameObject world = withWorld ? WorldRaycast?.Invoke(p) : null;
            if (world != null)
            {
                result.Add(world);
            }
            return result;
        }
    }
}
