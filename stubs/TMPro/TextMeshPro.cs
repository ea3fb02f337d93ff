// Stand-in for TextMeshPro (the game's text renderer): text components that hold their text and settings without drawing them.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public bool richText { get; set; } = true;
        public float fontSize { get; set; } = 36;
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
