// Part of the engine stand-in (stubs/UnityEngine): selectable UI controls (Button, Toggle and ToggleGroup, InputField, Slider, Scrollbar, ScrollRect, Dropdown).
// They keep their values and fire their events when the values change or when pointer events reach them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// The phone's on-screen keyboard, which a focused InputField opens: what is typed is its text, and its done key
    /// closes it (EngineLoop.Type).
    /// </summary>
    public class TouchScreenKeyboard
    {
        public string text { get; set; } = string.Empty;
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
    }
}

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger { get; set; } = "Normal";
        public string highlightedTrigger { get; set; } = "Highlighted";
        public string pressedTrigger { get; set; } = "Pressed";
        public string disabledTrigger { get; set; } = "Disabled";
    }

    /// <summary>
    /// Tracks pointer and selection state and shows it through its transition. A CanvasGroup above it that is not
    /// interactable makes it not interactable.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        private bool m_Interactable = true;
        private bool isPointerInside, isPointerDown, hasSelection;

        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public AnimationTriggers animationTriggers { get; set; } = new AnimationTriggers();
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                DoStateTransition(currentSelectionState, false);
            }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                return isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (targetGraphic == null) targetGraphic = gameObject.find(typeof(Graphic)) as Graphic;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            hasSelection = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            isPointerInside = isPointerDown = hasSelection = false;
            base.OnDisable();
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unlike Unity, this walk does not stop at a CanvasGroup that has ignoreParentGroups
            // set. Groups above such a group still make the control not interactable.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy) return;
            Color tint;
            string trigger;
            switch (state)
            {
                case SelectionState.Highlighted: tint = colors.highlightedColor; trigger = animationTriggers.highlightedTrigger; break;
                case SelectionState.Pressed: tint = colors.pressedColor; trigger = animationTriggers.pressedTrigger; break;
                case SelectionState.Disabled: tint = colors.disabledColor; trigger = animationTriggers.disabledTrigger; break;
                default: tint = colors.normalColor; trigger = animationTriggers.normalTrigger; break;
            }
            // Transition.SpriteSwap has no effect in this stub. Unity swaps the target Image's
            // sprite for the one its spriteState gives for the state.
            if (transition == Transition.ColorTint && targetGraphic != null)
                targetGraphic.CrossFadeColor(tint * colors.colorMultiplier, instant ? 0f : colors.fadeDuration, true, true);
            else if (transition == Transition.Animation && animator != null)
                animator.SetTrigger(trigger);
        }

        private void evaluate() { if (IsActive()) DoStateTransition(currentSelectionState, false); }

        /// <summary>A left press selects the control (when interactable) and shows it pressed.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            evaluate();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            evaluate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; evaluate(); }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; evaluate(); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; evaluate(); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; evaluate(); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A left click fires onClick while the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group?._toggles.Remove(this); m_Group = value; m_Group?._toggles.Add(this); }
        }

        /// <summary>
        /// A change fires onValueChanged. In an active group a toggle turned on turns the group's others off, and the
        /// only one on stays on unless the group allows switching off (a touch on the selected tab leaves it selected).
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.allowSwitchOff && !m_Group._toggles.Any(t => t.m_IsOn && t.IsActive())))
                {
                    m_IsOn = true;
                    foreach (Toggle other in m_Group._toggles.ToArray()) if (other != this && other.IsActive()) other.isOn = false;
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>Tabs: toggles of which one is on at a time.</summary>
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }
    }

    /// <summary>
    /// A click (or selection) focuses the field and opens the phone's keyboard, whose text the field takes each frame;
    /// the keyboard's done, deselecting it or DeactivateInputField ends the edit and fires onEndEdit (the done after the
    /// frame's Update, so the field is still focused there). Setting text fires onValueChanged when it changes.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        protected TouchScreenKeyboard m_Keyboard;
        private string m_Text = string.Empty;
        private bool m_AllowInput;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused { get { return m_AllowInput; } }
        public TouchScreenKeyboard touchScreenKeyboard { get { return m_Keyboard; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                // Unity's setter also cuts the text to the field's character limit and applies its
                // content validation. This stub stores any string as given.
                m_Text = value;
                if (m_Keyboard != null) m_Keyboard.text = m_Text;
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            // Unity delays the focus to the field's next LateUpdate and opens the keyboard through
            // TouchScreenKeyboard.Open. Here the field is focused and its keyboard made at once,
            // so isFocused is already true when the call returns.
            if (!IsActive() || !IsInteractable() || m_AllowInput) return;
            m_AllowInput = true;
            m_Keyboard = new TouchScreenKeyboard { text = m_Text };
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_Keyboard = null;
            if (IsInteractable()) onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }

        protected virtual void LateUpdate()
        {
            if (m_Keyboard == null) return;
            text = m_Keyboard.text;
            // wasCanceled is never read here, so a cancelled keyboard neither ends the edit nor
            // undoes it. Unity puts back the text the field had before the edit.
            if (m_Keyboard.done) DeactivateInputField();
        }
    }

    /// <summary>value stays within minValue..maxValue; a change fires onValueChanged and stretches fillRect.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float m_MinValue, m_MaxValue = 1f, m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public RectTransform fillRect { get; set; }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; set(m_Value); } }
        public virtual float value { get { return m_Value; } set { set(value); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private void set(float input)
        {
            // Unlike Unity, there is no wholeNumbers rounding. The fill is set only through
            // anchorMax.x, as for a left-to-right slider, since this stub has no direction
            // setting.
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (fillRect != null)
            {
                var max = fillRect.anchorMax;
                max.x = Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, v);
                fillRect.anchorMax = max;
            }
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        private float m_Value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>Kept within 0..1; a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set { value = Mathf.Clamp01(value); if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    /// <summary>Keeps its scroll position; a change of it fires onValueChanged with the new normalized position.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f), m_Velocity;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform viewport { get; set; }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set
            {
                // The position is only stored, no content is moved, and onValueChanged fires from
                // the setter. Unity moves the content to match and reports the change from its
                // LateUpdate.
                if (m_NormalizedPosition.y == value) return;
                m_NormalizedPosition = new Vector2(m_NormalizedPosition.x, value);
                onValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Kept within the options; a change fires onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
        }

        private GameObject m_List;

        /// <summary>A click shows the options, as the engine's list does ("Dropdown List", an item "Item i: text" each).</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) Show();
        }

        /// <summary>A click on an item picks its option and hides the list.</summary>
        public void Show()
        {
            if (m_List != null) return;
            m_List = new GameObject("Dropdown List");
            m_List.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + options[i].text).AddComponent<Toggle>();
                item.transform.SetParent(m_List.transform, false);
                item.isOn = i == value;
                item.onValueChanged.AddListener(_ => { value = index; Hide(); });
            }
        }

        public void Hide()
        {
            // Unity fades the list out and destroys it after a short delay. Here it is destroyed
            // at once.
            if (m_List != null) Destroy(m_List);
            m_List = null;
        }
    }
}
