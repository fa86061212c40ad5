// Stand-in for Unity's engine (UnityEngine.UI): plain widgets that hold state and raise events; written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        /// <summary>
        /// Only None and Automatic exist here; Unity's enum also has Horizontal, Vertical and
        /// Explicit.
        /// </summary>
        public enum Mode { None = 0, Automatic = 3 }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    // Base of the interactive widgets. Keeps a list of the enabled ones for navigation.
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        private bool m_Interactable = true;
        private Navigation m_Navigation = Navigation.defaultNavigation;

        public bool interactable
        {
            get => m_Interactable;
            // Only stores the flag. When set to false, Unity's setter also clears the EventSystem
            // selection if this object holds it.
            set => m_Interactable = value;
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        // As Unity's editor does when the widget is made, the target graphic is the Graphic on
        // the same object.
        public Image image => GetComponent<Graphic>() as Image;

        /// <summary>
        /// Reads only the flag; Unity's also returns false under a non-interactable CanvasGroup.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this)) s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // The nearest enabled, interactable, navigable selectable lying below this one (by world
        // position), or null when this one is not navigable.
        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.None) return null;
            return FindSelectable(Vector3.down);
        }

        private Selectable FindSelectable(Vector3 dir)
        {
            // Measures from pivot to pivot; Unity starts at the edge of this rect and aims at the
            // centres of the other rects.
            Vector3 here = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable s in s_Selectables)
            {
                if (s == this || s == null || !s.IsInteractable() || s.navigation.mode == Navigation.Mode.None) continue;
                Vector3 to = s.transform.position - here;
                float dot = Vector3.Dot(dir, to);
                if (dot <= 0f) continue;
                float score = dot / to.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        // A press on an interactable, navigable widget selects it.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // This handler reacts to any mouse button, as do the click handlers of Button and
            // Toggle; Unity's return early unless the left button was used.
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick ?? (m_OnClick = new ButtonClickedEvent());
            set => m_OnClick = value;
        }

        // onClick runs only when the button is active, enabled and interactable.
        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Press();

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        private bool m_IsOn;

        public ToggleEvent onValueChanged
        {
            get => m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent());
            set => m_OnValueChanged = value;
        }

        // onValueChanged fires when the value changes.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => InternalToggle();

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    /// <summary>
    /// Unlike Unity's, no pointer, drag or move input changes this slider; only code does.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();
        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent());
            set => m_OnValueChanged = value;
        }

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }

        // Clamped to [minValue, maxValue] (rounded when wholeNumbers); onValueChanged fires on change.
        public float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value);
        }

        private void Set(float input)
        {
            float v = m_MinValue < m_MaxValue ? Mathf.Clamp(input, m_MinValue, m_MaxValue) : Mathf.Clamp(input, m_MaxValue, m_MinValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();
        private float m_Value;
        private float m_Size = 0.2f;
        private int m_NumberOfSteps;

        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged ?? (m_OnValueChanged = new ScrollEvent());
            set => m_OnValueChanged = value;
        }

        // 0..1, snapped to the steps when numberOfSteps > 1; onValueChanged fires on change.
        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set
            {
                float before = this.value;
                m_Value = Mathf.Clamp01(value);
                if (before != this.value) onValueChanged.Invoke(this.value);
            }
        }

        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }

        public int numberOfSteps { get => m_NumberOfSteps; set { m_NumberOfSteps = value; this.value = m_Value; } }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        // Moves the value (left to right) by the horizontal drag delta relative to the free width
        // of the bar's rect.
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Unity's handler also needs the left button, and it sets the value from the pointer
            // position while honouring the bar's direction.
            if (eventData == null || !IsActive() || !IsInteractable()) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            float length = rt.rect.width * (1f - m_Size);
            if (length <= 0f) return;
            value = m_Value + eventData.delta.x / length;
        }
    }

    /// <summary>
    /// No click or submit handlers, so the option list never opens, unlike Unity's Dropdown.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            private string m_Text;
            private Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private int m_Value;

        public List<OptionData> options
        {
            get => m_Options ?? (m_Options = new List<OptionData>());
            set => m_Options = value;
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent());
            set => m_OnValueChanged = value;
        }

        // Clamped to the option indices; ignored when there are no options; onValueChanged fires on change.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) this.options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }

    // Holds its text; there is no caret or focus, so a click or submit changes nothing.
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        private string m_Text = "";

        // null reads back as "".
        public string text
        {
            get => m_Text;
            // There are no onValueChanged or end-edit events and no character limit or
            // content-type checks, unlike Unity's InputField.
            set => m_Text = value ?? "";
        }

        public virtual void OnPointerClick(PointerEventData eventData) { }

        public virtual void OnSubmit(BaseEventData eventData) { }
    }
}
