// Stand-in for Unity's UI controls: Selectable, Navigation, ColorBlock, Button, Toggle, ToggleGroup, Slider,
// Scrollbar, ScrollRect, InputField (UnityEngine.UI).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IMoveHandler
    {
        public bool interactable = true;
        public Navigation navigation;
        /// <summary>
        /// Starts all zero here, multiplier included; Unity starts from
        /// ColorBlock.defaultColorBlock, which is white with a multiplier of 1.
        /// </summary>
        public ColorBlock colors;

        /// <summary>
        /// Reads only the flag here; Unity also returns false when a parent CanvasGroup has
        /// interactable turned off.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnLeft() { return navigation.selectOnLeft; }
        public virtual Selectable FindSelectableOnRight() { return navigation.selectOnRight; }
        public virtual Selectable FindSelectableOnUp() { return navigation.selectOnUp; }
        public virtual Selectable FindSelectableOnDown() { return navigation.selectOnDown; }

        // Navigation is taken as explicit: a move goes to the neighbour set for that side.
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: next = FindSelectableOnLeft(); break;
                case MoveDirection.Right: next = FindSelectableOnRight(); break;
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
            }
            if (next != null && next.IsActive() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(next.gameObject, eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        void Press()
        {
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        ToggleGroup toggleGroup;
        bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup = value;
                if (value != null && on && IsActive())
                    value.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get { return on; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (on == value)
                return;
            on = value;
            if (toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive()
                && (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff)))
            {
                on = true;
                toggleGroup.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
                onValueChanged.Invoke(on);
        }

        protected override void OnEnable()
        {
            if (toggleGroup != null && on)
                toggleGroup.NotifyToggleOn(this);
        }

        void Flip()
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Flip();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        IEnumerable<Toggle> Members()
        {
            return FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isActiveAndEnabled);
        }

        /// <summary>
        /// No membership check here; Unity throws ArgumentException when the toggle is not part of
        /// this group.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Members())
            {
                if (t == toggle)
                    continue;
                if (sendCallback)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return Members().Any(t => t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return Members().Where(t => t.isOn); }
    }

    /// <summary>
    /// A move only changes the selection here, through Selectable.OnMove. Unity's Slider steps its
    /// value on a move along its axis when no neighbour is set on that side.
    /// </summary>
    public class Slider : Selectable
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return min; } set { min = value; Set(current, true); } }
        public float maxValue { get { return max; } set { max = value; Set(current, true); } }
        public bool wholeNumbers { get { return whole; } set { whole = value; Set(current, true); } }

        public virtual float value
        {
            get { return whole ? Mathf.Round(current) : current; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole)
                v = Mathf.Round(v);
            if (v == current)
                return;
            current = v;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [System.Serializable] public class ScrollEvent : UnityEvent<float> { }

        float current;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get { return current; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (v == current)
                return;
            current = v;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        Scrollbar vertical;
        /// <summary>
        /// Stored here and changed by deltas, starting at left and top whatever the content's real
        /// place. Unity works the position out from the content's bounds each time it is read.
        /// </summary>
        Vector2 normalized = new Vector2(0f, 1f);

        public RectTransform content;

        public Scrollbar verticalScrollbar
        {
            get { return vertical; }
            set
            {
                if (vertical != null)
                    vertical.onValueChanged.RemoveListener(SetVertical);
                vertical = value;
                if (vertical != null && IsActive())
                    vertical.onValueChanged.AddListener(SetVertical);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return normalized.x; }
            set { Move(value - normalized.x, 0f); }
        }

        public float verticalNormalizedPosition
        {
            get { return normalized.y; }
            set { Move(0f, value - normalized.y); }
        }

        void SetVertical(float value) { verticalNormalizedPosition = value; }

        // Moves the content by the part of it that overflows this view; 1 is top and right, as in the engine.
        void Move(float dx, float dy)
        {
            normalized += new Vector2(dx, dy);
            var view = transform as RectTransform;
            if (content != null && view != null)
            {
                float hiddenX = Mathf.Max(0f, content.rect.width - view.rect.width);
                float hiddenY = Mathf.Max(0f, content.rect.height - view.rect.height);
                content.anchoredPosition -= new Vector2(dx * hiddenX, dy * hiddenY);
            }
            if (vertical != null && dy != 0f)
                vertical.SetValueWithoutNotify(normalized.y);
        }

        protected override void OnEnable()
        {
            if (vertical != null)
                vertical.onValueChanged.AddListener(SetVertical);
        }

        protected override void OnDisable()
        {
            if (vertical != null)
                vertical.onValueChanged.RemoveListener(SetVertical);
        }
    }

    public class InputField : Selectable
    {
        string value = string.Empty;

        public string text
        {
            get { return value; }
            // Only stores the string; Unity also applies validation and the character limit and
            // raises onValueChanged.
            set { this.value = value ?? string.Empty; }
        }
    }
}
