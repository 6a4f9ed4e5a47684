// Stand-in for UnityEngine.UI.ScrollRect: dragging moves the content inside the viewport (clamped, elastic or free),
// it keeps moving with its velocity after release when inertial, normalizedPosition reads and sets the content's place,
// scrollbars follow, and onValueChanged is raised at the end of each frame in which the content moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also scrolls with the mouse wheel and has scrollbar visibility and
    /// spacing settings; this stub has neither, so only dragging, scrollbars and normalizedPosition
    /// move the content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        RectTransform m_Content;
        [SerializeField]
        bool m_Horizontal = true;
        [SerializeField]
        bool m_Vertical = true;
        [SerializeField]
        MovementType m_MovementType = MovementType.Elastic;
        [SerializeField]
        float m_Elasticity = 0.1f;
        [SerializeField]
        bool m_Inertia = true;
        [SerializeField]
        float m_DecelerationRate = 0.135f;
        [SerializeField]
        RectTransform m_Viewport;
        [SerializeField]
        Scrollbar m_HorizontalScrollbar;
        [SerializeField]
        Scrollbar m_VerticalScrollbar;
        [SerializeField]
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 pointerStart, contentStart, lastPosition;
        Vector3 previous;
        bool dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set { m_HorizontalScrollbar = value; Listen(); } }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set { m_VerticalScrollbar = value; Listen(); } }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get; set; }
        public RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        // The content's rectangle in the viewport's space.
        Rect ContentBounds()
        {
            if (m_Content == null)
            {
                return viewRect.rect;
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = viewRect.InverseTransformPoint(corners[0]), max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector2 p = viewRect.InverseTransformPoint(corners[i]);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            return new Rect(min, max - min);
        }

        // 0 when the content's start (left or bottom) edge meets the viewport's, 1 when its end edge does.
        float GetNormalizedPosition(int axis)
        {
            Rect b = ContentBounds(), v = viewRect.rect;
            float room = b.size[axis] - v.size[axis];
            return room <= 0f ? 0f : (v.min[axis] - b.min[axis]) / room;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            Rect b = ContentBounds(), v = viewRect.rect;
            float room = b.size[axis] - v.size[axis];
            Vector2 delta = Vector2.zero;
            delta[axis] = v.min[axis] - value * Mathf.Max(0f, room) - b.min[axis];
            Move(delta);
        }

        // Moves the content by a vector in the viewport's space.
        void Move(Vector2 delta)
        {
            if (m_Content != null && delta != Vector2.zero)
            {
                Vector3 world = viewRect.TransformVector(delta);
                m_Content.localPosition += m_Content.parent != null ? m_Content.parent.InverseTransformVector(world) : world;
            }
        }

        // How far the content must move (in the viewport's space) to fill the viewport as far as it can.
        Vector2 Offset()
        {
            Rect b = ContentBounds(), v = viewRect.rect;
            Vector2 offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (!(axis == 0 ? m_Horizontal : m_Vertical) || m_MovementType == MovementType.Unrestricted)
                {
                    continue;
                }
                // Unity places content smaller than the viewport according to the content's pivot;
                // this stub always pins it to the left or top.
                if (b.size[axis] <= v.size[axis])
                {
                    // Content smaller than the view: it stays at the view's top (vertical) or left (horizontal).
                    offset[axis] = axis == 0 ? v.min.x - b.min.x : v.max.y - b.max.y;
                }
                else if (b.min[axis] > v.min[axis])
                {
                    offset[axis] = v.min[axis] - b.min[axis];
                }
                else if (b.max[axis] < v.max[axis])
                {
                    offset[axis] = v.max[axis] - b.max[axis];
                }
            }
            return offset;
        }

        Vector2 PointerInView(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, RectTransformUtility.CameraOf(this), out Vector2 p);
            return p;
        }

        Vector2 ContentInView => m_Content == null ? Vector2.zero : (Vector2)viewRect.InverseTransformPoint(m_Content.position);

        /// <summary>
        /// Unity clears the velocity only for the left button; this stub clears it for any button.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            pointerStart = PointerInView(eventData);
            contentStart = ContentInView;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging)
            {
                return;
            }
            Vector2 target = contentStart + PointerInView(eventData) - pointerStart;
            Vector2 delta = target - ContentInView;
            delta.x = m_Horizontal ? delta.x : 0f;
            delta.y = m_Vertical ? delta.y : 0f;
            Move(delta);
            // Unity's elastic drag holds the overshoot back with a rubber-band curve scaled by the
            // viewport size, not a fixed half.
            Vector2 offset = Offset();
            // Clamped content stops at its edges; elastic content follows the pointer half as far past them.
            Move(m_MovementType == MovementType.Clamped ? offset : m_MovementType == MovementType.Elastic ? offset * 0.5f : Vector2.zero);
        }

        public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;

        public virtual void StopMovement() => velocity = Vector2.zero;

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            Vector2 position = ContentInView;
            if (dragging)
            {
                if (m_Inertia && dt > 0f)
                {
                    velocity = Vector2.Lerp(velocity, (position - lastPosition) / dt, dt * 10f);
                }
            }
            else if (dt > 0f)
            {
                Vector2 offset = Offset();
                Vector2 v = velocity;
                Vector2 move = Vector2.zero;
                for (int axis = 0; axis < 2; axis++)
                {
                    // Unity eases elastic content back with Mathf.SmoothDamp and keeps the
                    // resulting velocity; this stub moves a straight share of the offset each
                    // frame and zeroes the velocity.
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        // Springs back to the edge within about the elasticity time.
                        move[axis] = offset[axis] * Mathf.Min(1f, dt / Mathf.Max(m_Elasticity, 0.0001f));
                        v[axis] = 0f;
                    }
                    else if (m_Inertia)
                    {
                        v[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        v[axis] = Mathf.Abs(v[axis]) < 1f ? 0f : v[axis];
                        move[axis] = v[axis] * dt;
                    }
                    else
                    {
                        v[axis] = 0f;
                    }
                }
                velocity = v;
                Move(move);
                if (m_MovementType == MovementType.Clamped)
                {
                    Move(Offset());
                }
            }
            lastPosition = ContentInView;
            if (m_Content.localPosition != previous)
            {
                previous = m_Content.localPosition;
                UpdateScrollbars();
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        void UpdateScrollbars()
        {
            Rect b = ContentBounds(), v = viewRect.rect;
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.size = b.width > 0f ? Mathf.Clamp01(v.width / b.width) : 1f;
                m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = b.height > 0f ? Mathf.Clamp01(v.height / b.height) : 1f;
                m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            }
        }

        void OnHorizontalBar(float value) => horizontalNormalizedPosition = value;
        void OnVerticalBar(float value) => verticalNormalizedPosition = value;

        void Listen()
        {
            m_HorizontalScrollbar?.onValueChanged.RemoveListener(OnHorizontalBar);
            m_VerticalScrollbar?.onValueChanged.RemoveListener(OnVerticalBar);
            if (IsActive())
            {
                m_HorizontalScrollbar?.onValueChanged.AddListener(OnHorizontalBar);
                m_VerticalScrollbar?.onValueChanged.AddListener(OnVerticalBar);
            }
        }

        protected override void OnEnable()
        {
            Listen();
            if (m_Content != null)
            {
                previous = m_Content.localPosition;
                lastPosition = ContentInView;
            }
        }

        protected override void OnDisable()
        {
            Listen();
            dragging = false;
            velocity = Vector2.zero;
        }
    }
}
