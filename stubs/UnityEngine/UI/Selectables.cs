// Stand-in for UnityEngine.UI's Selectable, Button and Slider: state and events as Unity keeps them; the host clicks through onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        internal static Selectable selected;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public bool interactable { get; set; } = true;
        protected bool isPointerDown { get; set; }

        void Awake()
        {
            if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
        }

        public virtual void Select()
        {
            if (selected == this) return;
            Selectable previous = selected;
            selected = this;
            if (previous) previous.OnDeselect();
            OnSelect();
        }

        internal virtual void OnSelect() { }
        internal virtual void OnDeselect() { }

        /// <summary>
        /// eventData is ignored, so any button selects, unlike Unity, which reacts only to the left
        /// button.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable) return;
            Select();
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData) => isPointerDown = false;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// The range stays 0 to 1, while Unity's Slider lets minValue and maxValue change it.
        /// </summary>
        float min, max = 1f, current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value { get => current; set => Set(value); }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, min, max);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(current);
        }
    }
}
