// Stand-in for TextMeshPro's TMP_InputField: text with change and submit events, focus, password masking in its label.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum InputType { Standard, AutoCorrect, Password }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string current = "";
        public TMP_Text textComponent { get; set; }
        public InputType inputType { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get => current;
            set
            {
                value ??= "";
                if (value == current) return;
                current = value;
                ForceLabelUpdate();
                onValueChanged.Invoke(current);
            }
        }

        /// <summary>Shows the text in the label, masked with '*' for passwords.</summary>
        public void ForceLabelUpdate()
        {
            if (textComponent) textComponent.text = inputType == InputType.Password ? new string('*', current.Length) : current;
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !interactable) return;
            if (selected != this) Select();
            isFocused = true;
        }

        internal override void OnSelect() => ActivateInputField();
        internal override void OnDeselect() => isFocused = false;

        void OnDisable()
        {
            isFocused = false;
            if (selected == this) selected = null;
        }

        // Enter submits the focused single-line field, as the keyboard event does in Unity.
        void Update()
        {
            // Typed keys never change the text here, since only the text setter does, unlike
            // TextMeshPro, which edits the text from keyboard input while the field is focused.
            if (!isFocused || !(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) return;
            isFocused = false;
            onSubmit.Invoke(current);
        }
    }
}
