// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout and their styles): nothing is drawn, each pass is remembered as text.
using System.Collections.Generic;

namespace UnityEngine
{
    // The player's side of the GUI: it wraps each frame's OnGUI calls in a pass, reads what the
    // last pass showed, presses a button by its caption or a key by its name, and types into a
    // text field by its number in the pass (the press and the text count in the next pass).
    public static class IMGUIState
    {
        static List<string> s_Current = new List<string>();
        static List<string> s_Last = new List<string>();
        static string s_sPress;
        static readonly Dictionary<int, string> s_Typed = new Dictionary<int, string>();
        static int s_iField;

        internal static bool InPass { get; private set; }

        public static List<string> LastPass { get { return s_Last; } }

        public static void BeginPass()
        {
            s_Current = new List<string>();
            s_iField = 0;
            InPass = true;
        }

        public static void EndPass()
        {
            s_Last = s_Current;
            InPass = false;
            s_sPress = null;
            s_Typed.Clear();
        }

        public static void Press(string caption) { s_sPress = caption; }
        public static void Type(int field, string text) { s_Typed[field] = text; }
        internal static bool IsPressed(string caption) { return s_sPress != null && s_sPress.Trim() == caption; }

        // The next field of the pass: what was typed into it, else its text.
        internal static string Field(string kind, string text)
        {
            if (s_Typed.TryGetValue(++s_iField, out string typed)) text = typed;
            Add("[" + kind + " " + s_iField + "] " + text);
            return text;
        }

        internal static void Add(string line) { s_Current.Add(line); }

        // True once, for the first button of the pass whose caption was pressed (spaces
        // around a caption do not count).
        internal static bool TakePress(string caption)
        {
            if (s_sPress == null || caption == null || s_sPress.Trim() != caption.Trim()) return false;
            s_sPress = null;
            return true;
        }
    }

    public enum TextAnchor { UpperLeft = 0 }

    public enum EventType { KeyUp = 5, Repaint = 7 }

    // No keys are typed here: the current event is the drawing of the pass.
    public class Event
    {
        static readonly Event s_Repaint = new Event();

        public static Event current { get { return IMGUIState.InPass ? s_Repaint : null; } }

        public EventType type { get { return EventType.Repaint; } }
        public KeyCode keyCode { get { return KeyCode.None; } }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    // Sizes are measured in a fixed cell of 7 x 16 pixels a character.
    public class GUIStyle
    {
        const float CharWidth = 7f, LineHeight = 16f;

        public GUIStyle() { normal = new GUIStyleState(); }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor };
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        public GUIStyleState normal { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            int widest = 0;
            foreach (string line in lines) if (line.Length > widest) widest = line.Length;
            return new Vector2(widest * CharWidth, lines.Length * LineHeight);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            int perLine = width >= CharWidth ? (int)(width / CharWidth) : 1;
            int rows = 0;
            foreach (string line in (content.text ?? "").Split('\n'))
                rows += wordWrap ? 1 + (line.Length > 0 ? (line.Length - 1) / perLine : 0) : 1;
            return rows * LineHeight;
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();

        public GUIStyle GetStyle(string styleName)
        {
            switch (styleName.ToLowerInvariant())
            {
                case "box": return box;
                case "label": return label;
                case "button": return button;
                default:
                    Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
                    return new GUIStyle();
            }
        }
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin { name = "GameSkin" };
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }

        // Nothing takes the keyboard focus: no control is ever focused.
        public static void SetNextControlName(string name) { }
        public static string GetNameOfFocusedControl() { return ""; }

        public static void Label(Rect position, string text) { IMGUIState.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { IMGUIState.Add(text); }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayoutUtility
    {
        // No layout is made: the last control has no place on a screen.
        public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) { IMGUIState.Add(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { IMGUIState.Add(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { IMGUIState.Add(content.text); }

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, null, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            IMGUIState.Add("[button] " + text);
            return IMGUIState.TakePress(text);
        }

        // A pressed toggle turns over for that pass.
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            IMGUIState.Add("[toggle " + (value ? "on" : "off") + "] " + text);
            return IMGUIState.TakePress(text) ? !value : value;
        }

        public static string TextField(string text, params GUILayoutOption[] options) { return IMGUIState.Field("field", text); }

        public static string TextArea(string text, params GUILayoutOption[] options) { return TextArea(text, null, options); }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return IMGUIState.Field("area", text);
        }
    }
}
