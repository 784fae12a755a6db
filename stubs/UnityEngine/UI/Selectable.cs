// Stand-in for Unity UI's Selectable, Button, Toggle, ToggleGroup, Slider, InputField and Dropdown:
// values the game sets and reads; a change of value runs the onValueChanged listeners and a click
// (Click) runs onClick, as a touch would. Buttons and toggles keep their persistent listeners, which
// Instantiate copies; listeners added by code are not copied.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : EventSystems.UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic { get; set; }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            // Walks every parent CanvasGroup on each call; Unity caches this when groups change
            // and stops at a group with ignoreParentGroups set.
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
                if (!group.interactable)
                    return false;
            return true;
        }

        /// <summary>
        /// Does nothing here; Unity makes this object the EventSystem's current selection.
        /// </summary>
        public virtual void Select()
        {
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>A tap on the button: runs onClick if the button is active and interactable.</summary>
        public bool Click()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            m_OnClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Graphic graphic { get; set; }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                    m_Group.RegisterToggle(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
                return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveToggles().All(t => t == this))
                return;
            m_IsOn = value;
            // The check mark is shown by enabling the graphic; Unity instead fades its alpha to 1
            // or 0.
            if (graphic != null)
                graphic.enabled = value;
            if (value && m_Group != null)
                m_Group.NotifyToggleOn(this);
            if (notify)
                m_OnValueChanged.Invoke(value);
        }

        /// <summary>A tap on the toggle: flips it if it is active and interactable.</summary>
        public bool Click()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            isOn = !isOn;
            return true;
        }
    }

    public class ToggleGroup : EventSystems.UIBehaviour
    {
        private readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
                if (other != toggle && other.isOn)
                    other.isOn = false;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t != null && t.isOn);
        }

        public bool AnyTogglesOn()
        {
            return ActiveToggles().Any();
        }

        public void SetAllTogglesOff()
        {
            bool allow = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle toggle in toggles.ToArray())
                toggle.isOn = false;
            allowSwitchOff = allow;
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Direction direction { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value, true); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value, true); }
        }

        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        /// <summary>
        /// Only clamps, rounds, stores and notifies; Unity also moves fillRect and handleRect to
        /// match the value, which this stub never touches.
        /// </summary>
        private void Set(float input, bool notify)
        {
            float next = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
                next = Mathf.Round(next);
            if (m_Value == next)
                return;
            m_Value = next;
            if (notify)
                m_OnValueChanged.Invoke(next);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
        }

        /// <summary>Setting a new text runs the onValueChanged listeners, as typing does.</summary>
        public string text
        {
            get { return m_Text; }
            set { Set(value, true); }
        }

        public void SetTextWithoutNotify(string input)
        {
            Set(input, false);
        }

        private void Set(string input, bool notify)
        {
            // Only the null-to-empty step and the character limit apply; Unity also drops
            // characters that the content type's validation rejects, such as letters in an
            // IntegerNumber field.
            string next = input ?? "";
            if (m_CharacterLimit > 0 && next.Length > m_CharacterLimit)
                next = next.Substring(0, m_CharacterLimit);
            if (m_Text == next)
                return;
            m_Text = next;
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', next.Length) : next;
            if (placeholder != null)
                placeholder.enabled = next.Length == 0;
            if (notify)
                m_OnValueChanged.Invoke(next);
        }

        public void ActivateInputField()
        {
            // Focuses at once; Unity only flags the field to activate on its next update, so
            // isFocused turns true later there.
            isFocused = true;
        }

        /// <summary>Leaving the field: runs the onEndEdit listeners with the text.</summary>
        public void DeactivateInputField()
        {
            isFocused = false;
            // Runs onEndEdit even if the field was never activated; Unity's DeactivateInputField
            // returns early when the field is not being edited.
            m_OnEndEdit.Invoke(m_Text);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(Sprite image)
            {
                m_Image = image;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Text captionText { get; set; }
        public Image captionImage { get; set; }

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool notify)
        {
            int next = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
            if (m_Value == next)
                return;
            m_Value = next;
            RefreshShownValue();
            if (notify)
                m_OnValueChanged.Invoke(next);
        }

        public void AddOptions(List<OptionData> list)
        {
            m_Options.AddRange(list);
            RefreshShownValue();
        }

        public void AddOptions(List<string> list)
        {
            m_Options.AddRange(list.Select(s => new OptionData(s)));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> list)
        {
            m_Options.AddRange(list.Select(s => new OptionData(s)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            OptionData shown = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (captionText != null)
                captionText.text = shown == null ? "" : shown.text;
            if (captionImage != null)
            {
                captionImage.sprite = shown == null ? null : shown.image;
                captionImage.enabled = captionImage.sprite != null;
            }
        }
    }
}
