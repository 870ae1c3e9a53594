/*
 * Reflects a type into name-sorted categories of writable, non-hidden properties plus a list of
 * its public events, and draws an inspector for one target object from them. The constructor
 * groups properties by CategoryAttribute, puts uncategorized ones in Misc, and sorts categories
 * and properties by name. DoGUI reads each property through its proxy and chooses a control by
 * attribute first, then by property type. Except in the ValueRange branch, it writes back only
 * when the control returns a different value. Static helpers convert packed int colors and draw
 * the margin, UV and anchor sub-editors; the UV branch also edits a Style target's texture name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Squid;
using UnityEditor;
using UnityEngine;

namespace Squid.Editor
{
    /// <summary>
    /// Wraps an type to allow easy runtime inspection.  Negates the need to create an Editor for every type.
    /// </summary>
	public class TypeWrapper
	{
		/// <summary>
		/// Filled and sorted once by the constructor; DoGUI walks it on every call.
		/// </summary>
		public List<PropertyCategory> Categories = new List<PropertyCategory>();
        /// <summary>
        /// One proxy per public event of the type; DoGUI doesn't draw these.
        /// </summary>
        public List<EventProxy> Events = new List<EventProxy>();

        /// <summary>
        /// Create a wrapper of the specified type.
        /// </summary>
        /// <param name="type"></param>
		public TypeWrapper(Type type)
		{
			PropertyInfo[] properties = Reflector.GetProperties(type);

			Dictionary<string, PropertyCategory> allCats = new Dictionary<string, PropertyCategory>();
			foreach (PropertyInfo property in properties)
			{
				// A property needs only a public setter and no HiddenAttribute; unlike
				// InspectorProperties, getters with parameters aren't filtered out here.
				if (property.CanWrite && property.GetSetMethod() != null)
				{
					HiddenAttribute hidden = GetAttribute<HiddenAttribute>(property);
					if (hidden == null)
					{
						CategoryAttribute category = GetAttribute<CategoryAttribute>(property);
						if (category != null)
						{
							if (!allCats.ContainsKey(category.Category))
							{
								allCats.Add(category.Category, new PropertyCategory(category.Category));
							}
							allCats[category.Category].Properties.Add(new PropertyProxy(property));
						}
						else
						{
							if (!allCats.ContainsKey("Misc"))
							{
								allCats.Add("Misc", new PropertyCategory("Misc"));
							}
							allCats["Misc"].Properties.Add(new PropertyProxy(property));
						}
					}
				}
			}

            // GetEvents() with no arguments returns the public events, including inherited ones.
            EventInfo[] infos = type.GetEvents();
            foreach (EventInfo ev in infos)
            {
                Events.Add(new EventProxy(ev));
            }

			// Sorting by name makes the draw order independent of reflection order.
			Categories.AddRange(allCats.Values);
			Categories.Sort(delegate(PropertyCategory a, PropertyCategory b)
			{
				return a.Name.CompareTo(b.Name);
			});

			foreach (PropertyCategory cat in Categories)
			{
				cat.Properties.Sort(delegate(PropertyProxy a, PropertyProxy b)
				{
					return a.Name.CompareTo(b.Name);
				});
			}
        }

        /// <summary>
        /// Returns a PropertyInfo attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="property"></param>
        /// <returns></returns>
		public static T GetAttribute<T>(PropertyInfo property) where T : System.Attribute
		{
			// Inherited attributes are searched too; the first match is returned, or null when
			// none is applied.
			object[] attrs = property.GetCustomAttributes(typeof(T), true);
			if (attrs.Length > 0)
			{
				return attrs[0] as T;
			}

			return default(T);
        }

        /// <summary>
        /// Converts an integer color into a Unity color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
		public static UnityEngine.Color FromArgb(int color)
		{
			// ColorInt.FromRGBA yields channels from 0 to 255, which are scaled to Unity's 0 to 1
			// range: red 255 becomes 1.0 and alpha 128 becomes about 0.502.
			int alpha = 0;
			int red = 0;
			int green = 0;
			int blue = 0;
			ColorInt.FromRGBA(color, out red, out green, out blue, out alpha);
			return new UnityEngine.Color((float)red / 255, (float)green / 255, (float)blue / 255, (float)alpha / 255);
		}

		/// <summary>
		/// Draws the four sides one indent level deeper and returns the edited value; DoGUI
		/// compares it with the old value before writing.
		/// </summary>
		public static Margin GuiMargin(PropertyProxy property, Margin value)
		{
			EditorGUI.indentLevel++;
			value.Left = EditorGUILayout.IntField("Left", value.Left);
			value.Top = EditorGUILayout.IntField("Top", value.Top);
			value.Right = EditorGUILayout.IntField("Right", value.Right);
			value.Bottom = EditorGUILayout.IntField("Bottom", value.Bottom);
			EditorGUI.indentLevel--;
			return value;
		}

		/// <summary>
		/// The text field only displays the values, since its return is discarded; each slider
		/// keeps a component within 0 to 1.
		/// </summary>
		public static UVCoords GuiUVCoords(PropertyProxy property, UVCoords value)
		{
			EditorGUI.indentLevel++;
            EditorGUILayout.TextField("Values", value.ToString());
			value.U1 = EditorGUILayout.Slider("u1", value.U1, 0, 1f);
			value.V1 = EditorGUILayout.Slider("v1", value.V1, 0, 1f);
			value.U2 = EditorGUILayout.Slider("u2", value.U2, 0, 1f);
			value.V2 = EditorGUILayout.Slider("v2", value.V2, 0, 1f);
			EditorGUI.indentLevel--;
			return value;
		}

        /// <summary>
        /// Rebuilds the value from four toggles starting at 0, so bits other than Bottom, Right,
        /// Top and Left are dropped. Example: Top and Left with Left unchecked returns Top.
        /// </summary>
        public static AnchorStyles GuiAnchor(PropertyProxy proxy, AnchorStyles value)
        {
            AnchorStyles newValue = 0;
            EditorGUI.indentLevel++;

            bool val = (value & AnchorStyles.Bottom) == AnchorStyles.Bottom;
            val = EditorGUILayout.Toggle(AnchorStyles.Bottom.ToString(), val);
            if (val) newValue |= AnchorStyles.Bottom;

            val = (value & AnchorStyles.Right) == AnchorStyles.Right;
            val = EditorGUILayout.Toggle(AnchorStyles.Right.ToString(), val);
            if (val) newValue |= AnchorStyles.Right;

            val = (value & AnchorStyles.Top) == AnchorStyles.Top;
            val = EditorGUILayout.Toggle(AnchorStyles.Top.ToString(), val);
            if (val) newValue |= AnchorStyles.Top;

            val = (value & AnchorStyles.Left) == AnchorStyles.Left;
            val = EditorGUILayout.Toggle(AnchorStyles.Left.ToString(), val);
            if (val) newValue |= AnchorStyles.Left;

            EditorGUI.indentLevel--;
            return newValue;
        }

        public void DoGUI(object target)
        {
            // The as-cast leaves renderer null when GuiHost.Renderer isn't a UnityRenderer; only
            // the UV branch uses it, to look up the current texture.
            UnityRenderer renderer = GuiHost.Renderer as UnityRenderer;

            foreach (PropertyCategory cat in Categories)
            {
                if (cat.Properties.Count > 0)
                {
                    foreach (PropertyProxy proxy in cat.Properties)
                    {
                        object value = proxy.GetValue(target);
                        // Unity's NicifyVariableName turns the property name into a spaced,
                        // capitalized label.
                        string name = ObjectNames.NicifyVariableName(proxy.Name);

                        // Attributes are checked before the property type. ValueRange wins over
                        // IntColor and Texture, and a Texture property draws nothing.
                        if (proxy.Property.IsDefined(typeof(ValueRangeAttribute), false))
                        {
                            ValueRangeAttribute range = GetAttribute<ValueRangeAttribute>(proxy.Property);
                            // The unboxing cast requires a float property; this branch writes the
                            // slider result back on every pass, changed or not.
                            float val = (float)value;
                            val = EditorGUILayout.Slider(name, val, range.Min, range.Max);
                            proxy.SetValue(target, val);
                        }
                        else if (proxy.Property.IsDefined(typeof(IntColorAttribute), false))
                        {
                            // The colors are compared so that an unchanged field doesn't rewrite
                            // the packed int.
                            int val = (int)value;
                            Color col = FromArgb(val);
                            Color newCol = EditorGUILayout.ColorField(name, col);
                            if (!newCol.Equals(col))
                            {
                                val = ColorInt.RGBA(newCol.r, newCol.g, newCol.b, newCol.a);
                                proxy.SetValue(target, val);
                            }
                        }
                        else if (proxy.Property.IsDefined(typeof(TextureAttribute), false))
                        {
                        }
                        else
                        {
                            if (proxy.Type.Equals(typeof(string)))
                            {
                                string val = (string)value;
                                // A null string is shown as empty and is written only if the typed
                                // text differs from empty, so an untouched null stays null.
                                if (val == null) val = string.Empty;
                                string newVal = EditorGUILayout.TextField(name, val);
                                if (newVal != val)
                                {
                                    proxy.SetValue(target, newVal);
                                }
                            }
                            else if (proxy.Type.Equals(typeof(Point)))
                            {
                                Point val = (Point)value;
                                Vector2 newVal = EditorGUILayout.Vector2Field(name, new Vector2(val.x, val.y));
                                // Components are truncated toward zero by the int cast, as in
                                // HandlePoint.
                                Point newPoint = new Point((int)newVal.x, (int)newVal.y);
                                if (newPoint != val)
                                {
                                    proxy.SetValue(target, newPoint);
                                }
                            }
                            else if (proxy.Type.Equals(typeof(float)))
                            {
                                float val = (float)value;
                                float newVal = EditorGUILayout.FloatField(name, val);
                                if (newVal != val)
                                {
                                    proxy.SetValue(target, newVal);
                                }
                            }
                            else if (proxy.Type.Equals(typeof(int)))
                            {
                                int val = (int)value;
                                int newVal = EditorGUILayout.IntField(name, val);
                                if (newVal != val)
                                {
                                    proxy.SetValue(target, newVal);
                                }
                            }
                            else if (proxy.Type.Equals(typeof(bool)))
                            {
                                bool val = (bool)value;
                                bool newVal = EditorGUILayout.Toggle(name, val);
                                if (newVal != val)
                                {
                                    proxy.SetValue(target, newVal);
                                }
                            }
                            else if (proxy.Type.Equals(typeof(Margin)))
                            {
                                Margin val = (Margin)value;
                                // The foldout is drawn one indent level shallower than the other
                                // fields, and the level is restored before GuiMargin adds its own.
                                EditorGUI.indentLevel--;
                                proxy.Expanded = EditorGUILayout.Foldout(proxy.Expanded, name + " (" + val.ToString() + ")");
                                EditorGUI.indentLevel++;
                                if (proxy.Expanded)
                                {
                                    Margin newVal = GuiMargin(proxy, val);
                                    if (newVal != val)
                                    {
                                        proxy.SetValue(target, newVal);
                                    }
                                }
                            }
                            else if (proxy.Type.Equals(typeof(UVCoords)))
                            {
                                UVCoords val = (UVCoords)value;
                                EditorGUI.indentLevel--;

                                // The header row is a horizontal group holding a foldout labeled
                                // with the Style's texture name, or "none", and a radio-style
                                // button that opens a TextureSelector utility window for that
                                // Style.
                                Rect rect = EditorGUILayout.BeginHorizontal();
                                // The foldout's rect is 32 pixels narrower than the row, ending
                                // before the button.
                                rect.width -= 32;
                                string tex = (target as Style).Texture;
                                tex = string.IsNullOrEmpty(tex) ? "none" : tex;
                                proxy.Expanded = EditorGUI.Foldout(rect, proxy.Expanded, "Texture (" + tex + ")", EditorStyles.foldout);
                                GUILayout.FlexibleSpace();
                                Style style = target as Style;
                                if (style == null) return;
                                if (GUILayout.Button("", EditorStyles.radioButton, GUILayout.ExpandWidth(false)))
                                {
                                    TextureSelector window = ScriptableObject.CreateInstance<TextureSelector>();
                                    window.title = "Edit Texture Settings";
                                    window.Style = style;
                                    window.ShowUtility();
                                }

                                EditorGUILayout.EndHorizontal();
                                EditorGUI.indentLevel++;
                                if (proxy.Expanded)
                                {
                                    EditorGUI.indentLevel++;
                                    // The current texture is found by name through the renderer,
                                    // and a pick in the object field rewrites style.Texture
                                    // directly rather than through the proxy.
                                    Texture2D texture = renderer.FindTexture(style.Texture);
                                    Texture2D newTexture = EditorGUILayout.ObjectField("Texture", texture, typeof(Texture2D), false, GUILayout.ExpandWidth(true)) as Texture2D;
                                    if (newTexture != texture)
                                    {
                                        if (newTexture != null)
                                        {
                                            // Converts the asset path into a Resources-relative
                                            // name without an extension. For example,
                                            // "Assets/UI/Resources/Skins/btn.png" becomes
                                            // "Skins/btn". A texture outside any Resources folder
                                            // cannot be loaded by name, so the style keeps its own.
                                            string texturePath = AssetDatabase.GetAssetPath(newTexture);
                                            texturePath = Path.ChangeExtension(texturePath, null);
                                            int resourceIndex = texturePath.IndexOf("Resources");
                                            if (resourceIndex >= 0)
                                            {
                                                style.Texture = texturePath.Substring(resourceIndex, texturePath.Length - resourceIndex).Replace("Resources/", "");
                                            }
                                        }
                                        else
                                        {
                                            // Clearing the object field sets the texture name to
                                            // empty.
                                            style.Texture = string.Empty;
                                        }
                                    }
                                    EditorGUI.indentLevel--;

                                    // The UV sliders are drawn below the texture field and written
                                    // only when UVCoords.Equals reports a change.
                                    UVCoords newVal = GuiUVCoords(proxy, val);
                                    if (!newVal.Equals(val))
                                    {
                                        proxy.SetValue(target, newVal);
                                    }
                                }
                            }
                            else if (proxy.Type.Equals(typeof(AnchorStyles)))
                            {
                                // Like the Margin branch: a shallower foldout labeled with the
                                // current flags, then GuiAnchor's toggles when expanded.
                                AnchorStyles val = (AnchorStyles)value;
                                EditorGUI.indentLevel--;
                                proxy.Expanded = EditorGUILayout.Foldout(proxy.Expanded, name + " (" + val.ToString() + ")");
                                EditorGUI.indentLevel++;
                                if (proxy.Expanded)
                                {
                                    AnchorStyles newVal = GuiAnchor(proxy, val);
                                    if (newVal != val)
                                    {
                                        proxy.SetValue(target, newVal);
                                    }
                                }
                            }
                            else if (proxy.Type.IsEnum)
                            {
                                // The unboxing cast needs an enum whose underlying type is int,
                                // and the popup's result is written back as a plain int.
                                int val = (int)value;
                                string[] names = Enum.GetNames(proxy.Type);
                                int[] values = new int[names.Length];
                                int i = 0;
                                foreach (Enum tval in Enum.GetValues(proxy.Type))
                                {
                                    values[i] = Convert.ToInt32(tval);
                                    i++;
                                }

                                int newVal = EditorGUILayout.IntPopup(name, val, names, values);
                                if (newVal != val)
                                {
                                    proxy.SetValue(target, newVal);
                                }
                            }
                            else if (value is System.Collections.IList)
                            {
                                // A list shows only a foldout and its element count; the Size
                                // field's return value isn't used, so the count can't be changed
                                // here.
                                proxy.Expanded = EditorGUILayout.Foldout(proxy.Expanded, name);
                                if (proxy.Expanded)
                                {
                                    System.Collections.IList collection = (System.Collections.IList)value;
                                    EditorGUILayout.IntField("Size", collection.Count);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
