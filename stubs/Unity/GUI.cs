// Stand-in for Unity (the game engine): the immediate-mode GUI, which records what OnGUI draws instead of rendering it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            // Copies only these fields and the text colour, where Unity's copy constructor copies
            // the whole style.
            fontSize = other.fontSize;
            alignment = other.alignment;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public int fontSize { get; set; } = 13;
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        /// <summary>Lines of text at about half a font size per character, wrapped to the width when wordWrap is on.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            // Unity measures text with the font; this stub only estimates the height from
            // character counts.
            float lineHeight = fontSize * 1.3f;
            int lines = 0;
            foreach (string line in (content?.text ?? "").Split('\n'))
                lines += wordWrap ? 1 + (int)(line.Length * fontSize * 0.5f / Mathf.Max(1f, width)) : 1;
            return lines * lineHeight;
        }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public class GUI
    {
        /// <summary>The labels drawn in the last frame's OnGUI calls.</summary>
        public static List<string> Drawn { get; } = new List<string>();

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>
        /// Draws and records nothing in this stub; Unity draws the texture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Drawn.Add(text);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content?.text, style);
    }
}
