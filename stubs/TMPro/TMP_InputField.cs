// Stand-in for TextMeshPro's TMP_InputField and the SpriteAssetUtilities namespace: the field keeps its text within
// the character limit, shows it in its text component (masked for passwords, the placeholder while empty), raises
// onValueChanged when the text changes and onEndEdit when it loses the focus. Nothing is typed here: the text is set.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, IDeselectHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected TMP_Text m_TextComponent;
        [SerializeField]
        protected Graphic m_Placeholder;
        [SerializeField]
        protected string m_Text = "";
        [SerializeField]
        int m_CharacterLimit;
        [SerializeField]
        ContentType m_ContentType;
        [SerializeField]
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField]
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public string text { get => m_Text; set => SetText(value, true); }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = value; SetText(m_Text, true); } }
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; UpdateLabel(); } }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public bool isFocused { get; private set; }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>
        /// Only the limit is applied here; TextMeshPro also strips line breaks from single-line
        /// fields and filters characters by the content type.
        /// </summary>
        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            bool changed = value != m_Text;
            m_Text = value;
            UpdateLabel();
            if (changed && notify)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                bool hidden = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                // TextMeshPro masks with the field's asterisk character; this stub always uses
                // '*'.
                m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = m_Text.Length == 0;
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                // Focus is set at once, with no caret, selection or touch keyboard; TextMeshPro
                // defers activation to its next update.
                isFocused = true;
            }
        }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Select();
            ActivateInputField();
        }

        public virtual void OnDeselect(BaseEventData eventData) => DeactivateInputField();

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        internal override string Describe() => "input=\"" + m_Text + "\"" + (IsInteractable() ? "" : " [disabled]");
    }
}

namespace TMPro.SpriteAssetUtilities
{
    public enum SpriteAssetImportFormats { None, TexturePackerJsonArray }
}
