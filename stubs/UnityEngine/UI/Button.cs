// Stand-in for UnityEngine.UI's Selectable and Button: interactable (also through parent CanvasGroups), the colour
// tint or sprite swap of the pointer states, and a click that reaches an interactable, active button invokes onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Tracks whether the pointer is inside or pressed, checks interactability through the
    /// component's flag and any enabled CanvasGroups up the parents, and shows the resulting state
    /// as a colour tint or sprite swap. A Button invokes onClick on a click only when it is active
    /// and interactable.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField]
        bool m_Interactable = true;
        [SerializeField]
        Graphic m_TargetGraphic;
        [SerializeField]
        Transition m_Transition = Transition.ColorTint;
        [SerializeField]
        ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField]
        SpriteState m_SpriteState;

        public bool interactable { get => m_Interactable; set { m_Interactable = value; UpdateState(false); } }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set { m_Colors = value; UpdateState(true); } }
        public SpriteState spriteState { get => m_SpriteState; set { m_SpriteState = value; UpdateState(true); } }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable() => UpdateState(true);

        protected override void OnDisable()
        {
            isPointerDown = isPointerInside = false;
        }

        // Shows the state (disabled, pressed, highlighted or normal) through the transition.
        protected void UpdateState(bool instant)
        {
            if (!IsActive())
            {
                return;
            }
            int state = !IsInteractable() ? 3 : isPointerDown ? 2 : isPointerInside ? 1 : 0;
            // Only colour tint and sprite swap are shown here; with the Animation transition
            // nothing happens, whereas Unity sets the matching trigger on the Animator.
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
            {
                Color c = state == 3 ? m_Colors.disabledColor : state == 2 ? m_Colors.pressedColor : state == 1 ? m_Colors.highlightedColor : m_Colors.normalColor;
                m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
            }
            else if (m_Transition == Transition.SpriteSwap && image != null)
            {
                image.overrideSprite = state == 3 ? m_SpriteState.disabledSprite : state == 2 ? m_SpriteState.pressedSprite : state == 1 ? m_SpriteState.highlightedSprite : null;
            }
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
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

        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        /// <summary>
        /// The event's button is ignored and nothing is selected here, while Unity reacts only to
        /// the left button and selects the object on press.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => SetPointer(isPointerInside, true);
        public virtual void OnPointerUp(PointerEventData eventData) => SetPointer(isPointerInside, false);
        public virtual void OnPointerEnter(PointerEventData eventData) => SetPointer(true, isPointerDown);
        public virtual void OnPointerExit(PointerEventData eventData) => SetPointer(false, isPointerDown);

        void SetPointer(bool inside, bool down)
        {
            isPointerInside = inside;
            isPointerDown = down;
            UpdateState(false);
        }

        internal override string Describe() => "[" + GetType().Name.ToLowerInvariant() + (IsInteractable() ? "]" : " disabled]");
    }

    [Serializable]
    public struct ColorBlock
    {
        [SerializeField]
        Color m_NormalColor, m_HighlightedColor, m_PressedColor, m_DisabledColor;
        [SerializeField]
        float m_ColorMultiplier, m_FadeDuration;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
        public float colorMultiplier { get => m_ColorMultiplier; set => m_ColorMultiplier = value; }
        public float fadeDuration { get => m_FadeDuration; set => m_FadeDuration = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = Color.white,
            m_HighlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            m_PressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            m_ColorMultiplier = 1f,
            m_FadeDuration = 0.1f,
        };
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField]
        Sprite m_HighlightedSprite, m_PressedSprite, m_DisabledSprite;

        public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
        public Sprite disabledSprite { get => m_DisabledSprite; set => m_DisabledSprite = value; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics = true;
        /// <summary>
        /// Gives the canvas's world camera in every render mode here; Unity gives null for a
        /// screen-space overlay canvas.
        /// </summary>
        public override Camera eventCamera => GetComponent<Canvas>()?.worldCamera;
    }
}
