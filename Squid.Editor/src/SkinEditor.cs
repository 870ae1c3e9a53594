/*
 * Inspector for SquidSkin assets and a menu item that creates a new one. OnEnable deserializes the
 * selected asset into a Skin held in static fields. OnInspectorGUI draws every control style as a
 * foldout, with a foldout for each state inside it, and gives styles and states context menus for
 * copy, paste and delete. Edits change only the in-memory skin until Save or Generate Default
 * serializes it back into the asset. A static clipboard holds either a copied ControlStyle or a
 * copied Style, and its type decides which paste items appear.
 */
using UnityEditor;
using UnityEngine;
using System;
using System.IO;
using System.Reflection;

namespace Squid.Editor
{
	public static class SaveParams
	{
		public static string path;
	}

	[CustomEditor(typeof(SquidSkin))]
    public class SkinEditor : UnityEditor.Editor
    {
        /// <summary>
        /// Built in OnEnable over the Style type. DoStyleGUI uses it to draw the property editors
        /// of one state's Style.
        /// </summary>
        static TypeWrapper StyleProps;

        /// <summary>
        /// Static, so every instance of this inspector shares it; edits land here and reach the
        /// asset only through SaveToAsset.
        /// </summary>
        static Skin skin;
        static SquidSkin skinAsset;

        static string SelectedStyleText;
        static string ClipboardText = "empty";

        /// <summary>
        /// Holds a ControlStyle from Copy Style or a Style from Copy State. Its runtime type picks
        /// which paste items the menus offer.
        /// </summary>
        static object Clipboard;
        string NewStyleName = "new style";
        string StyleToRemove;

        static float ScaleX = 1.25f;
        static float ScaleY = 1.75f;
        
        /// <summary>
        /// Used only in single expand mode: the one open style and the one open state, compared by
        /// reference.
        /// </summary>
        object ExpandedStyle;
        object ExpandedState;
        static bool SingleExpand;

        [MenuItem("Assets/Create/Squid Skin")]
        public static void CreateAsset()
        {
            CreateAsset<SquidSkin>();
        }

        static void CreateAsset<T>() where T : ScriptableObject
        {          
            T asset = ScriptableObject.CreateInstance<T>();
            // The new asset goes in the selected folder. If nothing is selected it goes in
            // "Assets". If a file is selected it goes in that file's folder, so
            // "Assets/Skins/Main.asset" gives "Assets/Skins/".
            string path = AssetDatabase.GetAssetPath(Selection.activeObject);
			if(path == "")
			{
				path = "Assets";
			}
			else if(Path.GetExtension(path) != "")
			{
				path = path.Replace(Path.GetFileName(AssetDatabase.GetAssetPath(Selection.activeObject)), "");
			}
			
            // The name uses the type's full name, namespace included; GenerateUniqueAssetPath
            // alters it when an asset with that path already exists.
            string assetPathAndName = AssetDatabase.GenerateUniqueAssetPath(path + "/New " + typeof(T).ToString() + ".asset");
			
			AssetDatabase.CreateAsset(asset, assetPathAndName);
			
			AssetDatabase.SaveAssets();
			EditorUtility.FocusProjectWindow();
			Selection.activeObject = asset;
        }

        void OnEnable()
        {
            // In play mode, or when the selection is no skin, the asset is neither loaded nor
            // edited; OnInspectorGUI falls back to the default inspector.
            if(EditorApplication.isPlaying)
                return;

            // The texture rows find their textures through the renderer, as the editor window does.
            GuiHost.Renderer = new UnityRenderer();
            // Clears the selection shared with SquidEditor, so a style picked before doesn't carry
            // over to this asset.
            SquidEditor.SelectedStyle = String.Empty;
            skinAsset = Selection.activeObject as SquidSkin;

            if(skinAsset == null)
                return;

            // Called before Skin is read, so skin holds the asset's stored data.
            skinAsset.Deserialize();

            skin = skinAsset.Skin;

            StyleProps = new TypeWrapper(typeof(Style));
        }

        void OnDestroy()
        {
        }

        void SaveToAsset()
        {
            skinAsset.Serialize();
            // Serialize writes the in-memory skin into the asset. SetDirty marks it so that
            // SaveAssets writes it to disk.
            EditorUtility.SetDirty(skinAsset);

            AssetDatabase.SaveAssets();
        }

        public override void OnInspectorGUI()
        {
            if(EditorApplication.isPlaying || skinAsset == null)
            {
                base.OnInspectorGUI();
                return;
            }
            EditorGUIUtility.LookLikeInspector();
            GUILayout.Label("Options", EditorStyles.toolbarDropDown);
            SingleExpand = GUILayout.Toggle(SingleExpand, "Single expand", GUILayout.ExpandWidth(true));
            if(GUILayout.Button("Save"))
            {
                SaveToAsset();
                return;
            }


            if(GUILayout.Button("Generate Default"))
            {
                // Replaces every style with the standard skin and saves at once, with no
                // confirmation.
                skinAsset.SetSkin((GuiHost.GenerateStandardSkin()));
                skin = skinAsset.Skin;
                SaveToAsset();
                return;
            }

            EditorGUIUtility.LookLikeControls();
			ScaleX = EditorGUILayout.Slider("Scale x", ScaleX, 1, 4);
			ScaleY = EditorGUILayout.Slider("Scale y", ScaleY, 1, 4);
			
			EditorGUILayout.LabelField("Selection:", SelectedStyleText, GUILayout.ExpandWidth(true));
			EditorGUILayout.LabelField("Clipboard:", ClipboardText, GUILayout.ExpandWidth(true));

			EditorGUIUtility.LookLikeInspector();
			
			EditorGUILayout.BeginHorizontal();
			NewStyleName = GUILayout.TextField(NewStyleName);
			
			if(GUILayout.Button("New", GUILayout.ExpandWidth(false)))
			{
				// Does nothing when the name is empty or already taken.
				if(!String.IsNullOrEmpty(NewStyleName) && !skin.Styles.ContainsKey(NewStyleName))
				{
					skin.Styles.Add(NewStyleName, new ControlStyle());
				}
			}
			
			if(Clipboard is ControlStyle)
			{
				if(GUILayout.Button("Copy", GUILayout.ExpandWidth(false)))
				{
					if(!String.IsNullOrEmpty(NewStyleName) && !skin.Styles.ContainsKey(NewStyleName))
					{
						// CopyStyle fills NewStyleName with "key (Copy)", so copying "button" then
						// pressing Copy adds "button (Copy)", built from the clipboard.
						skin.Styles.Add(NewStyleName, new ControlStyle(Clipboard as ControlStyle));
					}
				}
			}
			
			EditorGUILayout.EndHorizontal();
            GUILayout.Label("Styles", EditorStyles.toolbarDropDown);
            foreach (string key in skin.Styles.Keys)
            {
				GenericMenu.MenuFunction pasteStyle = null;
				GenericMenu.MenuFunction pasteState = null;				
					
                var style = skin.Styles[key];

                // Outside single expand mode the style's Tag holds its open state; a null Tag
                // counts as closed.
                bool show = style.Tag != null && (bool)style.Tag;

                Rect rect = EditorGUILayout.BeginHorizontal();

                // Keeps the foldout and the click-to-select area off the rightmost 16 pixels,
                // where the menu button is drawn.
                rect.width -= 16;

				if(Event.current.type == EventType.mouseDown && rect.Contains(Event.current.mousePosition))
				{
					SquidEditor.SelectedStyle = key;
					SelectedStyleText = key;
				}

                if (SingleExpand)
                {
                    // In single expand mode only the style in ExpandedStyle opens, so opening
                    // another one closes the previous, and closing it leaves none open.
                    show = ExpandedStyle == style;

                    show = EditorGUI.Foldout( rect, show, key,EditorStyles.foldout);

                    if(show)
                    {
                        ExpandedStyle = style;
                    }
                    else if(ExpandedStyle == style)
                    {
                        ExpandedStyle = null;
                    }
                }
                else
                {
                    show = EditorGUI.Foldout(rect, show, key, EditorStyles.foldout);
                    style.Tag = show;
                }
                GUILayout.FlexibleSpace();

				if(GUILayout.Button("", EditorStyles.popup, GUILayout.ExpandWidth(false)))
				{
					GenericMenu menu = new GenericMenu();
					InfoBit info = new InfoBit();
					info.style = style;
					info.key = key;
					menu.AddItem(new GUIContent("Copy Style"), false, CopyStyle, info);
					if(Clipboard is ControlStyle)
					{
						// pasteStyle starts null for each row, so a new delegate is built that
						// captures this row's style.
						menu.AddItem(new GUIContent("Paste Style"), false,  pasteStyle ?? (pasteStyle = delegate
						                                                                            {
							style.Paste((Clipboard as ControlStyle));
						})); 
					}
					else if(Clipboard is Style)
					{
						menu.AddItem(new GUIContent("Paste State (to all)"), false,  pasteState ?? (pasteState = delegate
						                                                                                       {
							style.Paste(Clipboard as Style);
						})); 
					}
					else
					{
						menu.AddItem(new GUIContent("Paste"), false, null, "item 2");
					}
					menu.AddSeparator("");
					// RemoveStyle only queues the key once the user confirms; the removal runs
					// after the loop.
					menu.AddItem(new GUIContent("Delete"), false, RemoveStyle, key);
					menu.ShowAsContext();
				}

                EditorGUILayout.EndHorizontal();

                if (show)
                {
                    DoControlStyleGUI(key, style);
                }
            }
            // Removal waits until here because the loop above enumerates Styles.Keys, and changing
            // the dictionary during that enumeration would throw.
            if (!String.IsNullOrEmpty(StyleToRemove))
            {
                skin.Styles.Remove(StyleToRemove);
                StyleToRemove = null;
            }
        }
		/// <summary>
		/// Carries both the style and its key to CopyStyle through the menu's single userData
		/// argument.
		/// </summary>
		private struct InfoBit
		{
			public ControlStyle style;
			public string key;
		}

		[ToolboxAttribute(false)]
		private class StateButton : Button
		{
			protected override void Initialize ()
			{
				base.Initialize ();
			}

			/// <summary>
			/// Follows the selected style, with a width of a fifth of the parent's width less 8: a
			/// parent 500 wide gives 92.
			/// </summary>
			protected override void Update ()
			{
				this.Style = SquidEditor.SelectedStyle;
				var s = this.Parent.Size / 5 + new Point(-8, 0);
				this.Size = new Point(s.x, this.Size.y);
			}

			protected override void LateUpdate ()
			{
				base.LateUpdate ();
				// Tag must hold a ControlState, since it is cast here on every LateUpdate.
				State = (ControlState)Tag;
			}
		}
		
		private void CopyStyle(object data)
		{
			InfoBit p = (InfoBit)data;
			// The clipboard keeps a new ControlStyle built from the source; the key shows in the
			// Clipboard label.
			Clipboard = new ControlStyle(p.style);
			ClipboardText = p.key;
			NewStyleName = p.key + " (Copy)";
		}

        /// <summary>
        /// Adds one indent level for the style and one more around each state row, and undoes both
        /// before returning.
        /// </summary>
        void DoControlStyleGUI(string key, ControlStyle style)
        {
            EditorGUI.indentLevel++;
            foreach (ControlState state in style.Styles.Keys)
            {
                EditorGUI.indentLevel++;
                DoStyleGUI(key, state, style.Styles[state]);
                EditorGUI.indentLevel--;
            }
            EditorGUI.indentLevel--;
        }

        void DoStyleGUI(string key, ControlState state, Style style)
        {
			GenericMenu.MenuFunction clipboardState = null;
			GenericMenu.MenuFunction pasteState = null;
			bool show = style.Tag != null && (bool)style.Tag;
            // The header row draws one level to the left of the level DoControlStyleGUI set. The
            // increment after EndHorizontal restores that level, so indentLevel is unchanged when
            // the method returns.
            EditorGUI.indentLevel--;
            Rect rect = EditorGUILayout.BeginHorizontal();

            rect.width -= 16;

			if(Event.current.type == EventType.mouseDown && rect.Contains(Event.current.mousePosition))
			{
				SquidEditor.SelectedStyle = key;
				// Selection reads as "key.state", while SquidEditor gets only the style key.
				SelectedStyleText = key + "." + state.ToString();
			}			
			
            if (SingleExpand)
            {
                show = ExpandedState == style;

                show = EditorGUI.Foldout(rect, show, state.ToString(), EditorStyles.foldout);

                if (show)
                {
                    ExpandedState = style;
                }
                else if (ExpandedState == style)
                {
                    ExpandedState = null;
                }
            }
            else
            {
                show = EditorGUI.Foldout(rect, show, state.ToString(), EditorStyles.foldout);
                style.Tag = show;
            }
            GUILayout.FlexibleSpace();

			if (GUILayout.Button("", EditorStyles.popup, GUILayout.ExpandWidth(false)))
			{
				GenericMenu menu = new GenericMenu();
				// Stores a new Style built from this state, labelled "key.state" in the Clipboard
				// field.
				menu.AddItem(new GUIContent("Copy State"), false, clipboardState ?? (clipboardState = delegate { Clipboard = new Style(style); ClipboardText = key + "." + state.ToString();}));
				if(Clipboard is Style)
				{
					// Pasting into a single state needs a copied Style; a copied ControlStyle
					// offers only a Paste item with no callback here.
					menu.AddItem(new GUIContent("Paste State"), false, pasteState ?? (pasteState = delegate { style.Paste((Clipboard as Style)); })); 
				}
				else
				{
					menu.AddItem(new GUIContent("Paste"), false, null, "item 2");
				}
				menu.ShowAsContext();
			}			

            EditorGUILayout.EndHorizontal();

            EditorGUI.indentLevel++;
            if (show)
            {
                EditorGUI.indentLevel++;
                // Draws an editor for each member of the Style that StyleProps wraps, one level
                // deeper than the state row.
                StyleProps.DoGUI(style);
                EditorGUI.indentLevel--;
            }
        }
        
        void RemoveStyle(object userData)
        {
            if(EditorUtility.DisplayDialog("Remove Style", "Are you sure you want to remove this style?", "Yes", "No"))
            {
                StyleToRemove = (string)userData;
            }
        }

        /// <summary>
        /// Returns the first attribute of type T on the property, inherited ones included, or null
        /// when there is none.
        /// </summary>
        static T GetAttribute<T>(PropertyInfo property) where T : Attribute
        {
            var attributes = property.GetCustomAttributes(typeof(T), true);
            if(attributes.Length > 0)
            {
                return attributes[0] as T;
            }

            return default(T);
        }
    }
}
