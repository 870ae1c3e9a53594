// A plain stand-in for Unity (UnityEngine): events and the immediate-mode GUI, which only records. Not Unity itself.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEditor;

namespace UnityEngine
{
    /// <summary>
    /// Kinds of GUI event; mouseDown and mouseDrag are the old lower-case aliases.
    /// </summary>
    public enum EventType
    {
        MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, Repaint, Layout, DragUpdated, DragPerform, Used,
        mouseDown = MouseDown, mouseDrag = MouseDrag
    }

    /// <summary>
    /// Modifier keys held during an event.
    /// </summary>
    [Flags]
    public enum EventModifiers
    {
        None = 0, Control = 2, Alt = 4
    }

    /// <summary>
    /// Keys.
    /// </summary>
    public enum KeyCode
    {
        /// <summary>
        /// The members here number from 0 upward, so casts to and from int differ from Unity, where
        /// for example Tab is 9 and Return is 13.
        /// </summary>
        None, Tab, Return, LeftControl
    }

    /// <summary>
    /// How a control takes focus.
    /// </summary>
    public enum FocusType
    {
        Passive, Keyboard
    }

    /// <summary>
    /// How a texture fills its rect.
    /// </summary>
    public enum ScaleMode
    {
        StretchToFill
    }

    /// <summary>
    /// The GUI event being handled; the host builds it and EditorHost.RunPass sets Event.current.
    /// </summary>
    public class Event
    {
        public static Event current { get; set; } = new Event();

        public EventType type { get; set; } = EventType.Layout;

        public Vector2 mousePosition { get; set; }

        public Vector2 delta { get; set; }

        public int button { get; set; }

        public EventModifiers modifiers { get; set; }

        public KeyCode keyCode { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    /// <summary>
    /// Text, image and tooltip of a control.
    /// </summary>
    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;

        public GUIContent(string text, Texture image = null)
        {
            this.text = text;
            this.image = image;
        }

        public GUIContent(Texture image, string tooltip)
        {
            this.image = image;
            this.tooltip = tooltip;
        }
    }

    /// <summary>
    /// Background of a style in one state.
    /// </summary>
    public class GUIStyleState
    {
        public Texture2D background;
    }

    /// <summary>
    /// A named style; its settings are only kept.
    /// </summary>
    public class GUIStyle
    {
        public string name = "";
        public RectOffset margin = new RectOffset(0, 0, 0, 0);
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState onActive = new GUIStyleState();
        public float fixedHeight;
        public Vector2 contentOffset;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            margin = Copy(other.margin);
            padding = Copy(other.padding);
            normal.background = other.normal.background;
            onActive.background = other.onActive.background;
            fixedHeight = other.fixedHeight;
            contentOffset = other.contentOffset;
        }

        internal static GUIStyle Named(string name)
        {
            return new GUIStyle { name = name };
        }

        private static RectOffset Copy(RectOffset r)
        {
            return new RectOffset(r.left, r.right, r.top, r.bottom);
        }
    }

    /// <summary>
    /// A set of styles; FindStyle never returns null.
    /// </summary>
    public class GUISkin : Object
    {
        private Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle box = GUIStyle.Named("box");
        public GUIStyle horizontalScrollbar = GUIStyle.Named("horizontalScrollbar");
        public GUIStyle verticalScrollbar = GUIStyle.Named("verticalScrollbar");

        public GUIStyle FindStyle(string styleName)
        {
            // An unknown name makes and keeps a new style with that name, so null never comes
            // back, whereas Unity's FindStyle returns null when the skin has no such style.
            if (!styles.TryGetValue(styleName, out GUIStyle style))
            {
                styles[styleName] = style = GUIStyle.Named(styleName);
            }
            return style;
        }
    }

    /// <summary>
    /// A layout option; ignored.
    /// </summary>
    public class GUILayoutOption
    {
    }

    /// <summary>
    /// Immediate-mode GUI at given rects.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static bool changed { get; set; }

        public static GUISkin skin { get; set; } = new GUISkin();

        public static void DrawTexture(Rect position, Texture image)
        {
            Texture(position, image);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            Texture(position, image);
        }

        /// <summary>
        /// Records the texture coordinates after the texture and the colour.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            Texture(position, image, " " + texCoords);
        }

        public static void Label(Rect position, string text)
        {
            EditorHost.Draw(position, text);
        }

        public static void SetNextControlName(string name)
        {
        }

        public static void FocusControl(string name)
        {
        }

        private static void Texture(Rect position, Texture image, string texCoords = null, [CallerMemberName] string kind = null)
        {
            EditorHost.Draw(position, null, null, image?.name + " " + color + texCoords, kind);
        }
    }

    /// <summary>
    /// Immediate-mode GUI laid out in rows (see EditorHost).
    /// </summary>
    public static class GUILayout
    {
        private static GUILayoutOption option = new GUILayoutOption();

        public static GUILayoutOption Width(float width)
        {
            // Always returns one shared option and drops the argument, whereas Unity returns an
            // option carrying the requested size; the same holds for Height, ExpandWidth and
            // ExpandHeight.
            return option;
        }

        public static GUILayoutOption Height(float height)
        {
            return option;
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return option;
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return option;
        }

        public static void Label(string text, GUIStyle style)
        {
            EditorHost.Draw(null, text, style);
        }

        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            EditorHost.Draw(null, text, style);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return EditorHost.Field(text, false, null);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return EditorHost.Field(text, false, null, style);
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return EditorHost.Field(EditorHost.Text(content), false, null, style);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return EditorHost.Field(text, value, bool.Parse);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return EditorHost.Field(null, text, s => s);
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return EditorHost.Field(null, text, s => s, style);
        }

        public static void BeginHorizontal(GUIStyle style)
        {
            EditorHost.BeginRow();
        }

        public static void EndHorizontal()
        {
            EditorHost.EndRow();
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scroll, bool showHorizontal, bool showVertical, GUIStyle horizontal, GUIStyle vertical, GUIStyle background)
        {
            return scroll;
        }

        public static void EndScrollView()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }
    }

    /// <summary>
    /// Reserves layout rows.
    /// </summary>
    public static class GUILayoutUtility
    {
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return EditorHost.Row();
        }
    }

    /// <summary>
    /// Control ids, counted up within a pass.
    /// </summary>
    public static class GUIUtility
    {
        public static int GetControlID(FocusType focus)
        {
            return ++EditorHost.controlId;
        }

        public static int GetControlID(FocusType focus, Rect position)
        {
            return ++EditorHost.controlId;
        }
    }
}
