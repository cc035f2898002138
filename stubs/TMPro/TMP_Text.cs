// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI): they keep their text and settings; nothing is drawn here.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        /// <summary>Raised whenever any text component's text changes, so the host can show it.</summary>
        public static event Action<TMP_Text, string> TextChanged;

        string shown = "";
        public float fontSize { get; set; } = 36f;

        public virtual string text
        {
            get => shown;
            set
            {
                if (value == shown) return;
                shown = value;
                TextChanged?.Invoke(this, value);
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
