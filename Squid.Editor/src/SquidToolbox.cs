/*
 * Editor window listing the Control types that can be dragged out of it, grouped by category.
 * OnEnable runs GetTypes, which scans every loaded assembly through Reflector and rebuilds
 * typesByCategory from concrete Control subclasses whose ToolboxAttribute is visible, each list
 * sorted by name. OnGUI draws a search box and the lists filtered by it. DragButton remembers the
 * type pressed in DraggedType, and when the mouse then drags it starts a drag that carries that
 * type under the key "squid_type".
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System;
using System.Reflection;

namespace Squid.Editor
{
    public class SquidToolbox : EditorWindow
    {
        string searchString = string.Empty;

        /// <summary>
        /// Static and set by a press on a label. Each press clears it first in OnGUI, so only the
        /// label under the latest press can start a drag.
        /// </summary>
        static object DraggedType;

        static Vector2 scroll;

        #region Editor Window
        static GUIStyle searchStyle;
        static GUIStyle cancelStyle;

        /// <summary>
        /// Maps a category name to its types; GetTypes replaces the whole dictionary on each call.
        /// </summary>
        static Dictionary<string, List<Type>> typesByCategory = new Dictionary<string, List<Type>>();

        [MenuItem("Squid/Toolbox", false, 110)]
        static void Init()
        {
            SquidToolbox window = (SquidToolbox)EditorWindow.GetWindow(typeof(SquidToolbox));
            window.title = "Squid Toolbox";
            window.wantsMouseMove = true;
        }

        static void GetTypes()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            Reflector.RegisterAssemblies(assemblies);

            var types = Reflector.GetTypes<Control>();
            typesByCategory = new Dictionary<string, List<Type>>();

            foreach(var type in types)
            {
                // Needs a concrete Control subclass that has ToolboxAttribute declared on it or
                // inherited.
                if(!type.IsAbstract && type.IsSubclassOf(typeof(Control)) && type.IsDefined(typeof(ToolboxAttribute), true))
                {
                    var toolboxAtt = Reflector.GetAttribute<ToolboxAttribute>(type, true);

                    if(toolboxAtt.Visible)
                    {
                        // The category comes from the attribute, or else the type's namespace, or
                        // else "Custom". A type in namespace "Squid" with no category set is
                        // listed under "Squid".
                        string cat = toolboxAtt.Category;

                        if(String.IsNullOrEmpty(cat))
                            cat = type.Namespace;

                        if(String.IsNullOrEmpty(cat))
                            cat = "Custom";


                        if(!typesByCategory.ContainsKey(cat))
                        {
                            typesByCategory.Add(cat, new List<Type>());
                        }
                        typesByCategory[cat].Add(type);
                    }
                }
            }

            foreach(var item in typesByCategory.Values)
            {
                // Sorts each category's list by type name, so the buttons appear in name order.
                item.Sort(new Comparison<Type>((a, b) => a.Name.CompareTo(b.Name)));
            }
		}

        void OnGUI()
        {
            // A press lets go of the item picked before; DragButton picks the one under it again.
            if(Event.current.type == EventType.mouseDown)
                DraggedType = null;

            if(searchStyle == null)
            {
                // Built once and cached in static fields, because the builtin skin is fetched only
                // inside OnGUI.
                searchStyle = new GUIStyle(EditorGUIUtility.GetBuiltinSkin(EditorSkin.Scene).FindStyle("ToolbarSeachTextField"));
                cancelStyle = new GUIStyle(EditorGUIUtility.GetBuiltinSkin(EditorSkin.Scene).FindStyle("ToolbarSeachCancelButton"));
            }
            GUILayout.BeginHorizontal(EditorStyles.toolbar);
            GUILayout.Label("Available Controls", EditorStyles.miniLabel);

            GUILayout.FlexibleSpace();

            searchString = GUILayout.TextField(searchString, searchStyle, GUILayout.Width(150));
            
            // The cancel button clears the search, which lists every type again.
            if(GUILayout.Button("", cancelStyle))
                searchString = string.Empty;
            GUILayout.EndHorizontal();

            scroll = EditorGUILayout.BeginScrollView(scroll);

            foreach(var category in typesByCategory.Keys)
            {
                // Only the types whose name holds the search text are listed, case ignored, and a
                // category with none of them is left out.
                var found = typesByCategory[category].FindAll(t => t.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0);
                if(found.Count == 0)
                    continue;

                GUILayout.Label(category, EditorStyles.boldLabel);
                // Two levels in for the items of a category, undone after them so that the next
                // heading starts flush.
                EditorGUI.indentLevel ++;
                EditorGUI.indentLevel ++;

                foreach(var item in found)
                {
                    DragButton(item.Name, item);
                }

                EditorGUI.indentLevel --;
                EditorGUI.indentLevel --;
            }
            
            EditorGUILayout.EndScrollView();
        }

        void DragButton(string text, object data)
        {
            var rect = GUILayoutUtility.GetRect(new GUIContent(text), EditorStyles.label, GUILayout.ExpandWidth(true));
            if(Event.current.type == EventType.mouseDown && rect.Contains(Event.current.mousePosition))
            {
                DraggedType = data;
            }

            // A drag starts only for the type picked by the preceding press; comparing by
            // reference makes the other buttons ignore it.
            if(Event.current.type == EventType.mouseDrag && DraggedType == data)
            {
                DragAndDrop.PrepareStartDrag();
                // A drop target must ask GetGenericData for "squid_type" to get the dragged Type.
                DragAndDrop.SetGenericData("squid_type", data);
                DragAndDrop.StartDrag("dragging");
                DragAndDrop.visualMode = DragAndDropVisualMode.None;
                // Consumes the drag event so no later control in this pass handles it.
                Event.current.Use();
            }
            GUI.Label(rect, text);
        }

        void OnEnable()
        {
            GetTypes();
        }
        #endregion
    }
}
