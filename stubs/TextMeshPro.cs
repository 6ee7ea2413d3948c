// Stand-in for TextMeshPro (TMPro): text fields and dropdowns kept as plain values.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1, 1, 1);
        public Vector4 margin { get; set; }
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value { get; set; }
    }
}
