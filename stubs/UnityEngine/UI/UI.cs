// Stand-in for the Unity engine: UI state (UnityEngine.UI, TMPro, UnityEngine.Events); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> calls;

        public void AddListener(UnityAction call) { (calls ??= new List<UnityAction>()).Add(call); }
        public void Invoke()
        {
            if (calls == null) return;
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> calls;

        public void AddListener(UnityAction<T0> call) { (calls ??= new List<UnityAction<T0>>()).Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls?.Remove(call); }
        public void Invoke(T0 arg0)
        {
            if (calls == null) return;
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        // Nothing is laid out: a line is taken as 16 units high and a character as 8 units wide.
        private const float LineHeight = 16f;
        private const float CharWidth = 8f;

        [SerializeField] private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public float preferredHeight => m_Text.Split('\n').Length * LineHeight;
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * CharWidth;
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Only this object's own active, enabled and interactable flags count. Unity's Selectable
        /// also becomes non-interactable under a parent CanvasGroup that blocks interaction.
        /// </summary>
        protected bool IsPressable() => gameObject.activeInHierarchy && enabled && m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is never read, so a click with any pointer button presses, and a null
            // argument works too. Unity's Button reacts only to the left button.
            if (IsPressable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group?.toggles.Remove(this); m_Group = value; m_Group?.toggles.Add(this); }
        }

        // In a group, turning one on turns the others off first; the one on stays on when pressed.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) foreach (Toggle other in m_Group.toggles.ToArray()) if (other != this) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // As in Button, the pointer button is ignored. A grouped toggle that is on never
            // switches itself off, the way a Unity ToggleGroup with allowSwitchOff off behaves;
            // this stub has no such switch.
            if (IsPressable() && !(m_IsOn && m_Group != null)) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        /// <summary>
        /// Setting the value only clamps it between the bounds and raises no event. Unity's Slider
        /// also invokes onValueChanged when the clamped value changes.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private Scrollbar m_VerticalScrollbar;

        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public int caretPosition { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = string.Empty;

        public string text { get { return m_text; } set { m_text = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
