// Stand-in for TextMesh Pro (TMPro): text that keeps its string and splits into pages at <page>
// tags, an input field and a dropdown that raise their events as the package's do. Nothing is drawn;
// preferred sizes are estimated from the characters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int pageCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] int m_pageToDisplay = 1;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public int pageToDisplay
        {
            get => m_pageToDisplay;
            set => m_pageToDisplay = value;
        }

        public TMP_TextInfo textInfo => new TMP_TextInfo { pageCount = Pages.Length };

        /// <summary>
        /// The text info is read from the text each time, so there is nothing to regenerate.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }

        /// <summary>
        /// The text split at its page tags.
        /// </summary>
        public string[] Pages => (m_text ?? "").Split(new[] { "<page>" }, StringSplitOptions.None);

        IEnumerable<string> Lines => (m_text ?? "").Split('\n');

        public float preferredWidth => Lines.Max(l => l.Length) * m_fontSize * 0.5f;

        public float preferredHeight => Lines.Count() * m_fontSize * 1.2f;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text != value)
                {
                    m_Text = value ?? "";
                    onValueChanged.Invoke(m_Text);
                }
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        /// <summary>
        /// Kept within the options; a change raises onValueChanged.
        /// </summary>
        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (v != m_Value)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        public void SetValueWithoutNotify(int input)
        {
            m_Value = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
        }
    }
}
