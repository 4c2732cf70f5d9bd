// Stand-in for the Unity engine (headless): UI controls (Selectable, Button, Toggle, ToggleGroup, InputField, Dropdown, Slider)
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        bool m_Interactable = true;
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }
        /// <summary>
        /// Only the interactable flag counts here, unlike Unity, whose IsInteractable also returns
        /// false when an enclosing CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        // Automatic navigation without a layout: the next active, interactable Selectable after this one
        // in hierarchy order under the same root object (the canvas), or null at the end.
        public Selectable FindSelectableOnDown()
        {
            var root = transform;
            while (root.parent != null) root = root.parent;
            var all = new List<Selectable>();
            Collect(root, all);
            int i = all.IndexOf(this);
            return all.Skip(i + 1).FirstOrDefault(s => s.IsActive() && s.IsInteractable());
        }

        static void Collect(Transform t, List<Selectable> into)
        {
            into.AddRange(t.gameObject.GetComponents<Selectable>());
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), into);
        }

        /// <summary>
        /// Empty in this stub, so selecting or deselecting changes no visual state, unlike Unity's
        /// Selectable, which runs its colour or sprite transition on both.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>
    /// Clicks arrive only through OnPointerClick, unlike Unity's Button, which also reacts to the
    /// submit input.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (value != null && IsActive()) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); }
            }
        }

        protected override void OnEnable() { base.OnEnable(); if (m_Group != null) m_Group.RegisterToggle(this); }
        protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); base.OnDisable(); }

        // In an active group a toggle turned on switches the others off; the last one on stays on
        // unless the group allows switching off (the callback then still reports true).
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, notify);
            }
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        internal void UnregisterToggle(Toggle t) => m_Toggles.Remove(t);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_Toggles.ToArray())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);

        // At start a group that can't be all off gets its first toggle on, and at most one stays on.
        protected override void Start()
        {
            base.Start();
            var on = m_Toggles.Where(t => t.isOn).ToList();
            if (on.Count > 1) NotifyToggleOn(on[0]);
            else if (on.Count == 0 && !allowSwitchOff && m_Toggles.Count > 0) m_Toggles[0].isOn = true;
        }
    }

    // Focus (isFocused) comes from ActivateInputField, a click, or being selected in the EventSystem.
    // While focused, Return in its Update ends editing (onEndEdit with the text), Escape restores the
    // text it had when focused and ends editing; losing the selection or being disabled ends it too.
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        string m_Text = "", m_Original = "";
        ContentType m_ContentType;
        bool m_Focused;

        public bool isFocused => m_Focused;
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; UpdateLabel(); } }

        public string text
        {
            get => m_Text;
            set
            {
                // Any string is stored as given, unlike Unity, which filters the text through the
                // character validation that goes with the content type, such as IntegerNumber.
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }

        void UpdateLabel()
        {
            if (textComponent != null) textComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
            if (!m_Focused) m_Original = m_Text;
            m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }

        /// <summary>
        /// Only Return and Escape are read here, so typed characters never reach the text and it
        /// changes only through the text property, unlike Unity's InputField, which inserts
        /// keyboard input while focused.
        /// </summary>
        void Update()
        {
            if (!m_Focused) return;
            if (Input.GetKeyDown(KeyCode.Return)) DeactivateInputField();
            else if (Input.GetKeyDown(KeyCode.Escape)) { text = m_Original; DeactivateInputField(); }
        }
    }

    /// <summary>
    /// Nothing opens an option list here, unlike Unity's Dropdown, which shows one on click, so the
    /// choice changes only through value.
    /// </summary>
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();
        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public List<OptionData> options => m_Options;

        // Like Unity at play time: out-of-range values clamp, an unchanged value or an empty list does nothing.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }

        protected override void Start() { base.Start(); RefreshShownValue(); }
    }

    /// <summary>
    /// No handle or fill is drawn and no dragging is handled, unlike Unity's Slider, and with no
    /// wholeNumbers rounding the value is only clamped, so minValue 0 and maxValue 1 turn 1.7 into
    /// 1.
    /// </summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_Min, m_Max = 1, m_Value;

        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_Min, m_Max);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }
}
