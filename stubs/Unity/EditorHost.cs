// A plain stand-in for Unity: the host's side of the editor (not a Unity type). Not Unity itself.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// One GUI call recorded on a pass.
    /// </summary>
    public class GuiCall
    {
        public string Kind;
        public string Label;
        public string Value;
        public Rect Rect;
    }

    /// <summary>
    /// The host's side: open windows, the inspector, GUI passes, their records and inputs, menu and
    /// dialog.
    /// </summary>
    public static class EditorHost
    {
        private const float RowHeight = 18;
        private static Dictionary<ScriptableObject, List<GuiCall>> records = new Dictionary<ScriptableObject, List<GuiCall>>();
        private static Dictionary<ScriptableObject, Dictionary<string, string>> inputs = new Dictionary<ScriptableObject, Dictionary<string, string>>();
        private static Dictionary<string, int> seen = new Dictionary<string, int>();
        private static ScriptableObject view;
        private static List<GuiCall> calls;
        private static Dictionary<string, string> given;
        private static int row, depth;
        private static Rect rowRect;
        private static string lastLabel;
        private static long lastRepaint = -1;
        internal static int controlId;

        /// <summary>
        /// Open windows, in opening order.
        /// </summary>
        public static List<EditorWindow> Windows { get; } = new List<EditorWindow>();

        /// <summary>
        /// The custom editor of Selection.activeObject, or null.
        /// </summary>
        public static Editor Inspector { get; internal set; }

        /// <summary>
        /// The context menu last shown (ShowAsContext).
        /// </summary>
        public static GenericMenu Menu { get; internal set; }

        /// <summary>
        /// Answer for the next DisplayDialog (then reset to null); null means no.
        /// </summary>
        public static bool? DialogAnswer { get; set; }

        /// <summary>
        /// Sets Event.current, resets the pass, calls OnGUI or OnInspectorGUI, keeps the record,
        /// drops the inputs.
        /// </summary>
        public static void RunPass(ScriptableObject view, Event e)
        {
            Event.current = e;
            if (e.type == EventType.Repaint)
            {
                long now = Stopwatch.GetTimestamp();
                Time.deltaTime = lastRepaint < 0 ? 0f : (float)((now - lastRepaint) / (double)Stopwatch.Frequency);
                lastRepaint = now;
            }
            EditorHost.view = view;
            records[view] = calls = new List<GuiCall>();
            inputs.TryGetValue(view, out given);
            seen.Clear();
            row = depth = controlId = 0;
            lastLabel = null;
            GUI.changed = false;
            try
            {
                Editor editor = view as Editor;
                if (editor != null)
                {
                    editor.OnInspectorGUI();
                }
                else
                {
                    Object.Send(view, "OnGUI");
                }
            }
            finally
            {
                inputs.Remove(view);
                EditorHost.view = null;
                calls = null;
                given = null;
            }
        }

        /// <summary>
        /// The record of the view's last pass (empty if none).
        /// </summary>
        public static List<GuiCall> Record(ScriptableObject view)
        {
            return records.TryGetValue(view, out List<GuiCall> record) ? record : new List<GuiCall>();
        }

        /// <summary>
        /// The N-th Button/Toggle/Foldout bearing LABEL ("LABEL" or "LABEL#N") is pressed on the
        /// view's next pass.
        /// </summary>
        public static void Press(ScriptableObject view, string label)
        {
            Inputs(view)["press " + Key(label)] = "";
        }

        /// <summary>
        /// The N-th field bearing LABEL ("LABEL" or "LABEL#N") returns the value on the view's next
        /// pass.
        /// </summary>
        public static void Type(ScriptableObject view, string label, string value)
        {
            Inputs(view)["type " + Key(label)] = value;
        }

        /// <summary>
        /// Runs the item of Menu; null when run, else why not.
        /// </summary>
        public static string Choose(string item)
        {
            if (Menu == null)
            {
                return "no menu";
            }
            foreach (KeyValuePair<string, Action> entry in Menu.items.Where(i => i.Key != null && i.Key == item))
            {
                if (entry.Value == null)
                {
                    return "disabled";
                }
                entry.Value();
                return null;
            }
            return "no such item";
        }

        private static Dictionary<string, string> Inputs(ScriptableObject view)
        {
            if (!inputs.TryGetValue(view, out Dictionary<string, string> list))
            {
                inputs[view] = list = new Dictionary<string, string>();
            }
            return list;
        }

        private static string Key(string label)
        {
            int hash = label.LastIndexOf('#');
            if (hash >= 0 && int.TryParse(label.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
            {
                return label.Substring(0, hash).Trim() + "#" + n;
            }
            return label.Trim() + "#1";
        }

        internal static Rect Row()
        {
            return depth > 0 ? rowRect : new Rect(0, row++ * RowHeight, Width(), RowHeight);
        }

        internal static Rect BeginRow()
        {
            if (depth++ == 0)
            {
                rowRect = new Rect(0, row * RowHeight, Width(), RowHeight);
            }
            return rowRect;
        }

        internal static void EndRow()
        {
            if (depth > 0 && --depth == 0)
            {
                row++;
            }
        }

        private static float Width()
        {
            return view is EditorWindow ? ((EditorWindow)view).position.width : 800;
        }

        internal static string Text(GUIContent content)
        {
            return string.IsNullOrWhiteSpace(content.text) ? content.tooltip : content.text;
        }

        private static string Label(string kind, string text, GUIStyle style)
        {
            string own = (text ?? "").Trim();
            if (own.Length > 0)
            {
                if (kind == "Label" || kind == "LabelField" || kind == "PrefixLabel")
                {
                    lastLabel = own;
                }
                return own;
            }
            return lastLabel ?? (string.IsNullOrWhiteSpace(style?.name) ? kind : style.name.Trim());
        }

        private static string Given(string what, string label)
        {
            string counter = what + " " + label;
            seen.TryGetValue(counter, out int n);
            seen[counter] = ++n;
            if (given != null && given.TryGetValue(counter + "#" + n, out string value))
            {
                GUI.changed = true;
                return value;
            }
            return null;
        }

        /// <summary>
        /// Records a drawing call (kind: the caller's name) at the rect, or at the next layout row
        /// when null.
        /// </summary>
        internal static void Draw(Rect? rect, string text, GUIStyle style = null, string value = null, [CallerMemberName] string kind = null)
        {
            Rect at = rect ?? Row();
            Add(kind, Label(kind, text, style), at, value);
        }

        /// <summary>
        /// A control (kind: the caller's name); a bool one can be pressed (flipped), one with a
        /// parse can be typed.
        /// </summary>
        internal static T Field<T>(string text, T value, Func<string, T> parse, GUIStyle style = null, Rect? at = null, [CallerMemberName] string kind = null)
        {
            Rect rect = at ?? Row();
            string label = Label(kind, text, style);
            if (value is bool && Given("press", label) != null)
            {
                value = (T)(object)!(bool)(object)value;
            }
            string typed = parse == null ? null : Given("type", label);
            value = typed != null ? parse(typed) : value;
            Add(kind, label, rect, value);
            return value;
        }

        internal static float Float(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static float[] Floats(string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(Float).ToArray();
        }

        internal static int Option(string[] options, string name)
        {
            int index = Array.IndexOf(options, name);
            if (index < 0)
            {
                throw new ArgumentException("no option \"" + name + "\"");
            }
            return index;
        }

        private static void Add(string kind, string label, Rect rect, object value)
        {
            string text = value is Object ? ((Object)value).name : Convert.ToString(value, CultureInfo.InvariantCulture);
            calls?.Add(new GuiCall { Kind = kind, Label = label, Value = text, Rect = rect });
        }
    }
}
