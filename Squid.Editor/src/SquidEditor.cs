/*
 * Provides a Unity editor window for arranging the GUI controls of a layout asset and previewing a
 * skin asset, along with menu commands for cut, copy, paste, delete, undo and redo. When the
 * project selection changes, OnSelectionChange takes the active asset and Setup builds its view:
 * the layout's own Desktop, or for a skin a desktop of state buttons. OnGUI draws the toolbar and
 * then hands each event pass to DoLayoutView or DoSkinView. In the layout view, Unity events
 * become the GUI host's mouse state on Repaint passes, and that state drives rubber-band
 * selection, the transform tool's handles and drops from drag and drop. The static Selection,
 * Transformer, SelectedLayout and Invalidate are shared by the static menu commands and the
 * window, and ChangeSelection has to follow each change to Selection so the transform tool and
 * listeners catch up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using Squid.Xml;

namespace Squid.Editor
{
    /// <summary>
    /// One window instance draws the views, but most state is static so that menu commands, which
    /// Unity calls without an instance, can reach it.
    /// </summary>
    public class SquidEditor : EditorWindow
    {
        /// <summary>
        /// Top-left corner of the desktop inside the window. It is also subtracted from the window
        /// size, so the desktop fills the area below the toolbar row.
        /// </summary>
        public static Point Offset = new Point(0, 25);
        /// <summary>
        /// Controls currently picked in the layout, shared by the menu commands, the transform tool
        /// refresh in ChangeSelection and the layout functions.
        /// </summary>
        public static SelectionManager Selection = new SelectionManager();
        /// <summary>
        /// Style name that each StateButton copies into its Style on every Update, so the skin
        /// preview shows whichever style this holds.
        /// </summary>
        internal static string SelectedStyle;
        /// <summary>
        /// Serialized text of the last cut or copy. It is null until then, which keeps Paste
        /// disabled through ValidatePaste.
        /// </summary>
        private static string ClipboardXml = null;

        #region Editor

        /// <summary>
        /// Name of the input axis read on each Repaint for the wheel value. The value is doubled
        /// and truncated to an int before it reaches the GUI host.
        /// </summary>
        public string MouseWheelAxis = "Mouse ScrollWheel";
        private Vector2 mousePosition = new Vector2(0.0f, 0.0f);
        #endregion

        /// <summary>
        /// Button state taken from Unity's MouseDown and MouseUp events. It reaches the GUI host
        /// only on Repaint passes, through SetButton.
        /// </summary>
        private bool MouseDown;
        /// <summary>
        /// Mouse position at the last press. It is one corner of the rubber-band rectangle, and the
        /// current mouse position is the other.
        /// </summary>
        private Point DownPosition;
        /// <summary>
        /// Control picked under the mouse at the last press when no handle was hit. On release,
        /// either this control or those of its children inside the band are toggled.
        /// </summary>
        private Control DownControl;
        /// <summary>
        /// True while Left Control is held, tracked from key events. While it is set, a release
        /// adds to the selection instead of replacing it.
        /// </summary>
        private bool ModKeyDown;
        /// <summary>
        /// Set when a drag is accepted. The next layout pass then creates the control.
        /// </summary>
        private static bool pendingDrop;
        /// <summary>
        /// Rubber band attached to the desktop only while the button is held away from any handle,
        /// and removed on every release.
        /// </summary>
        private static SelectionRect SelectionRect;
        /// <summary>
        /// Created on the first layout pass. Until then, the static selection helpers below return
        /// without doing anything.
        /// </summary>
        private static TransformTool Transformer;
        /// <summary>
        /// Part of the transform tool grabbed at the last press. While it is non-null it receives
        /// the events and a release leaves the selection alone; it is cleared once the host reports
        /// no button at all.
        /// </summary>
        private static Control Handle;
        /// <summary>
        /// Set by static code that has no window to call Repaint on. OnGUI turns it into one
        /// repaint and clears it.
        /// </summary>
        private static bool Invalidate;
        /// <summary>
        /// Toolbar icons by name. Null means not loaded yet; LoadIcons checks for this, and
        /// PlaymodeCallback resets it to force a reload.
        /// </summary>
        private static Dictionary<string, Texture2D> Icons;
        private static GUIStyle iconStyle;
        private static GUIStyle toolbarStyle;
        /// <summary>
        /// Skin preview layout built in Setup: a filling frame that holds three columns of state
        /// buttons.
        /// </summary>
        private Frame mainFrame;
        private Frame frame1;
        private Frame frame2;
        private Frame frame3;

        /// <summary>
        /// Raised by ChangeSelection with a null sender and null arguments.
        /// </summary>
        public static event EventHandler SelectionChanged;

        /// <summary>
        /// Project menu entry that creates an empty layout asset.
        /// </summary>
        [MenuItem("Assets/Create/Squid Layout")]
        private static void CreateAsset()
        {
            CreateAsset<SquidLayout>();
        }

        /// <summary>
        /// Creates an asset of type T next to the item picked in the project view. With nothing
        /// picked the path is empty and the asset goes into Assets. With a file picked its file
        /// name is cut off, so picking Assets/UI/Main.asset places the asset in Assets/UI/, while a
        /// picked folder is used as it is. The name is New plus the type's full name, and
        /// GenerateUniqueAssetPath adds a number when that name is already taken.
        /// </summary>
        private static void CreateAsset<T>() where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();

            string path = AssetDatabase.GetAssetPath(UnityEditor.Selection.activeObject);
            if (path == "")
            {
                path = "Assets";
            }
            else if (System.IO.Path.GetExtension(path) != "")
            {
                path = path.Replace(
                    System.IO.Path.GetFileName(AssetDatabase.GetAssetPath(UnityEditor.Selection.activeObject)),
                    "");
            }

            string assetPathAndName = AssetDatabase.GenerateUniqueAssetPath(path + "/New " + typeof(T) + ".asset");

            // After saving, the project window gets focus and the new asset becomes the active
            // object, which Unity reports to open windows through OnSelectionChange.
            AssetDatabase.CreateAsset(asset, assetPathAndName);
            AssetDatabase.SaveAssets();
            EditorUtility.FocusProjectWindow();
            UnityEditor.Selection.activeObject = asset;
        }

        /// <summary>
        /// Records a delete item, stores the selection as text, then detaches every selected
        /// control that is not an element; selected elements keep their parent. The undo item is
        /// built first, while Selection[0] still has its parent, because detaching sets Parent to
        /// null. The menu only allows this with at least one control selected, which Selection[0]
        /// needs.
        /// </summary>
        [MenuItem("Squid/Cut %&x", false, 0)]
        private static void Cut()
        {
            // Controls delete protocol item
            var item = new ProtocolControlsDelete(Selection, Selection[0].Parent);
            SelectedLayout.UndoRedo.Add(item, "Delete controls");

            // Serialize controls
            var xml = new XmlSerializer();
            ClipboardXml = xml.Serialize(new ClipboardContainer(Selection));

            foreach (var c in Selection)
            {
                if (!c.IsElement)
                    c.Parent = null;
            }

            Selection.Clear();
            ChangeSelection();
        }

        /// <summary>
        /// Validator for the same menu path. Unity enables the item only when this returns true,
        /// here when at least one control is selected.
        /// </summary>
        [MenuItem("Squid/Cut %&x", true, 0)]
        private static bool ValidateCut()
        {
            return Selection.Count > 0;
        }

        /// <summary>
        /// Steps the layout's history back and asks for a repaint through Invalidate, since this
        /// static method has no window to repaint.
        /// </summary>
        [MenuItem("Squid/Undo %&z", false, 0)]
        private static void Undo()
        {
            SelectedLayout.UndoRedo.Undo();
            Invalidate = true;
        }

        /// <summary>
        /// Disabled with no layout selected, which also keeps Undo from reading a null
        /// SelectedLayout; Redo's validator below does the same.
        /// </summary>
        [MenuItem("Squid/Undo %&z", true, 0)]
        private static bool ValidateUndo()
        {
            if (SelectedLayout == null)
                return false;

            return SelectedLayout.UndoRedo.CanUndo;
        }

        [MenuItem("Squid/Redo %&y", false, 0)]
        private static void Redo()
        {
            SelectedLayout.UndoRedo.Redo();
            Invalidate = true;
        }

        [MenuItem("Squid/Redo %&y", true, 0)]
        private static bool ValidateRedo()
        {
            if (SelectedLayout == null)
                return false;

            return SelectedLayout.UndoRedo.CanRedo;
        }

        /// <summary>
        /// Stores the selection as text. The controls stay in place and no undo item is added.
        /// </summary>
        [MenuItem("Squid/Copy %&c", false, 1)]
        private static void Copy()
        {
            var xml = new XmlSerializer();
            ClipboardXml = xml.Serialize(new ClipboardContainer(Selection));
        }

        [MenuItem("Squid/Copy %&c", true, 1)]
        private static bool ValidateCopy()
        {
            return Selection.Count > 0;
        }

        /// <summary>
        /// Rebuilds controls from the stored text and attaches them to the single selected
        /// container, or otherwise to the desktop. Each paste deserializes the text again, so
        /// pasting twice yields two separate sets of controls. The pasted controls then become the
        /// selection, and the add item is recorded after they are attached.
        /// </summary>
        [MenuItem("Squid/Paste %&v", false, 2)]
        private static void Paste()
        {
            var xml = new XmlSerializer();
            ClipboardContainer clipboard = xml.Deserialize<ClipboardContainer>(ClipboardXml);
            Control parent = SelectedLayout.Desktop;

            // Only exactly one selected control that can hold children becomes the parent. Several
            // selected controls, or a single plain control, fall back to the desktop.
            if (Selection.Count == 1 && Selection[0] is IControlContainer)
                parent = Selection[0];

            foreach (var c in clipboard.Controls)
                c.Parent = parent;

            Selection.Clear();
            Selection.Select(clipboard.Controls);
            ChangeSelection();

            // Add undoRedo item
            var item = new ProtocolControlsAdd(clipboard.Controls, parent);
            SelectedLayout.UndoRedo.Add(item, "Paste controls");
        }

        [MenuItem("Squid/Paste %&v", true, 2)]
        private static bool ValidatePaste()
        {
            // Requires a layout to paste into and clipboard text that is neither null nor empty.
            return SelectedLayout != null && ClipboardXml != null && ClipboardXml != "";
        }

        /// <summary>
        /// Same steps as Cut without touching the clipboard. The delete item is made before
        /// detaching so it still sees the first selected control's parent, and elements are left
        /// attached.
        /// </summary>
        [MenuItem("Squid/Delete %Del", false, 52)]
        private static void Delete()
        {
            // Add undoRedo item
            var item = new ProtocolControlsDelete(Selection, Selection[0].Parent);
            SelectedLayout.UndoRedo.Add(item, "Delete controls");

            foreach (var c in Selection)
            {
                if (!c.IsElement)
                    c.Parent = null;
            }

            Selection.Clear();
            ChangeSelection();
        }

        [MenuItem("Squid/Delete %Del", true, 52)]
        private static bool ValidateDelete()
        {
            return Selection.Count > 0;
        }

        /// <summary>
        /// Builds a sprite font asset from a Unity font by reading the font's serialized character
        /// table. The asset is created at asset_path first and filled afterwards, and SetDirty
        /// marks it so the filled values are saved. Each m_CharacterRects entry gives one glyph,
        /// with its uv and vert rectangles, index and width, in the font's own order.
        /// </summary>
        private SpriteFont BuildFont(UnityEngine.Font font, string asset_path)
        {
            SpriteFont squidFont = ScriptableObject.CreateInstance<SpriteFont>();
            AssetDatabase.CreateAsset(squidFont, asset_path);

            var fontSerialized = new SerializedObject(font);

            int num_chars = fontSerialized.FindProperty("m_CharacterRects.Array.size").intValue;
            squidFont.glyphs = new SpriteFont.Glyph[num_chars];
            for (int i = 0; i < num_chars; i++)
            {
                string prefix = "m_CharacterRects.Array.data[" + i + "]";
                var g = new SpriteFont.Glyph();
                squidFont.glyphs[i] = g;

                g.uv = fontSerialized.FindProperty(prefix + ".uv").rectValue;
                g.vert = fontSerialized.FindProperty(prefix + ".vert").rectValue;
                g.index = fontSerialized.FindProperty(prefix + ".index").intValue;
                g.width = fontSerialized.FindProperty(prefix + ".width").floatValue;
            }

            // The texture is loaded from the font's own asset path as a Texture2D. If no Texture2D
            // is found there, the field is left null.
            string tex_path = AssetDatabase.GetAssetPath(font);
            var texture = AssetDatabase.LoadAssetAtPath(tex_path, typeof(Texture2D)) as Texture2D;
            squidFont.sprite_texture = texture;
            EditorUtility.SetDirty(squidFont);

            return squidFont;
        }

        /// <summary>
        /// Menu entry that opens the window, reusing an open one. It turns on mouse-move events so
        /// hover state updates while no button is pressed.
        /// </summary>
        [MenuItem("Squid/Editor", false, 110)]
        private static void Init()
        {
            // Get existing open window or if none, make a new one:
            var window = EditorWindow.GetWindow(typeof(SquidEditor)) as SquidEditor;
            window.wantsMouseMove = true;
            window.title = "Squid Editor";
        }

        /// <summary>
        /// Unity calls this several times a second while the window is open. Repainting here keeps
        /// the view running without any input.
        /// </summary>
        private void OnInspectorUpdate()
        {
            Repaint();
        }

        /// <summary>
        /// Loads a 16 by 16 icon from the library's resources and files it under its name. Adding
        /// the same name twice would throw, as Dictionary.Add does for duplicate keys, so this is
        /// only reached through LoadIcons with a fresh table.
        /// </summary>
        private static void LoadIcon(string name)
        {
            Icons.Add(name, IconUtil.LoadDllResource(name, 16, 16));
        }

        /// <summary>
        /// Fills the icon table and builds the two toolbar styles, both 26 pixels high, but only
        /// when Icons is null. DoToolsGUI calls this on every pass, so after the first load the
        /// cost is one check.
        /// </summary>
        private static void LoadIcons()
        {
            if (Icons != null)
                return;

            Icons = new Dictionary<string, Texture2D>();

            LoadIcon("AlignBottom");
            LoadIcon("AlignCenter");
            LoadIcon("AlignLeft");
            LoadIcon("AlignMiddle");
            LoadIcon("AlignRight");
            LoadIcon("AlignTop");
            LoadIcon("MakeSameHeight");
            LoadIcon("MakeSameSize");
            LoadIcon("MakeSameWidth");
            LoadIcon("SpacingHorDecrease");
            LoadIcon("SpacingHorEqual");
            LoadIcon("SpacingHorIncrease");
            LoadIcon("SpacingHorRemove");
            LoadIcon("SpacingVertDecrease");
            LoadIcon("SpacingVertEqual");
            LoadIcon("SpacingVertIncrease");
            LoadIcon("SpacingVertRemove");
            LoadIcon("Undo");
            LoadIcon("Redo");
            LoadIcon("Save");

            iconStyle = new GUIStyle(EditorStyles.toolbarButton);
            iconStyle.fixedHeight = 26;
            iconStyle.contentOffset = Vector2.zero;
            toolbarStyle = new GUIStyle(EditorStyles.toolbarButton);
            toolbarStyle.fixedHeight = 26;
        }

        /// <summary>
        /// Set from the project selection in OnSelectionChange, and null when the active object is
        /// not a layout.
        /// </summary>
        private static SquidLayout SelectedLayout;
        private static SquidSkin SelectedSkin;

        /// <summary>
        /// Called by Unity when the project selection changes, and by OnEnable. It drops the
        /// control selection, unhooks the old layout's undo listener, reads the new active object
        /// as a layout or a skin, and builds its view through Setup. With nothing selected, both
        /// assets and Desktop are cleared, so OnGUI draws only the toolbar.
        /// </summary>
        private void OnSelectionChange()
        {
            // The selected controls belong to the layout shown until now, so nothing stays
            // selected whatever is selected next.
            Selection.Clear();
            ChangeSelection();

            // Unsubscribe
            if (UnityEditor.Selection.activeObject == null)
            {
                if (SelectedLayout != null)
                    SelectedLayout.UndoRedo.OnChanged -= UndoRedoOnChanged;

                SelectedLayout = null;
                SelectedSkin = null;

                Desktop = null;
                return;
            }

            // Unhooked before the field is replaced; otherwise the previous layout would keep
            // repainting this window.
            if (SelectedLayout != null)
                SelectedLayout.UndoRedo.OnChanged -= UndoRedoOnChanged;

            SelectedLayout = UnityEditor.Selection.activeObject as SquidLayout;
            SelectedSkin = UnityEditor.Selection.activeObject as SquidSkin;

            if (SelectedLayout != null)
            {
                Setup();
                // Removing before adding leaves a single handler even if this layout was already
                // hooked.
                SelectedLayout.UndoRedo.OnChanged -= UndoRedoOnChanged;
                SelectedLayout.UndoRedo.OnChanged += UndoRedoOnChanged;
            }

            if (SelectedSkin != null)
                Setup();

            Repaint();
        }

        /// <summary>
        /// Repaints after any change in the layout's history, such as an undo or redo from the
        /// toolbar.
        /// </summary>
        private void UndoRedoOnChanged(object sender, EventArgs e)
        {
            Repaint();
        }

        /// <summary>
        /// Installs a renderer for the GUI host, hooks play mode changes and loads the current
        /// selection. The hook is removed before it is added, so repeated enables leave a single
        /// callback.
        /// </summary>
        private void OnEnable()
        {
            GuiHost.Renderer = new UnityRenderer();

            EditorApplication.playmodeStateChanged -= this.PlaymodeCallback;
            EditorApplication.playmodeStateChanged += this.PlaymodeCallback;

            OnSelectionChange();
        }

        /// <summary>
        /// Unhooks the undo listener so history changes no longer repaint the closed window.
        /// </summary>
        private void OnDestroy()
        {
            if (SelectedLayout == null)
                return;

            SelectedLayout.UndoRedo.OnChanged -= UndoRedoOnChanged;
        }

        /// <summary>
        /// Desktop shown in the skin view. For a layout, Setup sets it to the layout's own desktop.
        /// </summary>
        public Desktop Desktop;
        public Skin Skin;

        /// <summary>
        /// Loads the view for the selected asset. A layout is deserialized into its Desktop and
        /// gets its skin's instance, or a new Skin when it has none. A skin gets a fresh desktop
        /// holding a filling frame with three left-docked 108-pixel columns, for plain, checked and
        /// selected states, with five buttons each, so the states can be compared side by side.
        /// </summary>
        private void Setup()
        {
            if (SelectedLayout != null)
            {
                SelectedLayout.Deserialize();
                Desktop = SelectedLayout.Desktop;

                if (SelectedLayout.Skin != null)
                    Skin = SelectedLayout.Skin.GetInstance();
                else
                    Skin = new Skin();
            }

            if (SelectedSkin != null)
            {
                Desktop = new Desktop();

                mainFrame = new Frame();
                mainFrame.Dock = DockStyle.Fill;
                Desktop.Controls.Add(mainFrame);

                frame1 = new Frame();
                frame1.Size = new Point(108, 108);
                frame1.Dock = DockStyle.Left;
                mainFrame.Controls.Add(frame1);
                AddState(ControlState.Default, frame1);
                AddState(ControlState.Hot, frame1);
                AddState(ControlState.Pressed, frame1);
                AddState(ControlState.Focused, frame1);
                AddState(ControlState.Disabled, frame1);

                frame2 = new Frame();
                frame2.Size = new Point(108, 108);
                frame2.Dock = DockStyle.Left;
                mainFrame.Controls.Add(frame2);
                AddState(ControlState.Checked, frame2);
                AddState(ControlState.CheckedHot, frame2);
                AddState(ControlState.CheckedPressed, frame2);
                AddState(ControlState.CheckedFocused, frame2);
                AddState(ControlState.CheckedDisabled, frame2);

                frame3 = new Frame();
                frame3.Size = new Point(108, 108);
                frame3.Dock = DockStyle.Left;
                mainFrame.Controls.Add(frame3);
                AddState(ControlState.Selected, frame3);
                AddState(ControlState.SelectedHot, frame3);
                AddState(ControlState.SelectedPressed, frame3);
                AddState(ControlState.SelectedFocused, frame3);
                AddState(ControlState.SelectedDisabled, frame3);

                // A skin that the inspector has read already is not read again, so the preview,
                // the inspector and Save share one Skin.
                if (SelectedSkin.Skin == null)
                    SelectedSkin.Deserialize();
                Skin = SelectedSkin.Skin;
            }
        }

        /// <summary>
        /// Adds one 100 by 100 preview button, docked to the top of the column with a 4-pixel
        /// margin. The state is stored in Tag for StateButton and also shown as its text.
        /// </summary>
        private void AddState(ControlState state, Frame target)
        {
            var sb = new StateButton();
            sb.Size = new Point(100, 100);
            sb.Dock = DockStyle.Top;
            sb.Margin = new Margin(4);
            sb.Tag = state;
            sb.Text = state.ToString();
            target.Controls.Add(sb);
        }

        /// <summary>
        /// Preview button that ignores the mouse. LateUpdate overwrites whatever state the base
        /// class computed with the one held in Tag, and Update follows SelectedStyle and the
        /// parent's width.
        /// </summary>
        [ToolboxAttribute(false)]
        private class StateButton : Button
        {
            /// <summary>
            /// The width becomes a fifth of the parent's width less 8, and the height is kept: a
            /// parent 540 wide gives 540 / 5 - 8 = 100.
            /// </summary>
            protected override void Update()
            {
                Style = SelectedStyle;
                Point newSize = Parent.Size / 5;
                newSize += new Point(-8, 0);
                Size = new Point(newSize.x, Size.y);
            }

            /// <summary>
            /// The base pass runs first, so the state from Tag overrides whatever the base pass
            /// set.
            /// </summary>
            protected override void LateUpdate()
            {
                base.LateUpdate();
                this.State = (ControlState)this.Tag;
            }
        }

        /// <summary>
        /// Wraps the controls for the XML serializer so a whole selection travels as one object.
        /// </summary>
        private class ClipboardContainer
        {
            public List<Control> Controls { get; set; }

            public ClipboardContainer()
            {
                Controls = new List<Control>();
            }

            /// <summary>
            /// The list is copied, so clearing Selection afterwards leaves the container's contents
            /// intact.
            /// </summary>
            public ClipboardContainer(List<Control> controls)
            {
                Controls = new List<Control>(controls);
            }

            public ClipboardContainer(Control control)
            {
                Controls = new List<Control>();
                Controls.Add(control);
            }
        }

        /// <summary>
        /// Receives undo items from the transform tool's OnProtocol event and adds them to the
        /// layout's history under the given name.
        /// </summary>
        private void ProtocolHandler(ProtocolItem item, string name)
        {
            SelectedLayout.UndoRedo.Add(item, name);
        }

        #region Draw

        /// <summary>
        /// Draws the toolbar row: undo, redo and save, then groups for sizes, alignment, and
        /// horizontal and vertical spacing, separated by 16-pixel gaps. A button's action runs on
        /// the pass in which GUILayout.Button reports the click.
        /// </summary>
        private void DoToolsGUI()
        {
            LoadIcons();

            EditorGUILayout.BeginHorizontal(toolbarStyle);
            GUILayoutOption width_icon = GUILayout.Width(28);
            EditorGUIUtility.SetIconSize(new Vector2(16, 16));

            // The buttons ask the menu items' validators first, as the menu does.
            if (GUILayout.Button(new GUIContent(Icons["Undo"], "Undo"), iconStyle, width_icon) && ValidateUndo())
                Undo();

            if (GUILayout.Button(new GUIContent(Icons["Redo"], "Redo"), iconStyle, width_icon) && ValidateRedo())
                Redo();

            // Save has no validator; SaveToAsset itself does nothing when no asset is selected.
            if (GUILayout.Button(new GUIContent(Icons["Save"], "Save"), iconStyle, width_icon))
                SaveToAsset();

            GUILayout.Space(16);

            // The size, align and spacing actions return early when fewer than two controls are
            // selected.
            if (GUILayout.Button(new GUIContent(Icons["MakeSameHeight"], "Make same height"), iconStyle, width_icon))
                MakeSameHeight();

            if (GUILayout.Button(new GUIContent(Icons["MakeSameWidth"], "Make same width"), iconStyle, width_icon))
                MakeSameWidth();

            if (GUILayout.Button(new GUIContent(Icons["MakeSameSize"], "Make same size"), iconStyle, width_icon))
                MakeSameSize();

            GUILayout.Space(16);

            if (GUILayout.Button(new GUIContent(Icons["AlignTop"], "Align top"), iconStyle, width_icon))
                AlignTop();

            if (GUILayout.Button(new GUIContent(Icons["AlignBottom"], "Align bottom"), iconStyle, width_icon))
                AlignBottom();

            if (GUILayout.Button(new GUIContent(Icons["AlignLeft"], "Align left"), iconStyle, width_icon))
                AlignLeft();

            if (GUILayout.Button(new GUIContent(Icons["AlignRight"], "Align right"), iconStyle, width_icon))
                AlignRight();

            if (GUILayout.Button(new GUIContent(Icons["AlignMiddle"], "Align middle"), iconStyle, width_icon))
                AlignMiddle();

            if (GUILayout.Button(new GUIContent(Icons["AlignCenter"], "Align center"), iconStyle, width_icon))
                AlignCenter();

            GUILayout.Space(16);

            if (GUILayout.Button(new GUIContent(Icons["SpacingHorIncrease"], "Increase horizontal spacing"), iconStyle, width_icon))
                SpacingHorIncrease();

            if (GUILayout.Button(new GUIContent(Icons["SpacingHorDecrease"], "Decrease horizontal spacing"), iconStyle, width_icon))
                SpacingHorDecrease();

            if (GUILayout.Button(new GUIContent(Icons["SpacingHorEqual"], "Equal horizontal spacing"), iconStyle, width_icon))
                SpacingHorEqual();

            if (GUILayout.Button(new GUIContent(Icons["SpacingHorRemove"], "Remove horizontal spacing"), iconStyle, width_icon))
                SpacingHorRemove();

            GUILayout.Space(16);

            if (GUILayout.Button(new GUIContent(Icons["SpacingVertIncrease"], "Increase vertical spacing"), iconStyle, width_icon))
                SpacingVertIncrease();

            if (GUILayout.Button(new GUIContent(Icons["SpacingVertDecrease"], "Decrease vertical spacing"), iconStyle, width_icon))
                SpacingVertDecrease();

            if (GUILayout.Button(new GUIContent(Icons["SpacingVertEqual"], "Equal vertical spacing"), iconStyle, width_icon))
                SpacingVertEqual();

            if (GUILayout.Button(new GUIContent(Icons["SpacingVertRemove"], "Remove vertical spacing"), iconStyle, width_icon))
                SpacingVertRemove();

            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Writes the edited asset back. For a layout, the transform tool is taken off the desktop
        /// during Serialize so it is not saved with the controls; the layout and its skin are
        /// marked dirty, assets are saved, and the tool is put back. For a skin, only the skin is
        /// serialized, marked and saved.
        /// </summary>
        private void SaveToAsset()
        {
            if (SelectedLayout != null)
            {
                RemoveTransform();
                SelectedLayout.Serialize();
                EditorUtility.SetDirty(SelectedLayout);

                if (SelectedLayout.Skin != null)
                {
                    SelectedLayout.Skin.Serialize();
                    EditorUtility.SetDirty(SelectedLayout.Skin);
                }

                AssetDatabase.SaveAssets();
                AddTransformer();
            }

            if (SelectedSkin != null)
            {
                SelectedSkin.Serialize();
                EditorUtility.SetDirty(SelectedSkin);
                AssetDatabase.SaveAssets();
            }
        }

        /// <summary>
        /// Unity calls this for each GUI event. The toolbar comes first so its row sits above
        /// Offset, followed by the layout view, or otherwise the skin view. A pending Invalidate
        /// becomes a single Repaint here and is then cleared.
        /// </summary>
        private void OnGUI()
        {            
            DoToolsGUI();

            if (SelectedLayout != null)
                DoLayoutView();
            else if (SelectedSkin != null)
                DoSkinView();
            
            if (Invalidate)
            {
                Repaint();
                Invalidate = false;
            }
        }

        /// <summary>
        /// Modifier state refreshed from the event's modifiers at the start of each layout pass.
        /// </summary>
        private static bool AltDown = false, CtrlDown = false;

        /// <summary>
        /// Handles one event pass of the layout editor. Mouse and key events only update fields and
        /// are consumed. On Repaint, the GUI host receives the mouse, wheel, button and time, and
        /// the desktop is updated in design mode below Offset. The button state read back from the
        /// host then selects the branch: a release finishes a click or band, a hold draws the band,
        /// and a press grabs a transform handle or picks a control. After that, the grabbed handle
        /// gets the events, cursor areas are set, the desktop is drawn on Repaint, and drag and
        /// drop is served.
        /// </summary>
        private void DoLayoutView()
        {
            if (SelectedLayout.Desktop == null)
                return;

            // The transform tool and the rubber band are created on the first layout pass, and the
            // tool's undo items are routed to ProtocolHandler.
            if (Transformer == null)
            {
                Transformer = new TransformTool();
                Transformer.OnProtocol += new ProtocolUpdateHandler(ProtocolHandler);
                SelectionRect = new SelectionRect();
            }

            AltDown = (Event.current.modifiers & EventModifiers.Alt) != 0;
            CtrlDown = (Event.current.modifiers & EventModifiers.Control) != 0;

            EventType eventType = Event.current.type;
            mousePosition = Event.current.mousePosition;

            switch (eventType)
            {
                // Events are consumed so Unity does not pass them on. The state they leave behind
                // is read on the next Repaint.
                case EventType.MouseDown:
                    MouseDown = true;
                    Event.current.Use();
                    break;

                case EventType.MouseUp:
                    MouseDown = false;
                    Event.current.Use();
                    break;

                // Only Left Control sets or clears ModKeyDown.
                case EventType.KeyUp:
                    if (Event.current.keyCode == KeyCode.LeftControl)
                        ModKeyDown = false;
                    Event.current.Use();
                    break;

                case EventType.KeyDown:
                    if (Event.current.keyCode == KeyCode.LeftControl)
                        ModKeyDown = true;
                    Event.current.Use();
                    break;
            }

            // Update control
            if (Event.current.type == EventType.Repaint)
            {
                // The host draws with the layout's skin asset, or with no skin when the layout has
                // none.
                if (SelectedLayout.Skin != null)
                    GuiHost.SetSkin(SelectedLayout.Skin.Skin);
                else
                    GuiHost.SetSkin(null);

                // Unity's frame time in seconds, converted to milliseconds for the host.
                GuiHost.TimeElapsed = Time.deltaTime * 1000f;
                GuiHost.SetMouse((int)mousePosition.x, (int)mousePosition.y, (int)(Input.GetAxis(MouseWheelAxis) * 2f));
                GuiHost.SetButton(0, MouseDown);

                SelectedLayout.Desktop.DesignMode = true;
                SelectedLayout.Desktop.Position = Offset;
                // The desktop fills the window minus Offset, so a window 800 by 600 gives a
                // desktop 800 by 575.
                SelectedLayout.Desktop.Size = new Point((int)position.width, (int)position.height) - Offset;
                SelectedLayout.Desktop.Update();
            }

            // The button state moves only on Repaint, so the release and the press are handled on
            // that pass alone; the passes until the next Repaint would otherwise toggle a
            // Ctrl-click back, or take a press for a grab of the transform tool's stale frame.
            if (eventType == EventType.Repaint && GuiHost.MouseButton(0) == ButtonState.Released)
            {
                // The band is removed on every release, whether or not it was shown.
                SelectionRect.Parent = null;

                // A release that ends a handle drag leaves the selection as it is.
                if (Handle == null)
                {
                    // Without Left Control held, a release replaces the selection; with it held,
                    // AddOrRemove below toggles controls in or out.
                    if (!ModKeyDown)
                        Selection.Clear();

                    if (DownControl != null)
                    {
                        // The corners are sorted per axis so the band works in any drag direction:
                        // pressing at (50, 80) and releasing at (20, 100) gives p1 (20, 80) and p2
                        // (50, 100).
                        var p1 = new Point(Math.Min(DownPosition.x, GuiHost.MousePosition.x), Math.Min(DownPosition.y, GuiHost.MousePosition.y));
                        var p2 = new Point(Math.Max(DownPosition.x, GuiHost.MousePosition.x), Math.Max(DownPosition.y, GuiHost.MousePosition.y));

                        // In a container, every child within the band is toggled, skipping the
                        // transform tool. If no child was within it, the container itself is
                        // toggled instead, except when it is the desktop.
                        if (DownControl is IControlContainer)
                        {
                            bool added = false;
                            foreach (Control c in ((IControlContainer)DownControl).Controls)
                            {
                                if (!(c is TransformTool) && c.InRect(p1, p2))
                                {
                                    Selection.AddOrRemove(c);
                                    added = true;
                                }
                            }

                            if (!added && DownControl != SelectedLayout.Desktop)
                                Selection.AddOrRemove(DownControl);
                        }
                        else if (DownControl != SelectedLayout.Desktop)
                            Selection.AddOrRemove(DownControl);
                    }

                    // Runs even when nothing was toggled, which refreshes the transform tool and
                    // requests a repaint.
                    ChangeSelection();
                }
            }
            else if (GuiHost.MouseButton(0) == ButtonState.Hold)
            {
                // With a handle grabbed, the hold moves the handle instead, and no band is shown.
                if (Handle == null)
                {
                    Point p1 = new Point(Math.Min(DownPosition.x, GuiHost.MousePosition.x), Math.Min(DownPosition.y, GuiHost.MousePosition.y));
                    Point p2 = new Point(Math.Max(DownPosition.x, GuiHost.MousePosition.x), Math.Max(DownPosition.y, GuiHost.MousePosition.y));

                    SelectionRect.Position = p1;
                    SelectionRect.Size = p2 - p1;

                    SelectionRect.Parent = SelectedLayout.Desktop;
                }
            }
            else if (eventType == EventType.Repaint && GuiHost.MouseButton(0) == ButtonState.Pressed)
            {
                // A press records the start point and, when the transform tool is shown, tries its
                // handles first.
                DownPosition = GuiHost.MousePosition;

                if (Transformer.Parent != null)
                    Handle = Transformer.GetControlAt(GuiHost.MousePosition.x, GuiHost.MousePosition.y);

                // When no handle was hit, the tool is detached during the pick so that the control
                // under it is found, and then it is put back on the desktop.
                if (Handle == null)
                {
                    Transformer.Parent = null;
                    DownControl = SelectedLayout.Desktop.PickControl(GuiHost.MousePosition.x, GuiHost.MousePosition.y, Desktop.PickMode.Visible);
                    Transformer.Parent = SelectedLayout.Desktop;
                }
            }

            // The grabbed handle gets every event pass so it can follow the mouse.
            if (Handle != null)
                Handle.DoEvents();

            // The handle stays grabbed through the Released state and is dropped only once the
            // host reports no button.
            if (GuiHost.MouseButton(0) == ButtonState.None)
                Handle = null;

            CursorRects();

            // Draw control
            if (eventType == EventType.Repaint)
            {
                SpriteBatch.EditorMode = true;
                SpriteBatch.UseCurrentCamera = false;
                SelectedLayout.Desktop.Draw();
            }

            // While an item that carries a squid_type is dragged over the view, the cursor shows a
            // copy.
            if (eventType == EventType.DragUpdated || eventType == EventType.DragPerform)
            {
                // Handle drag
                if (DragAndDrop.GetGenericData("squid_type") != null)
                    DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
            }

            // A drop accepted on an earlier pass is built here, before this pass can set
            // pendingDrop again, so a control is created on the pass after DragPerform.
            if (pendingDrop)
                DropControl();

            if (eventType == EventType.DragPerform)
            {
                DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
                DragAndDrop.AcceptDrag();
                pendingDrop = true;
            }
        }

        /// <summary>
        /// Handles one event pass of the skin preview. The preview desktop runs outside design mode
        /// with the skin asset's Skin, so the buttons take the host's mouse while LateUpdate still
        /// forces the state they show. Update and Draw both run only on Repaint.
        /// </summary>
        private void DoSkinView()
        {
            int controlID = GUIUtility.GetControlID(FocusType.Passive);
            EventType eventType = Event.current.type;
            mousePosition = Event.current.mousePosition;

            switch (eventType)
            {
                case EventType.MouseDown:
                    MouseDown = true;
                    break;

                case EventType.MouseUp:
                    MouseDown = false;
                    break;

                case EventType.Layout:
                    HandleUtility.AddDefaultControl(controlID);
                    break;
            }

            // Update control
            if (Event.current.type == EventType.Repaint)
            {
                // The asset's Skin, which Generate Default replaces and the inspector edits.
                GuiHost.SetSkin(SelectedSkin.Skin);
                GuiHost.TimeElapsed = Time.deltaTime * 1000f;
                GuiHost.SetMouse((int)mousePosition.x, (int)mousePosition.y, (int)(Input.GetAxis(MouseWheelAxis) * 2f));
                GuiHost.SetButton(0, MouseDown);

                Desktop.DesignMode = false;
                Desktop.Position = Offset;
                Desktop.Size = new Point((int)position.width, (int)position.height) - Offset;
                Desktop.Update();
            }

            if (Event.current.type == EventType.Repaint)
            {
                SpriteBatch.EditorMode = true;
                SpriteBatch.UseCurrentCamera = false;
                Desktop.Draw();
            }
        }

        /// <summary>
        /// Creates a control of the dragged type at the mouse and adds it under the control that
        /// accepts it. The new control is 100 by 100 and its style is the lower-cased type name, so
        /// a Button gets the style button. Its Position is the mouse point less the parent's
        /// Location: with the parent at (40, 30) and the mouse at (100, 80), it lands at (60, 50).
        /// </summary>
        private void DropControl()
        {
            // Cleared first so that a drop with no type is not tried again on every pass.
            pendingDrop = false;

            Point p = GuiHost.MousePosition;
            Type t = (Type)DragAndDrop.GetGenericData("squid_type");

            if (t == null)
            {
                return;
            }

            var c = (Control)Activator.CreateInstance(t);
            c.Size = new Point(100, 100);
            c.Style = c.GetType().Name.ToLower();

            // The transform tool is detached during the pick so that it cannot be chosen as the
            // parent.
            Transformer.Parent = null;
            Control parent = SelectedLayout.Desktop.PickControl(p.x, p.y, Desktop.PickMode.Accept);
            Transformer.Parent = SelectedLayout.Desktop;

            // If no control accepts the drop, nothing is added and no undo item is recorded.
            if (parent != null)
            {
                c.Position = new Point(p.x, p.y) - parent.Location;
                c.Parent = parent;

                // Add undoRedo item
                var item = new ProtocolControlsAdd(new List<Control> { c }, parent);
                SelectedLayout.UndoRedo.Add(item, "Add control");
            }

            Outline.DraggedControl = null;
        }

        #endregion

        /// <summary>
        /// Called on play mode changes. Entering or being in play mode does nothing. Once back in
        /// edit mode, the icons are dropped and reloaded, and a new renderer is installed for the
        /// GUI host.
        /// </summary>
        private void PlaymodeCallback()
        {
            if (EditorApplication.isPlayingOrWillChangePlaymode)
            {
                if (EditorApplication.isPlaying)
                    return;
            }
            else
            {
                if (EditorApplication.isPlaying)
                    return;

                Icons = null;
                LoadIcons();
                GuiHost.Renderer = new UnityRenderer();
            }
        }

        #region Selection

        /// <summary>
        /// Brings the transform tool in line with Selection. With controls selected, it is put on
        /// the desktop, refits to them and moves to the front; with none, it is removed. It then
        /// requests a repaint and raises SelectionChanged. Before the first layout pass the tool is
        /// null, and the call does nothing at all, not even raise the event.
        /// </summary>
        public static void ChangeSelection()
        {
            if (Transformer == null)
                return;

            if (Selection.Count > 0)
            {
                Transformer.Parent = SelectedLayout.Desktop;
                Transformer.UpdateSelection();
                Transformer.BringToFront();
            }
            else
                Transformer.Parent = null;

            Invalidate = true;

            if (SelectionChanged != null)
                SelectionChanged.Invoke(null, null);
        }

        /// <summary>
        /// Takes the tool off the desktop; SaveToAsset calls it before serializing.
        /// </summary>
        public static void RemoveTransform()
        {
            if (Transformer == null)
                return;

            Transformer.Parent = null;
        }

        /// <summary>
        /// Puts the tool back on the selected layout's desktop once serialization is done.
        /// </summary>
        public static void AddTransformer()
        {
            if (Transformer == null)
                return;

            Transformer.Parent = SelectedLayout.Desktop;
        }

        /// <summary>
        /// Moves the tool above controls that were added after it, but only when it is shown.
        /// </summary>
        public static void BringTransformerToFront()
        {
            if (Transformer == null)
                return;

            if (Transformer.Parent != null)
                Transformer.BringToFront();
        }

        #endregion

        // Cursors are pretty laggy this way
        private void CursorRects()
        {
            // With no handle grabbed, a cursor area is set over each part of the transform tool in
            // screen coordinates. While dragging, only a 4 by 4 area around the mouse gets the
            // grabbed part's cursor, so a mouse at (100, 60) gives (98, 58, 4, 4), and a repaint
            // keeps that area following the mouse.
            Control c;
            Point p;
            Rect screenRect;

            if (Handle == null)
            {
                // The diagonal handles pair up: top-left and bottom-right share one cursor, and
                // top-right and bottom-left share the other.
                c = Transformer.MoveHandle;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.Link);

                c = Transformer.TopLeft;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeUpLeft);

                c = Transformer.TopRight;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeUpRight);

                c = Transformer.BottomLeft;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeUpRight);

                c = Transformer.BottomRight;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeUpLeft);

                c = Transformer.Sizer.Left;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeHorizontal);

                c = Transformer.Sizer.Top;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeVertical);

                c = Transformer.Sizer.Right;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeHorizontal);

                c = Transformer.Sizer.Bottom;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeVertical);

                c = Transformer.Left;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeHorizontal);

                c = Transformer.Top;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeVertical);

                c = Transformer.Right;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeHorizontal);

                c = Transformer.Bottom;
                p = c.Location;
                screenRect = new Rect(p.x, p.y, c.Size.x, c.Size.y);
                EditorGUIUtility.AddCursorRect(screenRect, MouseCursor.ResizeVertical);
            }
            else
            {
                Control c1 = Handle;
                Point p1 = GuiHost.MousePosition;

                Rect r1 = new Rect(p1.x - 2, p1.y - 2, 4, 4);

                if (c1 == Transformer.Sizer.Left)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeHorizontal);
                else if (c1 == Transformer.Sizer.Right)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeHorizontal);
                else if (c1 == Transformer.Sizer.Top)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeVertical);
                else if (c1 == Transformer.Sizer.Bottom)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeVertical);

                if (c1 == Transformer.Left)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeHorizontal);
                else if (c1 == Transformer.Right)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeHorizontal);
                else if (c1 == Transformer.Top)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeVertical);
                else if (c1 == Transformer.Bottom)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeVertical);
                else if (c1 == Transformer.TopLeft)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeUpLeft);
                else if (c1 == Transformer.TopRight)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeUpRight);
                else if (c1 == Transformer.BottomLeft)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeUpRight);
                else if (c1 == Transformer.BottomRight)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.ResizeUpLeft);
                else if (c1 == Transformer.MoveHandle)
                    EditorGUIUtility.AddCursorRect(r1, MouseCursor.Link);

                Repaint();
            }
        }

        #region Layout functions

        // Comparison functions
        private int SortX(Control a, Control b)
        {
            // Orders by left edge. Equal x returns 0, and since List.Sort is not stable, such
            // controls may come in either order.
            if (a.Position.x < b.Position.x)
                return -1;
            else if (a.Position.x > b.Position.x)
                return 1;
            return 0;
        }

        private int SortY(Control a, Control b)
        {
            if (a.Position.y < b.Position.y)
                return -1;
            else if (a.Position.y > b.Position.y)
                return 1;
            return 0;
        }

        /// <summary>
        /// Moves every selected control to the smallest x among them, so controls at x 10 and 30
        /// both end at 10. The undo item is made before the change and gets the new values through
        /// UpdateValue after it; every layout function below keeps this order.
        /// </summary>
        private void AlignLeft()
        {
            // With fewer than two controls there is nothing to line up.
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");
            int min = int.MaxValue;

            foreach (var c in Selection)
                min = Math.Min(min, c.Position.x);

            foreach (var c in Selection)
                c.Position = new Point(min, c.Position.y);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Aligned left");
        }

        /// <summary>
        /// Centres the controls on a common vertical line: the smallest x plus half the width of
        /// their joint box, less half of each control's width. Two controls at x 10 width 20 and x
        /// 50 width 40, with Location equal to Position, span 10 to 90, so the line is at 50 and
        /// they move to x 40 and x 30.
        /// </summary>
        private void AlignCenter()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");
            int min = int.MaxValue;
            Point tMin = new Point(int.MaxValue, int.MaxValue);
            Point tMax = new Point(int.MinValue, int.MinValue);

            foreach (var c in Selection)
            {
                min = Math.Min(min, c.Position.x);
                tMin = new Point(Math.Min(c.Location.x, tMin.x), Math.Min(c.Location.y, tMin.y));
                tMax = new Point(Math.Max(c.Location.x + c.Size.x, tMax.x), Math.Max(c.Location.y + c.Size.y, tMax.y));
            }

            Point size = tMax - tMin;
            foreach (var c in Selection)
                c.Position = new Point(min + size.x / 2 - c.Size.x / 2, c.Position.y);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Aligned center");
        }

        /// <summary>
        /// Lines up right edges on the largest x plus width: controls at x 0 width 50 and x 20
        /// width 10 give an edge of 50, so they end at x 0 and x 40.
        /// </summary>
        private void AlignRight()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");
            int max = int.MinValue;

            foreach (var c in Selection)
                max = Math.Max(max, c.Position.x + c.Size.x);

            foreach (var c in Selection)
                c.Position = new Point(max - c.Size.x, c.Position.y);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Aligned right");
        }

        /// <summary>
        /// Moves every control to the smallest y among them.
        /// </summary>
        private void AlignTop()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");
            int min = int.MaxValue;

            foreach (var c in Selection)
                min = Math.Min(min, c.Position.y);

            foreach (var c in Selection)
                c.Position = new Point(c.Position.x, min);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Aligned top");
        }

        /// <summary>
        /// The vertical form of AlignCenter: controls are centred on a horizontal line at the
        /// smallest y plus half the height of their joint box.
        /// </summary>
        private void AlignMiddle()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");
            int min = int.MaxValue;
            Point tMin = new Point(int.MaxValue, int.MaxValue);
            Point tMax = new Point(int.MinValue, int.MinValue);

            foreach (var c in Selection)
            {
                min = Math.Min(min, c.Position.y);
                tMin = new Point(Math.Min(c.Location.x, tMin.x), Math.Min(c.Location.y, tMin.y));
                tMax = new Point(Math.Max(c.Location.x + c.Size.x, tMax.x), Math.Max(c.Location.y + c.Size.y, tMax.y));
            }

            Point size = tMax - tMin;
            foreach (var c in Selection)
                c.Position = new Point(c.Position.x, min + size.y / 2 - c.Size.y / 2);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Aligned middle");
        }

        /// <summary>
        /// Lines up bottom edges on the largest y plus height: y 0 height 30 and y 10 height 10
        /// give an edge of 30, so they end at y 0 and y 20.
        /// </summary>
        private void AlignBottom()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");
            int max = int.MinValue;

            foreach (var c in Selection)
                max = Math.Max(max, c.Position.y + c.Size.y);

            foreach (var c in Selection)
                c.Position = new Point(c.Position.x, max - c.Size.y);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Aligned bottom");
        }

        /// <summary>
        /// Widens every control to the widest one and keeps the heights, so widths 30 and 80 both
        /// become 80.
        /// </summary>
        private void MakeSameWidth()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Size");
            int max = 0;

            foreach (var c in Selection)
                max = Math.Max(max, c.Size.x);

            foreach (var c in Selection)
                c.Size = new Point(max, c.Size.y);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Make same width");
        }

        /// <summary>
        /// Every control takes the tallest height and keeps its own width.
        /// </summary>
        private void MakeSameHeight()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Size");
            int max = 0;

            foreach (var c in Selection)
                max = Math.Max(max, c.Size.y);

            foreach (var c in Selection)
                c.Size = new Point(c.Size.x, max);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Make same height");
        }

        /// <summary>
        /// Takes the largest width and the largest height separately, so 30 by 90 and 80 by 20 both
        /// become 80 by 90.
        /// </summary>
        private void MakeSameSize()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Size");
            int maxY = 0, maxX = 0;

            foreach (var c in Selection)
            {
                maxX = Math.Max(maxX, c.Size.x);
                maxY = Math.Max(maxY, c.Size.y);
            }

            foreach (var c in Selection)
                c.Size = new Point(maxX, maxY);

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Make same size");
        }

        /// <summary>
        /// Orders the controls by x, averages the gaps between neighbours, and lays them out from
        /// the leftmost with that gap. Controls at x 0, 20 and 50, each 10 wide, have gaps of 10
        /// and 20, so the gap is 30 / 2 = 15 and they go to 0, 25 and 50. The division is integer,
        /// so any remainder is dropped, and overlapping neighbours add negative gaps.
        /// </summary>
        private void SpacingHorEqual()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortX);

            int delta = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                if (i + 1 < sorted.Count)
                    delta += sorted[i + 1].Position.x - (sorted[i].Position.x + sorted[i].Size.x);
            }

            // Count is at least 2 here, so the divisor is at least 1.
            delta /= sorted.Count - 1;

            int x = sorted[0].Position.x;

            foreach (var c in sorted)
            {
                c.Position = new Point(x, c.Position.y);
                x += c.Size.x + delta;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Equal hor. spacing");
        }

        /// <summary>
        /// Shifts each control right by its index in x order (0, 1, 2 and so on), so each gap grows
        /// by one pixel and the leftmost control stays put.
        /// </summary>
        private void SpacingHorIncrease()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortX);

            // Increase spacing by 1 pixel
            int delta = 0;
            foreach (var c in sorted)
            {
                c.Position = new Point(c.Position.x + delta, c.Position.y);
                delta ++;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Increase hor. spacing");
        }

        /// <summary>
        /// Shifts each control by minus its index, shrinking each gap by one pixel. Repeated use
        /// makes neighbours overlap.
        /// </summary>
        private void SpacingHorDecrease()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortX);

            // Decrease spacing by 1 pixel
            int delta = 0;
            foreach (var c in sorted)
            {
                c.Position = new Point(c.Position.x + delta, c.Position.y);
                delta--;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Decrease hor. spacing");
        }

        /// <summary>
        /// Packs the controls edge to edge from the leftmost x: at x 0 width 10 and x 30 width 20,
        /// the second moves to 10.
        /// </summary>
        private void SpacingHorRemove()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortX);

            int delta = sorted[0].Position.x;
            foreach (var c in sorted)
            {
                c.Position = new Point(delta, c.Position.y);
                delta += c.Size.x;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Remove hor. spacing");
        }

        /// <summary>
        /// The vertical form of SpacingHorEqual: controls at y 0, 30 and 40, each 10 high, have
        /// gaps of 20 and 0, so the gap is 10 and they go to 0, 20 and 40.
        /// </summary>
        private void SpacingVertEqual()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortY);

            int delta = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                if (i + 1 < sorted.Count)
                    delta += sorted[i + 1].Position.y - (sorted[i].Position.y + sorted[i].Size.y);
            }

            delta /= sorted.Count - 1;

            int y = sorted[0].Position.y;

            foreach (var c in sorted)
            {
                c.Position = new Point(c.Position.x, y);
                y += c.Size.y + delta;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Equal vert. spacing");
        }

        /// <summary>
        /// Shifts each control down by its index in y order, so each vertical gap grows by one
        /// pixel and the topmost control stays put.
        /// </summary>
        private void SpacingVertIncrease()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortY);

            int delta = 0;
            foreach (var c in sorted)
            {
                c.Position = new Point(c.Position.x, c.Position.y + delta);
                delta++;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Increase vert. spacing");
        }

        /// <summary>
        /// Shifts each control up by its index in y order, shrinking each vertical gap by one
        /// pixel.
        /// </summary>
        private void SpacingVertDecrease()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortY);

            int delta = 0;
            foreach (var c in sorted)
            {
                c.Position = new Point(c.Position.x, c.Position.y + delta);
                delta--;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Decrease vert. spacing");
        }

        /// <summary>
        /// Stacks the controls edge to edge from the topmost y: at y 5 height 20 and y 50 height
        /// 10, the second moves to 25.
        /// </summary>
        private void SpacingVertRemove()
        {
            if (Selection.Count < 2)
                return;

            ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(Selection, "Position");

            var sorted = new List<Control>();
            sorted.AddRange(Selection);
            sorted.Sort(SortY);

            int delta = sorted[0].Position.y;
            foreach (var c in sorted)
            {
                c.Position = new Point(c.Position.x, delta);
                delta += c.Size.y;
            }

            item.UpdateValue();
            SelectedLayout.UndoRedo.Add(item, "Remove vert. spacing");
        }

        #endregion
    }
}
