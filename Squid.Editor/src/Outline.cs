/*
 * Draws an editor window listing the control tree of the selected SquidLayout as an indented,
 * foldable outline. OnGUI lays out the tree by recursing through FoldOut from the layout's
 * Desktop; each row keeps its rectangle, control ID and expanded flag in a ControlStatus stored in
 * the control's UserData. Clicking rows edits the shared SquidEditor.Selection, and dragging rows
 * or dropped types onto a container reparents or creates controls, recording each change in the
 * layout's undo history. When SquidEditor raises SelectionChanged, the static handler expands
 * every ancestor of the selected controls and asks the next OnGUI pass to move keyboard focus to
 * the selected row.
 */
namespace Squid.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEditor;
    using UnityEngine;
    using UE = UnityEngine;

    public class Outline : EditorWindow
    {
        private Vector2 scroll;

        /// <summary>
        /// Opens or focuses the single Outline window from the Squid menu and enables MouseMove
        /// events for it.
        /// </summary>
        [MenuItem("Squid/Outline", false, 105)]
        static void Init()
        {
            var window = (Outline)EditorWindow.GetWindow(typeof(Outline));
            window.title = "Squid Outline";
            window.wantsMouseMove = true;
        }

        private void OnEnable()
        {
            // Copies the built-in scene skin's lock button style; its onActive background is later
            // used as the icon on element rows.
            lockButton = new GUIStyle(EditorGUIUtility.GetBuiltinSkin(EditorSkin.Scene).FindStyle("IN LockButton"));

            // Removing before adding keeps exactly one subscription when the window is enabled
            // again; this works because the handler is a static method, so the two delegates
            // compare equal.
            SquidEditor.SelectionChanged -= new EventHandler(SquidEditor_SelectionChanged);
            SquidEditor.SelectionChanged += new EventHandler(SquidEditor_SelectionChanged);

            OnSelectionChange();
        }

        /// <summary>
        /// Called by Unity when the editor selection changes; Target becomes null unless the active
        /// object is a SquidLayout, which makes OnGUI draw nothing.
        /// </summary>
        private void OnSelectionChange()
        {
            if (Selection.activeObject == null)
            {
                Target = null;
                return;
            }

            Target = Selection.activeObject as SquidLayout;
            Repaint();
        }

        /// <summary>
        /// Repainting on each inspector update keeps the outline in step with changes made
        /// elsewhere, such as in SquidEditor's selection.
        /// </summary>
        private void OnInspectorUpdate()
        {
            Repaint();
        }

        private SquidLayout Target;

        /// <summary>
        /// Set by the static selection handler and consumed at the end of the next OnGUI, which
        /// moves keyboard focus and clears it.
        /// </summary>
        private static bool BackSelected = false;
        /// <summary>
        /// Control ID of the selected row; while drawing, each selected row overwrites it, so with
        /// several selected the last one drawn wins.
        /// </summary>
        private static int SelectedControlID;
        /// <summary>
        /// Tracks only the left Control key from KeyDown and KeyUp events seen by this window; when
        /// true, clicking a row toggles it in the selection instead of replacing it.
        /// </summary>
        private bool CtrlPressed;
        /// <summary>
        /// Raised by a row click during FoldOut so that the transformer is brought to front once,
        /// after the whole tree has been laid out.
        /// </summary>
        private bool SelectionChanged;
        /// <summary>
        /// Container row currently under the mouse during a drag, set in FoldOut on DragUpdated and
        /// used by the DragPerform handling in OnGUI.
        /// </summary>
        private Control DropTarget;
        private DragAndDropVisualMode VisualMode;
        private UE.Texture2D BackgroundTexture;

        /// <summary>
        /// Control pressed on in this outline, armed on MouseDown so that a following MouseDrag
        /// over the same row starts a drag; cleared on MouseUp and after a drop.
        /// </summary>
        public static Control DraggedControl;
        private static GUIStyle lockButton;

        void OnGUI()
        {
            if (Target == null)
            {
                return;
            }

            if (UE.Application.isPlaying)
            {
                return;
            }

            // Lazily builds the one-pixel texture that is stretched over selected rows as their
            // highlight; DontDestroyOnLoad keeps it alive across scene loads.
            if (BackgroundTexture == null)
            {
                BackgroundTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                BackgroundTexture.SetPixel(0, 0, new Color(0.23921569f, 0.3764706f, 0.5686275f, 1.0f));
                BackgroundTexture.Apply();
                DontDestroyOnLoad(BackgroundTexture);
            }

            // A mouse release ends any pending drag, so a later MouseDrag cannot start one from a
            // stale press.
            if (UE.Event.current.type == EventType.MouseUp)
            {
                DraggedControl = null;
                DropTarget = null;
            }


            if (UE.Event.current.type == EventType.KeyDown && UE.Event.current.keyCode == KeyCode.LeftControl)
            {
                CtrlPressed = true;
            }

            if (UE.Event.current.type == EventType.KeyUp && UE.Event.current.keyCode == KeyCode.LeftControl)
            {
                CtrlPressed = false;
            }

            // The empty toolbar label draws a header bar above the scroll view, and naming the
            // scroll view lets focus return to it when the selection is empty.
            EditorGUIUtility.LookLikeInspector();

            GUILayout.Label("", EditorStyles.toolbarDropDown);
            UE.GUI.SetNextControlName("scrollview");
            scroll = EditorGUILayout.BeginScrollView(scroll);
            FoldOut(Target.Desktop);
            // SelectionChanged is cleared here, so this call runs once after a row is clicked.
            if (SelectionChanged)
            {
                SquidEditor.BringTransformerToFront();
                SelectionChanged = false;
            }
            EditorGUILayout.EndScrollView();

            // If the mouse has left the last drop target's row, the cursor stops showing a copy or
            // move hint.
            if (DropTarget != null)
            {
                var status = ((ControlStatus)DropTarget.UserData);
                if (!status.GUIRect.Contains(UE.Event.current.mousePosition))
                {
                    VisualMode = DragAndDropVisualMode.None;
                }
            }

            // Both drag events are consumed here after FoldOut has updated DropTarget and
            // VisualMode for the row under the mouse.
            if (UE.Event.current.type == EventType.DragUpdated || UE.Event.current.type == EventType.DragPerform)
            {
                #region
                if (UE.Event.current.type == EventType.DragPerform)
                {
                    // A drop applies only if the mouse is still inside the target row's rectangle;
                    // otherwise the target and hint are cleared.
                    if (DropTarget != null)
                    {
                        var status = ((ControlStatus)DropTarget.UserData);
                        if (status.GUIRect.Contains(UE.Event.current.mousePosition))
                        {
                            // Data under "squid_type" is a control Type to instantiate. It needs a
                            // public parameterless constructor for Activator, and the new control
                            // gets a fixed 100 by 100 size and the "button" style.
                            var data = DragAndDrop.GetGenericData("squid_type");

                            if (data != null)
                            {
                                var newControl = (Control)Activator.CreateInstance(data as Type);
                                newControl.Size = new Point(100, 100);
                                newControl.Style = "button";
                                newControl.Parent = DropTarget;
                                var protocol = new ProtocolControlsAdd(new List<Control>() { newControl }, DropTarget);
                                Target.UndoRedo.Add(protocol, "Add controls");
                                VisualMode = DragAndDropVisualMode.Copy;
                            }
                            else
                            {
                                // Otherwise the data may be an existing control dragged from this
                                // outline, which is moved under the drop target.
                                data = DragAndDrop.GetGenericData("squid_control");

                                if (data != null)
                                {
                                    var control = data as Control;
                                    // Dropping a control onto itself or onto one of its own
                                    // descendants is ignored, because that reparenting would form
                                    // a cycle in the tree.
                                    if (!DropTarget.IsChildOf(control) && DropTarget != control)
                                    {
                                        // The protocol is built before Parent is reassigned so it
                                        // captures the old parent for undo.
                                        var protocol = new ProtocolControlParentChange(new List<Control>() { control }, control.Parent, DropTarget);
                                        Target.UndoRedo.Add(protocol, "Parent changed");
                                        control.Parent = DropTarget;

                                        VisualMode = DragAndDropVisualMode.Move;
                                    }
                                }
                            }
                        }
                        else
                        {
                            DropTarget = null;
                            VisualMode = DragAndDropVisualMode.None;
                        }

                    }

                    // After a drop, accepted or not, the drag state is reset and the drag is
                    // marked accepted.
                    DraggedControl = null;
                    DropTarget = null;
                    DragAndDrop.AcceptDrag();
                }

                // The event is used on both DragUpdated and DragPerform so that no other GUI code
                // handles it.
                DragAndDrop.visualMode = VisualMode;

                UE.Event.current.Use();

                #endregion
            }

            // Control names are the string form of each row's control ID (set in FoldOut), so
            // FocusControl can reach the selected row by name.
            if (BackSelected)
            {
                if (SquidEditor.Selection.Count == 0)
                {
                    UE.GUI.FocusControl("scrollview");
                }
                else
                {
                    UE.GUI.FocusControl(SelectedControlID.ToString());
                }
                BackSelected = false;
            }
        }

        /// <summary>
        /// Returns the first attribute of type T declared directly on the type, since inherited
        /// attributes are not searched, or null when there is none.
        /// </summary>
        static T GetAttribute<T>(Type type) where T : Attribute
        {
            var customAttributes = type.GetCustomAttributes(typeof(T), false);
            if (customAttributes.Length > 0)
            {
                return customAttributes[0] as T;
            }
            return null;
        }

        /// <summary>
        /// Draws one row for the control, then its container children before its elements when
        /// expanded; null controls and types marked Hidden are skipped along with their whole
        /// subtree.
        /// </summary>
        void FoldOut(Control control)
        {
            if (control == null)
            {
                return;
            }

            var elements = control.GetElements();
            var containerControl = control as IControlContainer;
            // A row is foldable if the control has elements or is a container with at least one
            // child; otherwise it is drawn as a plain label.
            var hasChildren = elements.Count > 0 || containerControl != null && containerControl.Controls.Count > 0;
            var controlType = control.GetType();

            // For example, a Button named "ok" shows as "ok (Button)", and an unnamed one as
            // "Button".
            var title = string.IsNullOrEmpty(control.Name)
                ? controlType.Name
                : control.Name + " (" + controlType.Name + ")";

            var noEditorAndInspectorAttr = GetAttribute<HiddenAttribute>(controlType);
            if (noEditorAndInspectorAttr != null)
            {
                return;
            }

            // UserData is assumed to hold a ControlStatus or be null; the cast below throws for
            // any other value.
            if (control.UserData == null)
            {
                control.UserData = new ControlStatus();
            }

            var status = (ControlStatus)control.UserData;

            if (hasChildren)
            {

                #region Foldout

                status.GUIRect = GUILayoutUtility.GetRect(new GUIContent(title), EditorStyles.foldout);
                // The ID is recomputed on every pass and also used as the row's control name,
                // which is what the focus logic in OnGUI and the selection handler rely on.
                status.EditorControlID = GUIUtility.GetControlID(FocusType.Keyboard, status.GUIRect);
                UE.GUI.SetNextControlName(status.EditorControlID.ToString());
                if (UE.Event.current.type == EventType.MouseDown && status.GUIRect.Contains(UE.Event.current.mousePosition))
                {
                    // A plain click replaces the selection with this control, while a left-Control
                    // click toggles it in or out.
                    if (!CtrlPressed)
                    {
                        SquidEditor.Selection.Clear();
                        SquidEditor.Selection.Add(control);
                    }
                    else
                    {
                        SquidEditor.Selection.AddOrRemove(control);
                    }
                    SquidEditor.ChangeSelection();
                    SelectionChanged = true;
                    // The Desktop root and element rows are never armed for dragging, so they
                    // cannot be reparented from the outline.
                    if (!control.IsElement && control != Target.Desktop)
                    {
                        DraggedControl = control;
                    }
                }

                // The drag carries the control under "squid_control", the key the DragPerform
                // branch in OnGUI reads.
                if (UE.Event.current.type == EventType.MouseDrag && DraggedControl == control)
                {
                    DragAndDrop.PrepareStartDrag();
                    DragAndDrop.SetGenericData("squid_control", control);
                    DragAndDrop.StartDrag("dragging");
                    UE.Event.current.Use();
                }

                // The highlight is drawn before the foldout so the label and arrow appear on top
                // of it.
                if (SquidEditor.Selection.Contains(control))
                {
                    UE.GUI.DrawTexture(status.GUIRect, BackgroundTexture);
                    SelectedControlID = status.EditorControlID;
                }

                if (control.IsElement)
                {
                    status.Expanded = EditorGUI.Foldout(status.GUIRect, status.Expanded,
                        new GUIContent(title, lockButton.onActive.background), EditorStyles.foldout);
                }
                else
                {
                    status.Expanded = EditorGUI.Foldout(status.GUIRect, status.Expanded,
                        title, EditorStyles.foldout);
                }

                // Only non-element containers accept drops; hovering any other row clears the
                // target, so the cursor shows no hint there.
                if (UE.Event.current.type == EventType.DragUpdated && status.GUIRect.Contains(UE.Event.current.mousePosition))
                {
                    if (!control.IsElement && control is IControlContainer)
                    {
                        DropTarget = control;
                        if (DragAndDrop.GetGenericData("squid_type") != null)
                        {
                            VisualMode = DragAndDropVisualMode.Copy;
                        }
                        else if (DragAndDrop.GetGenericData("squid_control") != null)
                        {
                            VisualMode = DragAndDropVisualMode.Move;
                        }
                    }
                    else
                    {
                        DropTarget = null;
                        VisualMode = DragAndDropVisualMode.None;
                    }
                }
                #endregion

                // Children are drawn one indent level deeper, and the level is restored afterwards
                // so sibling rows keep their depth.
                if (status.Expanded)
                {
                    EditorGUI.indentLevel++;
                    if (containerControl != null)
                    {
                        foreach (var child in containerControl.Controls)
                        {
                            FoldOut(child);
                        }
                    }
                    foreach (var element in elements)
                    {
                        FoldOut(element);
                    }
                    EditorGUI.indentLevel--;
                }
            }
            else
            {
                #region Label

                // The leaf row is indented one level for its own layout and drawing only, and the
                // level is restored before the drop checks.
                EditorGUI.indentLevel++;
                status.GUIRect = GUILayoutUtility.GetRect(new GUIContent(title), EditorStyles.label);
                status.EditorControlID = GUIUtility.GetControlID(FocusType.Keyboard, status.GUIRect);
                UE.GUI.SetNextControlName(status.EditorControlID.ToString());
                if (UE.Event.current.type == EventType.MouseDown && status.GUIRect.Contains(UE.Event.current.mousePosition))
                {
                    if (!CtrlPressed)
                    {
                        SquidEditor.Selection.Clear();
                        SquidEditor.Selection.Add(control);
                    }
                    else
                    {
                        SquidEditor.Selection.AddOrRemove(control);
                    }
                    SquidEditor.ChangeSelection();
                    SelectionChanged = true;
                    if (!control.IsElement && control != Target.Desktop)
                    {
                        DraggedControl = control;
                    }
                }

                if (UE.Event.current.type == EventType.MouseDrag && DraggedControl == control)
                {
                    DragAndDrop.PrepareStartDrag();
                    DragAndDrop.SetGenericData("squid_control", control);
                    DragAndDrop.StartDrag("dragging");
                    UE.Event.current.Use();
                }

                if (SquidEditor.Selection.Contains(control))
                {
                    UE.GUI.DrawTexture(status.GUIRect, BackgroundTexture);
                    SelectedControlID = status.EditorControlID;
                }

                // A foldout drawn with the label style and a fixed true state shows as plain text
                // with no arrow; its return value is ignored.
                if (control.IsElement)
                {
                    EditorGUI.Foldout(status.GUIRect, true,
                        new GUIContent(title, lockButton.onActive.background), EditorStyles.label);
                }
                else
                {
                    EditorGUI.Foldout(status.GUIRect, true,
                        title, EditorStyles.label);
                }

                EditorGUI.indentLevel--;

                if (UE.Event.current.type == EventType.DragUpdated && status.GUIRect.Contains(UE.Event.current.mousePosition))
                {
                    if (!control.IsElement && control is IControlContainer)
                    {
                        DropTarget = control;
                        if (DragAndDrop.GetGenericData("squid_type") != null)
                        {
                            VisualMode = DragAndDropVisualMode.Copy;
                        }
                        else if (DragAndDrop.GetGenericData("squid_control") != null)
                        {
                            VisualMode = DragAndDropVisualMode.Move;
                        }
                    }
                    else
                    {
                        DropTarget = null;
                        VisualMode = DragAndDropVisualMode.None;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Runs when SquidEditor's selection changes: it marks each selected control, records its
        /// last drawn control ID for refocusing, and sets Expanded on every ancestor up to the root
        /// so the selected row is visible in the next layout.
        /// </summary>
        private static void SquidEditor_SelectionChanged(object sender, EventArgs e)
        {
            BackSelected = true;
            foreach (var item in SquidEditor.Selection)
            {
                var tree = item;

                if (tree.UserData == null)
                {
                    tree.UserData = new ControlStatus();
                }
                var status = tree.UserData as ControlStatus;
                status.Selected = true;
                tree.UserData = status;
                SelectedControlID = status.EditorControlID;

                // Walking up through Parent until null reaches the top of the tree, giving each
                // ancestor a ControlStatus if it has none.
                while (tree.Parent != null)
                {
                    tree = tree.Parent;
                    if (tree.UserData == null)
                    {
                        tree.UserData = new ControlStatus();
                    }
                    status = tree.UserData as ControlStatus;
                    status.Expanded = true;
                    tree.UserData = status;
                }
            }
        }
    }
}
