// Stand-in for UnityEngine.UI's Toggle, ToggleGroup, Slider and Scrollbar: a click toggles a Toggle (one on at a time
// in a group), a press or drag moves a Slider's or Scrollbar's value to the pointer; each raises onValueChanged and
// shows its value through its checkmark's alpha or its fill and handle anchors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Toggle also flips on a Submit event (ISubmitHandler); this stub reacts only to a
    /// left click.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition { None, Fade }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField]
        ToggleGroup m_Group;
        [SerializeField]
        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return;
            }
            bool grouped = m_Group != null && IsActive();
            // When this is the group's last toggle on and switching off is not allowed, Unity
            // keeps it on but still raises onValueChanged(true); this stub returns without raising
            // anything.
            if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.OthersOn(this))
            {
                return;
            }
            m_IsOn = value;
            if (value && grouped)
            {
                m_Group.NotifyToggleOn(this, notify);
            }
            ShowGraphic(toggleTransition == ToggleTransition.None);
            if (notify)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void ShowGraphic(bool instant) => graphic?.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Group?.RegisterToggle(this);
            ShowGraphic(true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_Group?.UnregisterToggle(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        internal override string Describe() => "[toggle " + (m_IsOn ? "on" : "off") + (IsInteractable() ? "]" : " disabled]");
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        protected override void Start() => EnsureValidState();

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        // Turns the group's other toggles off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unity throws an ArgumentException when the toggle is not registered with the group;
            // this stub accepts any toggle, and null turns every registered toggle off.
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    if (sendCallback)
                    {
                        t.isOn = false;
                    }
                    else
                    {
                        t.SetIsOnWithoutNotify(false);
                    }
                }
            }
        }

        internal bool OthersOn(Toggle toggle) => m_Toggles.Exists(t => t != toggle && t.isOn);
        public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool keep = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            NotifyToggleOn(null, sendCallback);
            m_AllowSwitchOff = keep;
        }

        // Without switching off, one toggle is on: the first on, else the first.
        public void EnsureValidState()
        {
            Toggle on = m_Toggles.FirstOrDefault(t => t.isOn);
            if (on != null)
            {
                NotifyToggleOn(on);
            }
            else if (!m_AllowSwitchOff && m_Toggles.Count > 0)
            {
                m_Toggles[0].isOn = true;
            }
        }
    }

    // A value shown along an axis, set from the pointer's place in a rectangle.
    public abstract class AxisSelectable : Selectable, IInitializePotentialDragHandler, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [SerializeField]
        protected Direction m_Direction;

        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        protected int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        protected bool reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        protected abstract void UpdateVisuals();
        protected abstract void MoveTo(float position);

        // Anchors a rectangle over [from, to] of its parent along the axis (reversed if need be), fully across it.
        protected void Anchor(RectTransform rect, float from, float to)
        {
            if (rect == null)
            {
                return;
            }
            Vector2 min = Vector2.zero, max = Vector2.one;
            min[axis] = reverse ? 1f - to : from;
            max[axis] = reverse ? 1f - from : to;
            rect.anchorMin = min;
            rect.anchorMax = max;
        }

        // The pointer's place in the area, 0 at the start of the direction and 1 at its end.
        protected void Follow(PointerEventData eventData, RectTransform area)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            area = area != null ? area : (RectTransform)transform;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, RectTransformUtility.CameraOf(this), out Vector2 local)
                && area.rect.size[axis] > 0f)
            {
                float n = Mathf.Clamp01((local[axis] - area.rect.min[axis]) / area.rect.size[axis]);
                MoveTo(reverse ? 1f - n : n);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateVisuals();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
        public abstract void OnDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Unity's Slider also changes its value with arrow-key navigation by overriding OnMove; this
    /// Slider does not, so only the pointer changes it.
    /// </summary>
    public class Slider : AxisSelectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        RectTransform m_FillRect;
        [SerializeField]
        RectTransform m_HandleRect;
        [SerializeField]
        float m_MinValue;
        [SerializeField]
        float m_MaxValue = 1f;
        [SerializeField]
        bool m_WholeNumbers;
        [SerializeField]
        protected float m_Value;
        [SerializeField]
        SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get => m_FillRect; set { m_FillRect = value; UpdateVisuals(); } }
        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        /// <summary>
        /// In Unity, changing minValue, maxValue or wholeNumbers re-clamps with the callback and
        /// always redraws; here a re-clamp raises no onValueChanged, and nothing is redrawn while
        /// the clamped value stays the same.
        /// </summary>
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.InverseLerp(m_MinValue, m_MaxValue, value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            v = m_WholeNumbers ? Mathf.Round(v) : v;
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            UpdateVisuals();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(v);
            }
        }

        protected override void UpdateVisuals()
        {
            float n = normalizedValue;
            Anchor(m_FillRect, 0f, n);
            Anchor(m_HandleRect, n, n);
        }

        protected override void MoveTo(float position) => normalizedValue = position;

        RectTransform Area => (m_HandleRect != null ? m_HandleRect.parent : m_FillRect != null ? m_FillRect.parent : null) as RectTransform;

        /// <summary>
        /// Unity keeps the pointer's offset from the handle when the press lands on it, so the
        /// handle does not jump; this stub always sets the value straight from the pointer.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Follow(eventData, Area);
        }

        public override void OnDrag(PointerEventData eventData) => Follow(eventData, Area);

        internal override string Describe() => "[slider value=" + value.ToString("0.###", CultureInfo.InvariantCulture) + (IsInteractable() ? "]" : " disabled]");
    }

    public class Scrollbar : AxisSelectable, IBeginDragHandler
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        RectTransform m_HandleRect;
        [SerializeField]
        float m_Value;
        [SerializeField]
        float m_Size = 0.2f;
        [SerializeField]
        int m_NumberOfSteps;
        [SerializeField]
        ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public float size { get => m_Size; set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
        public int numberOfSteps { get => m_NumberOfSteps; set { m_NumberOfSteps = value; Set(m_Value, false); } }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float value
        {
            get => m_NumberOfSteps > 1 ? Mathf.Round(m_Value * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1) : m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback)
        {
            float before = value;
            m_Value = Mathf.Clamp01(input);
            UpdateVisuals();
            if (sendCallback && before != value)
            {
                m_OnValueChanged.Invoke(value);
            }
        }

        protected override void UpdateVisuals()
        {
            float start = value * (1f - m_Size);
            Anchor(m_HandleRect, start, start + m_Size);
        }

        // The handle's centre goes to the pointer.
        protected override void MoveTo(float position) => value = m_Size >= 1f ? 0f : (position - m_Size / 2f) / (1f - m_Size);

        RectTransform Area => m_HandleRect != null ? m_HandleRect.parent as RectTransform : null;

        /// <summary>
        /// Unity pages the value by the handle's size toward a press outside the handle, repeating
        /// while held, and keeps the grab offset when dragging; this stub centres the handle on the
        /// pointer at once.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Follow(eventData, Area);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) => Follow(eventData, Area);
        public override void OnDrag(PointerEventData eventData) => Follow(eventData, Area);
        internal override string Describe() => "[scrollbar value=" + value.ToString("0.###", CultureInfo.InvariantCulture) + "]";
    }
}
