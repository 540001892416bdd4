// Stand-in for Unity's UI: texts, images and toggles keep their state; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
        public Color color = new Color(0.196f, 0.196f, 0.196f);
    }

    public class Image : Behaviour { }

    /// <summary>Setting a new value calls onValueChanged, which the host wires as the scene would.</summary>
    public class Toggle : Component
    {
        bool on;
        public Action<bool> onValueChanged;
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; if (onValueChanged != null) onValueChanged(value); }
        }
    }
}
