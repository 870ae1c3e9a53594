// A plain stand-in for Unity (UnityEditor): windows, selection, assets, menus and drag and drop. Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// An editor window; the open ones are listed in EditorHost.Windows.
    /// </summary>
    public class EditorWindow : ScriptableObject
    {
        public string title { get; set; }

        public bool wantsMouseMove { get; set; }

        public Vector2 minSize { get; set; }

        public Rect position { get; set; } = new Rect(0, 0, 800, 600);

        public static EditorWindow GetWindow(Type t)
        {
            EditorWindow window = EditorHost.Windows.Find(w => w.GetType() == t);
            if (window == null)
            {
                window = (EditorWindow)CreateInstance(t);
                window.ShowUtility();
            }
            return window;
        }

        public void ShowUtility()
        {
            if (!EditorHost.Windows.Contains(this))
            {
                EditorHost.Windows.Add(this);
            }
        }

        public void Close()
        {
            EditorHost.Windows.Remove(this);
            Send(this, "OnDestroy");
        }

        public void Repaint()
        {
        }
    }

    /// <summary>
    /// A custom inspector; the base draws nothing.
    /// </summary>
    public class Editor : ScriptableObject
    {
        public virtual void OnInspectorGUI()
        {
        }
    }

    /// <summary>
    /// Puts a static method in the main menu (or validates it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MenuItem : Attribute
    {
        public string menuItem;
        public bool validate;

        public MenuItem(string itemName, bool isValidateFunction = false, int priority = 1000)
        {
            menuItem = itemName;
            validate = isValidateFunction;
        }
    }

    /// <summary>
    /// Names the type an Editor subclass inspects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditor : Attribute
    {
        public readonly Type inspectedType;

        public CustomEditor(Type inspectedType)
        {
            this.inspectedType = inspectedType;
        }
    }

    /// <summary>
    /// The selected object; setting it notifies the open windows and rebuilds the inspector.
    /// </summary>
    public static class Selection
    {
        private static Object active;

        public static Object activeObject
        {
            get { return active; }
            set
            {
                active = value;
                foreach (EditorWindow window in EditorHost.Windows.ToArray())
                {
                    Object.Send(window, "OnSelectionChange");
                }
                if (EditorHost.Inspector != null)
                {
                    Object.Send(EditorHost.Inspector, "OnDestroy");
                    EditorHost.Inspector = null;
                }
                Type editor = value == null ? null : AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                    .FirstOrDefault(t => t.IsSubclassOf(typeof(Editor)) && t.GetCustomAttribute<CustomEditor>()?.inspectedType == value.GetType());
                if (editor != null)
                {
                    EditorHost.Inspector = (Editor)ScriptableObject.CreateInstance(editor);
                }
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    /// <summary>
    /// An in-memory asset database keyed by path.
    /// </summary>
    public static class AssetDatabase
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Stores the asset at the path, a repeated '/' read as one, as Unity reads it.
        /// </summary>
        public static void CreateAsset(Object asset, string path)
        {
            path = Regex.Replace(path, "/+", "/");
            assets.Remove(GetAssetPath(asset));
            assets[path] = asset;
            asset.name = Path.GetFileNameWithoutExtension(path);
        }

        public static string GetAssetPath(Object asset)
        {
            return assets.FirstOrDefault(a => asset != null && a.Value == asset).Key ?? "";
        }

        /// <summary>
        /// The path (a repeated '/' read as one), or with " 1", " 2", ... before the extension
        /// while taken.
        /// </summary>
        public static string GenerateUniqueAssetPath(string path)
        {
            path = Regex.Replace(path, "/+", "/");
            string extension = Path.GetExtension(path);
            string result = path;
            for (int i = 1; assets.ContainsKey(result); i++)
            {
                result = path.Substring(0, path.Length - extension.Length) + " " + i + extension;
            }
            return result;
        }

        public static Object LoadAssetAtPath(string path, Type type)
        {
            return path != null && assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset) ? asset : null;
        }

        public static void SaveAssets()
        {
        }
    }

    /// <summary>
    /// Dirty marks, dialogs and the project window.
    /// </summary>
    public static class EditorUtility
    {
        public static void SetDirty(Object target)
        {
        }

        public static void FocusProjectWindow()
        {
        }

        public static bool DisplayDialog(string title, string message, string ok, string cancel)
        {
            bool answer = EditorHost.DialogAnswer ?? false;
            EditorHost.DialogAnswer = null;
            return answer;
        }
    }

    /// <summary>
    /// The editor is never playing.
    /// </summary>
    public static class EditorApplication
    {
        /// <summary>
        /// A parameterless editor callback.
        /// </summary>
        public delegate void CallbackFunction();

        public static CallbackFunction playmodeStateChanged;

        public static bool isPlaying
        {
            get { return false; }
        }

        public static bool isPlayingOrWillChangePlaymode
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Display names for variables.
    /// </summary>
    public static class ObjectNames
    {
        /// <summary>
        /// "TextureUV" to "Texture UV", "textColor" to "Text Color", "m_Name" to "Name".
        /// </summary>
        public static string NicifyVariableName(string name)
        {
            name = (name.StartsWith("m_", StringComparison.Ordinal) ? name.Substring(2) : name).TrimStart('_');
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i > 0 && char.IsUpper(c) && (!char.IsUpper(name[i - 1]) || i + 1 < name.Length && char.IsLower(name[i + 1])))
                {
                    result.Append(' ');
                }
                result.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// Scene view handles.
    /// </summary>
    public static class HandleUtility
    {
        public static void AddDefaultControl(int controlId)
        {
        }
    }

    /// <summary>
    /// Cursor feedback of a drag.
    /// </summary>
    public enum DragAndDropVisualMode
    {
        None, Copy, Move
    }

    /// <summary>
    /// Drag data kept by key until the next PrepareStartDrag.
    /// </summary>
    public static class DragAndDrop
    {
        private static Dictionary<string, object> data = new Dictionary<string, object>();

        public static DragAndDropVisualMode visualMode { get; set; }

        public static void PrepareStartDrag()
        {
            data.Clear();
        }

        public static void SetGenericData(string type, object value)
        {
            data[type] = value;
        }

        public static object GetGenericData(string type)
        {
            return data.TryGetValue(type, out object value) ? value : null;
        }

        public static void StartDrag(string title)
        {
        }

        public static void AcceptDrag()
        {
        }
    }

    /// <summary>
    /// A context menu; ShowAsContext hands it to the host (EditorHost.Menu, EditorHost.Choose).
    /// </summary>
    public class GenericMenu
    {
        internal List<KeyValuePair<string, Action>> items = new List<KeyValuePair<string, Action>>();

        /// <summary>
        /// A menu callback.
        /// </summary>
        public delegate void MenuFunction();

        /// <summary>
        /// A menu callback with user data.
        /// </summary>
        public delegate void MenuFunction2(object userData);

        public void AddItem(GUIContent content, bool on, MenuFunction func)
        {
            Add(content.text, func == null ? null : new Action(func));
        }

        public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData)
        {
            Add(content.text, func == null ? null : () => func(userData));
        }

        public void AddSeparator(string path)
        {
            Add(null, null);
        }

        public void ShowAsContext()
        {
            EditorHost.Menu = this;
        }

        private void Add(string text, Action run)
        {
            items.Add(new KeyValuePair<string, Action>(text, run));
        }
    }

    /// <summary>
    /// Serialized view of an object; plain.
    /// </summary>
    public class SerializedObject
    {
        public SerializedObject(Object target)
        {
        }

        public SerializedProperty FindProperty(string propertyPath)
        {
            return new SerializedProperty();
        }
    }

    /// <summary>
    /// A serialized value; plain.
    /// </summary>
    public class SerializedProperty
    {
        public int intValue;
        public float floatValue;
        public Rect rectValue;
    }

    /// <summary>
    /// Mouse cursors.
    /// </summary>
    public enum MouseCursor
    {
        Link, ResizeHorizontal, ResizeVertical, ResizeUpLeft, ResizeUpRight
    }

    /// <summary>
    /// Built-in editor skins.
    /// </summary>
    public enum EditorSkin
    {
        Scene
    }
}
