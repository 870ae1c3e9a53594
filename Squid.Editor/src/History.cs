/*
 * Shows the undo history of the selected SquidLayout as a list of rows and highlights the row at
 * the undo pointer. Each selection change moves a single OnChanged subscription from the old
 * layout to the new one, so history changes repaint the window. OnEnable runs the same selection
 * logic, and OnDestroy drops the subscription.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace Squid.Editor
{
    public class History : EditorWindow
    {
        private Texture2D BackgroundTexture = null;
        private SquidLayout Target = null;
        Vector2 scroll;

        [MenuItem("Squid/History", false, 110)]
        static void Init()
        {
            History window = (History)EditorWindow.GetWindow(typeof(History));
            window.title = "History";
        }

        void OnSelectionChange()
        {
            // With nothing selected, the window detaches from its layout and OnGUI draws nothing
            // until a layout is selected again.
            if (Selection.activeObject == null)
            {
                if (Target != null)
                {
                    Target.UndoRedo.OnChanged -= UndoRedoOnChanged;
                }
                Target = null;
                return;
            }

            // Switching to another layout unsubscribes the previous one.
            if (Target != null)
            {
                Target.UndoRedo.OnChanged -= UndoRedoOnChanged;
            }
            // Any selected object that is not a SquidLayout leaves Target null, which hides the
            // list.
            Target = Selection.activeObject as SquidLayout;
            if (Target != null)
            {
                // Removing before adding keeps at most one subscription even if the same layout is
                // selected twice.
                Target.UndoRedo.OnChanged -= UndoRedoOnChanged;
                Target.UndoRedo.OnChanged += UndoRedoOnChanged;
            }
            Repaint();
        }

        void UndoRedoOnChanged(object sender, EventArgs e)
        {
            Repaint();
        }

        void OnEnable()
        {
            OnSelectionChange();
        }

        void OnDestroy()
        {
            if ( Target == null )
            {
                return;
            }
            Target.UndoRedo.OnChanged -= UndoRedoOnChanged;
        }

        void OnGUI()
        {
            if ( Target == null )
            {
                return;
            }

            // The highlight texture is built once, on the first draw that has a target, and reused
            // afterwards.
            if (BackgroundTexture == null)
            {
                BackgroundTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                // Dividing the color by 255 turns the byte-style components into the 0–1 range
                // that Color expects.
                BackgroundTexture.SetPixel(0, 0, new Color(61, 96, 145, 255) / 255);
                BackgroundTexture.Apply();
                DontDestroyOnLoad(BackgroundTexture);
            }
            scroll = EditorGUILayout.BeginScrollView(scroll);
            // The loop runs Length + 1 times, so a history with Length 3 draws rows 0 through 3.
            for (int i = 0; i < Target.UndoRedo.Length + 1; i++)
            {
                string text = Target.UndoRedo.GetName(i);
                Rect rect = GUILayoutUtility.GetRect(new GUIContent(text), EditorStyles.foldout);
                if (i == Target.UndoRedo.Pointer)
                {
                    GUI.DrawTexture(rect, BackgroundTexture);
                }
                // The foldout is always drawn collapsed and its result is ignored, so it only
                // serves as a styled row label.
                EditorGUI.Foldout(rect, false, text, EditorStyles.foldout);   
            }

            EditorGUILayout.EndScrollView();
        }
    }


}
