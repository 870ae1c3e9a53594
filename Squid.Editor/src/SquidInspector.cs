using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace Squid.Editor
{
    /// <summary>
    /// Shows the common properties of the controls selected in the layout view, for the selected
    /// SquidLayout. Its edits go into the layout's undo history, and the Style popup offers the
    /// names of the layout's skin.
    /// </summary>
    public class SquidInspector : EditorWindow
    {
        /// <summary>
        /// Style name mapped to its index in StyleSelection.
        /// </summary>
        public static Dictionary<string, int> StyleLookup = new Dictionary<string, int>();
        public static string[] StyleSelection;

        private SquidLayout Target;
        private InspectorProperties Properties;
        private Vector2 scroll;

        [MenuItem("Squid/Inspector", false, 110)]
        static void Init()
        {
            var window = (SquidInspector)EditorWindow.GetWindow(typeof(SquidInspector));
            window.title = "Squid Inspector";
        }

        private void OnEnable()
        {
            SquidEditor.SelectionChanged -= SquidEditor_SelectionChanged;
            SquidEditor.SelectionChanged += SquidEditor_SelectionChanged;
            OnSelectionChange();
        }

        private void OnDestroy()
        {
            SquidEditor.SelectionChanged -= SquidEditor_SelectionChanged;
            if (Target != null)
            {
                Target.UndoRedo.OnChanged -= SquidEditor_SelectionChanged;
            }
        }

        /// <summary>
        /// Follows the selected layout and its history.
        /// </summary>
        private void OnSelectionChange()
        {
            if (Target != null)
            {
                Target.UndoRedo.OnChanged -= SquidEditor_SelectionChanged;
            }
            Target = Selection.activeObject as SquidLayout;
            if (Target != null)
            {
                Target.UndoRedo.OnChanged += SquidEditor_SelectionChanged;
            }
            SquidEditor_SelectionChanged(null, null);
        }

        /// <summary>
        /// Rebuilds the properties over the current selection and the style names of the skin; on
        /// every change of the layout's history too, so that an edit's "before" values are the
        /// current ones.
        /// </summary>
        private void SquidEditor_SelectionChanged(object sender, EventArgs e)
        {
            Properties = null;
            if (Target != null && SquidEditor.Selection.Count > 0)
            {
                Properties = new InspectorProperties(SquidEditor.Selection);
                Properties.OnProtocol += Target.UndoRedo.Add;

                StyleLookup.Clear();
                List<string> names = new List<string>();
                if (Target.Skin != null)
                {
                    foreach (string name in Target.Skin.GetInstance().Styles.Keys)
                    {
                        StyleLookup.Add(name, names.Count);
                        names.Add(name);
                    }
                }
                StyleSelection = names.ToArray();
            }
            Repaint();
        }

        private void OnInspectorUpdate()
        {
            Repaint();
        }

        private void OnGUI()
        {
            if (Properties == null)
            {
                return;
            }

            scroll = EditorGUILayout.BeginScrollView(scroll);
            Properties.OnGUI();
            EditorGUILayout.EndScrollView();
        }
    }
}
