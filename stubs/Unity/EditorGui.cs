// A plain stand-in for Unity (UnityEditor): the editor's immediate-mode GUI, which only records. Not Unity itself.
using System;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// Editor controls at given rects.
    /// </summary>
    public static class EditorGUI
    {
        /// <summary>
        /// Only stored in this stub; the rects handed out by EditorHost never shift with it,
        /// whereas Unity indents the following controls by this level.
        /// </summary>
        public static int indentLevel { get; set; }

        public static bool Foldout(Rect position, bool foldout, string content, GUIStyle style)
        {
            return EditorHost.Field(content, foldout, null, style, position);
        }

        public static bool Foldout(Rect position, bool foldout, GUIContent content, GUIStyle style)
        {
            return EditorHost.Field(EditorHost.Text(content), foldout, null, style, position);
        }
    }

    /// <summary>
    /// Editor controls laid out in rows (see EditorHost); typed inputs are parsed as noted.
    /// </summary>
    public static class EditorGUILayout
    {
        public static Rect BeginHorizontal(params GUILayoutOption[] options)
        {
            return EditorHost.BeginRow();
        }

        public static Rect BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            return EditorHost.BeginRow();
        }

        public static void EndHorizontal()
        {
            EditorHost.EndRow();
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            // Hands the position back unchanged and sets up no scroll area or clipping, whereas
            // Unity's scroll view can return a changed position after the user scrolls.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        /// <summary>
        /// Empty here, so no layout row is reserved, whereas Unity adds a small vertical gap.
        /// </summary>
        public static void Space()
        {
        }

        public static void Separator()
        {
        }

        public static void PrefixLabel(string label)
        {
            EditorHost.Draw(null, label);
        }

        public static void LabelField(string label, params GUILayoutOption[] options)
        {
            EditorHost.Draw(null, label);
        }

        public static void LabelField(string label, string label2, params GUILayoutOption[] options)
        {
            EditorHost.Draw(null, label, null, label2);
        }

        public static bool Foldout(bool foldout, string content)
        {
            return EditorHost.Field(content, foldout, null);
        }

        public static bool Toggle(bool value)
        {
            return Toggle(null, value);
        }

        public static bool Toggle(string label, bool value)
        {
            return EditorHost.Field(label, value, bool.Parse);
        }

        public static string TextField(string label, string text)
        {
            return EditorHost.Field(label, text, s => s);
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return EditorHost.Field(null, text, s => s);
        }

        public static int IntField(int value)
        {
            return IntField(null, value);
        }

        public static int IntField(string label, int value)
        {
            return EditorHost.Field(label, value, s => int.Parse(s, CultureInfo.InvariantCulture));
        }

        public static float FloatField(float value)
        {
            return FloatField(null, value);
        }

        public static float FloatField(string label, float value)
        {
            return EditorHost.Field(label, value, EditorHost.Float);
        }

        public static float Slider(float value, float min, float max)
        {
            return Slider(null, value, min, max);
        }

        /// <summary>
        /// Never gives a value outside min..max, typed or not.
        /// </summary>
        public static float Slider(string label, float value, float min, float max)
        {
            return EditorHost.Field(label, Math.Clamp(value, min, max), s => Math.Clamp(EditorHost.Float(s), min, max));
        }

        public static Color ColorField(Color value)
        {
            return ColorField(null, value);
        }

        public static Color ColorField(string label, Color value)
        {
            return EditorHost.Field(label, value, s =>
            {
                float[] f = EditorHost.Floats(s);
                return new Color(f[0], f[1], f[2], f[3]);
            });
        }

        public static Vector2 Vector2Field(string label, Vector2 value)
        {
            return EditorHost.Field(label, value, s =>
            {
                float[] f = EditorHost.Floats(s);
                return new Vector2(f[0], f[1]);
            });
        }

        public static int Popup(string label, int index, string[] names)
        {
            return EditorHost.Field(label, index, s => EditorHost.Option(names, s));
        }

        public static int IntPopup(string label, int value, string[] names, int[] values)
        {
            return EditorHost.Field(label, value, s => values[EditorHost.Option(names, s)]);
        }

        public static Object ObjectField(Object obj, Type type, bool sceneObjects, params GUILayoutOption[] options)
        {
            return ObjectField(null, obj, type, sceneObjects);
        }

        public static Object ObjectField(string label, Object obj, Type type, bool sceneObjects, params GUILayoutOption[] options)
        {
            return EditorHost.Field(label, obj, s => AssetDatabase.LoadAssetAtPath(s, type));
        }
    }

    /// <summary>
    /// Editor GUI helpers.
    /// </summary>
    public static class EditorGUIUtility
    {
        private static GUISkin builtin = new GUISkin();

        public static Texture2D whiteTexture
        {
            get { return Texture2D.whiteTexture; }
        }

        public static GUISkin GetBuiltinSkin(EditorSkin skin)
        {
            // Gives the same skin whatever the argument, whereas Unity returns a separate built-in
            // skin for each EditorSkin value.
            return builtin;
        }

        public static void AddCursorRect(Rect position, MouseCursor mouse)
        {
        }

        public static void SetIconSize(Vector2 size)
        {
        }

        public static void LookLikeInspector()
        {
        }

        public static void LookLikeControls()
        {
        }
    }

    /// <summary>
    /// Named editor styles.
    /// </summary>
    public static class EditorStyles
    {
        public static GUIStyle foldout = GUIStyle.Named("foldout");
        public static GUIStyle label = GUIStyle.Named("label");
        public static GUIStyle miniLabel = GUIStyle.Named("miniLabel");
        public static GUIStyle boldLabel = GUIStyle.Named("boldLabel");
        public static GUIStyle toolbar = GUIStyle.Named("toolbar");
        public static GUIStyle toolbarButton = GUIStyle.Named("toolbarButton");
        public static GUIStyle toolbarDropDown = GUIStyle.Named("toolbarDropDown");
        public static GUIStyle popup = GUIStyle.Named("popup");
        public static GUIStyle radioButton = GUIStyle.Named("radioButton");
    }
}
