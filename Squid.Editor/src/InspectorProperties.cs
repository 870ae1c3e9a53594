/*
 * Builds and draws a Unity editor inspector that edits the properties shared by all objects in a
 * selection at once, and reports each edit as an undoable change. The constructors reflect each
 * target's writable, non-hidden properties, keep only those present with a matching type on every
 * target, group them into name-sorted categories, and snapshot the current values. OnGUI draws
 * each category as a toggle button. For each property it compares values across targets, passes
 * one value to a handler found by type name (or to the enum handler), and writes any changed
 * result back to every target. Handlers and OnGUI mark a pending change. At the start of a later
 * OnGUI pass, on a left click, Tab, Return or ImmediateUndo, CheckUndo raises OnProtocol with the
 * snapshot's old values and then takes a new snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Squid;
using UnityEditor;
using UnityEngine;

namespace Squid.Editor
{
	/// <summary>
	/// Inspector wrapper but allows for multiple object selections to edit their common properties easily.
	/// </summary>
	public class InspectorProperties
	{
		/// <summary>
		/// Handlers for creating GUI for specific value types.
		/// </summary>
		private static Dictionary<int, Delegate> delegates = new Dictionary<int, Delegate>();
		/// <summary>
		/// The property categories that were reflected.
		/// </summary>
		public List<PropertyCategory> Categories = new List<PropertyCategory>();
		/// <summary>
		/// Objects being inspected.
		/// </summary>
		private IList targets;
		/// <summary>
		/// Number of types being inspected.
		/// </summary>
		private int DistinctTypes = 0;

		/// <summary>
		/// Property infos for reflecting every IList selected
		/// </summary>
		private Dictionary<string, PropertyInfo> infos = new Dictionary<string, PropertyInfo>();
		/// <summary>
		/// Number of each instances of Property being mapped to
		/// </summary>
		private Dictionary<string, int> counts = new Dictionary<string, int>();
		/// <summary>
		/// Used if multiple property types exist with the same name
		/// </summary>
		private Dictionary<string, int> proxies = new Dictionary<string, int>();
		/// <summary>
		/// Categories by name lookup
		/// </summary>
		private Dictionary<string, PropertyCategory> cats = new Dictionary<string, PropertyCategory>();
		/// <summary>
		/// Used to store object properties at the last osset of GUI Undo.
		/// </summary>
		private Dictionary<string, List<object>> snapshot = new Dictionary<string, List<object>>();

		/// <summary>
		/// Variables for undo detection.
		/// </summary>
		private string changedProperty;
		/// <summary>
		/// Set by OnGUI whenever it writes a value to the targets, and cleared by CheckUndo once
		/// that change has been reported.
		/// </summary>
		private bool needsUndo;
		/// <summary>
		/// Static, so it is shared by every instance; the static handlers set it to make CheckUndo
		/// report on the next pass without waiting for a click or key.
		/// </summary>
		public static bool ImmediateUndo = false;

		public InspectorProperties(IList objects)
		{
			targets = objects;

			// Counts distinct simple type names, so two types with the same Name count as one.
			Dictionary<string, bool> objectTypes = new Dictionary<string, bool>();
			DistinctTypes = 0;
			foreach (object b in objects)
			{
				Type type = b.GetType();
				if (!objectTypes.ContainsKey(type.Name))
				{
					objectTypes.Add(type.Name, true);
					DistinctTypes++;
				}
			}

			// Reflect runs once per target, not once per type. A property found with a matching
			// type on n targets therefore ends with a count of n, which FinalizeReflection
			// compares with targets.Count.
			foreach (object b in objects)
			{
				Type type = b.GetType();
				if (objectTypes.ContainsKey(type.Name))
				{
					Reflect(type);
				}
			}

			FinalizeReflection();
		}

		/// <summary>
		/// This overload inspects no object: targets is set empty before FinalizeReflection and
		/// Snapshot read targets.Count and enumerate targets.
		/// </summary>
		public InspectorProperties(Type type)
		{
			targets = new List<object>();
			Reflect(type);
			FinalizeReflection();
		}

		private void FinalizeReflection()
		{
			// Keeps only names whose count equals the number of targets, which means every target
			// exposes them. Example: with two targets of one type and one of another, a property
			// on all three has count 3 and is shown, while one found only on the first type has
			// count 2 and is dropped. Properties without a CategoryAttribute go to Misc.
			foreach (string i in infos.Keys)
			{
				PropertyInfo info = infos[i];
				if (counts[i] == targets.Count)
				{
					CategoryAttribute category = GetAttribute<CategoryAttribute>(info);
					if (category != null)
					{
						if (!cats.ContainsKey(category.Category))
						{
							cats.Add(category.Category, new PropertyCategory(category.Category));
						}
						cats[category.Category].Properties.Add(new PropertyProxy(info));
					}
					else
					{
						if (!cats.ContainsKey("Misc"))
						{
							cats.Add("Misc", new PropertyCategory("Misc"));
						}
						cats["Misc"].Properties.Add(new PropertyProxy(info));
					}
				}
			}

			// Categories and then their properties are sorted by name, so the draw order doesn't
			// depend on reflection order.
			Categories.AddRange(cats.Values);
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

			// Snapshot needs Categories and targets filled, so it runs last; it supplies the old
			// values for the first change CheckUndo reports.
			Snapshot();
		}

		public static T GetAttribute<T>(PropertyInfo property) where T : Attribute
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
		/// Reflects this type and creates category mappings.
		/// </summary>
		/// <param name="type"></param>
		private void Reflect(Type type)
		{
			PropertyInfo[] properties = Reflector.GetProperties(type);
			foreach (PropertyInfo property in properties)
			{
				// Accepts properties with a public setter and a getter that takes no parameters,
				// which excludes indexers; HiddenAttribute removes a property from the inspector.
				if (property.CanWrite && property.GetSetMethod() != null && property.GetGetMethod().GetParameters().Length <= 0)
				{
					HiddenAttribute hidden = GetAttribute<HiddenAttribute>(property);
					if (hidden == null)
					{
						if (!counts.ContainsKey(property.Name))
						{
							counts.Add(property.Name, 1);
						}
						// The first type to expose a name fixes its PropertyInfo. A later type
						// with the same name but another property type doesn't raise the count, so
						// that name can never reach targets.Count.
						if (!infos.ContainsKey(property.Name))
						{
							infos.Add(property.Name, property);
						}
						else if (infos[property.Name].PropertyType.Equals(property.PropertyType))
						{
							counts[property.Name]++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Define a handler for a specific type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="handler"></param>
		public static void RegisterType<T>(GUITypeHandler<T> handler)
		{
			// Handlers are keyed by the hash of the type's simple name, and OnGUI hashes
			// PropertyType.Name the same way to find them. Registering the same name again
			// replaces the earlier handler.
			Type type = typeof(T);
			int hash = type.Name.GetHashCode();
			if (!delegates.ContainsKey(hash))
			{
				delegates.Add(hash, handler);
			}
			else
			{
				delegates[hash] = handler;
			}
		}

		/// <summary>
		/// Built-in handlers, any of which RegisterType can replace; enums without a handler fall
		/// through to HandleEnum in OnGUI.
		/// </summary>
		static InspectorProperties()
		{
			RegisterType<int>(HandleInt);
			RegisterType<float>(HandleFloat);
			RegisterType<bool>(HandleBool);
			RegisterType<string>(HandleString);
			RegisterType<Point>(HandlePoint);
			RegisterType<Margin>(HandleMargin);
			RegisterType<UVCoords>(HandleUVCoords);
		}

		/// <summary>
		/// CheckUndo runs first, so a change written in an earlier pass is reported before this
		/// pass can write another.
		/// </summary>
		public void OnGUI()
		{
			CheckUndo();

			foreach (PropertyCategory category in Categories)
			{
				if (category.Properties.Count > 0)
				{
					// The button toggles Expanded; a collapsed category skips its properties
					// entirely, so their handlers don't run.
					if (GUILayout.Button(category.Name, EditorStyles.toolbarDropDown))
					{
						category.Expanded = !category.Expanded;
					}
					if (category.Expanded)
					{
						foreach (PropertyProxy property in category.Properties)
						{
							int hash = property.Property.PropertyType.Name.GetHashCode();
							// allEqual is true only while every target holds an equal value.
							// When values differ, lastValue is the value of the last target
							// compared.
							bool allEqual = true;
							object lastValue = null;
							int i = 0;
							// For values 5, 5, 7 the loop breaks at the third target and leaves
							// lastValue at 5, which is the value the handler shows.
							foreach (object target in targets)
							{
								object value = property.GetValue(target);
								if (i > 0)
								{
									if (!object.Equals(value, lastValue))
									{
										allEqual = false;
										break;
									}
								}
								lastValue = value;
								i++;
							}

							object result = lastValue;

							// A registered handler takes priority over the enum branch, so
							// registering one under an enum's type name replaces the popup.
							if (delegates.ContainsKey(hash))
							{
								// The registered delegate itself is invoked, so a handler may be
								// static, an instance method or a lambda.
								result = delegates[hash].DynamicInvoke(property, lastValue);
								// Both branches write only when the handler returns something
								// other than lastValue. Drawing a mixed selection therefore
								// changes nothing, while editing it gives all targets the one new
								// value.
								if (allEqual)
								{
									if (!object.Equals(lastValue, result))
									{
										// Only the latest edited name is kept, and CheckUndo
										// reports that single property.
										changedProperty = property.Name;
										needsUndo = true;
										foreach (object target in targets)
										{
											property.SetValue(target, result);
										}
									}
								}
								else if (!object.Equals(lastValue, result))
								{
									changedProperty = property.Name;
									needsUndo = true;
									foreach (object target in targets)
									{
										property.SetValue(target, result);
									}
								}
							}
							else if (property.Type.IsEnum)
							{
								// Enum values go through the handler as ints, and a changed int is
								// written to every target through the proxy.
								result = HandleEnum(property, Convert.ToInt32(lastValue));
								int a = Convert.ToInt32(lastValue);
								int b = Convert.ToInt32(result);
								if (a != b)
								{
									changedProperty = property.Name;
									needsUndo = true;
									foreach (object target in targets)
									{
										property.SetValue(target, result);
									}
								}
							}
						}
					}
				}
			}
		}

		private static int HandleEnum(PropertyProxy proxy, int value)
		{
			// A Flags enum is drawn as a foldout with one toggle per defined value, and the result
			// is rebuilt by OR-ing every checked value. Example: value 5 with members 1, 2 and 4
			// shows 1 and 4 checked, and unchecking 4 returns 1. A zero-valued member shows as
			// checked only when value is 0, and adds nothing when checked.
			if (proxy.Type.IsDefined(typeof(FlagsAttribute), false))
			{
				int result = 0;
				proxy.Expanded = EditorGUILayout.Foldout(proxy.Expanded, proxy.Name);
				if (proxy.Expanded)
				{
					EditorGUI.indentLevel++;
					foreach (Enum val in Enum.GetValues(proxy.Type))
					{
						int v = Convert.ToInt32(val);
						bool newVal = (value & v) == v;
						newVal = EditorGUILayout.Toggle(val.ToString(), (v == 0) ? value == 0 : newVal);

						if (newVal)
						{
							result |= v;
						}
					}
					EditorGUI.indentLevel--;
				}
				else
				{
					// A collapsed foldout returns the value unchanged, so toggles that aren't
					// drawn can't clear bits.
					return value;
				}

				// ImmediateUndo makes CheckUndo report on the next pass without waiting for a
				// click or key event.
				if (result != value) ImmediateUndo = true;
				return result;
			}
			else
			{
				// GetNames and GetValues return members in the same order, so names[i] labels
				// values[i] in the popup.
				string[] names = Enum.GetNames(proxy.Type);
				int[] values = new int[names.Length];
				int i = 0;
				foreach (Enum val in Enum.GetValues(proxy.Type))
				{
					values[i] = Convert.ToInt32(val);
					i++;
				}

				int result = EditorGUILayout.IntPopup(proxy.Name, value, names, values);
				if (result != value) ImmediateUndo = true;

				return result;
			}
		}

		private static int HandleInt(PropertyProxy proxy, int value)
		{
			// IntColor ints are shown as a Unity Color through FromArgb and packed back with
			// ColorInt.RGBA.
			if (proxy.Property.IsDefined(typeof(IntColorAttribute), false))
			{
				Color a = TypeWrapper.FromArgb(value);
				Color b = EditorGUILayout.ColorField(proxy.Name, a);
				int result = ColorInt.RGBA(b.r, b.g, b.b, b.a);
				if (result != value) ImmediateUndo = true;
				return result;
			}
			else
			{
				// A plain int edit sets no ImmediateUndo; it is reported on the next left click,
				// Tab or Return.
				return EditorGUILayout.IntField(proxy.Name, value);
			}
		}

		private static float HandleFloat(PropertyProxy proxy, float value)
		{
			// ValueRange floats get a slider clamped to the attribute's Min to Max.
			if (proxy.Property.IsDefined(typeof(ValueRangeAttribute), true))
			{
				ValueRangeAttribute range = TypeWrapper.GetAttribute<ValueRangeAttribute>(proxy.Property);
				return EditorGUILayout.Slider(proxy.Name, value, range.Min, range.Max);
			}
			else
			{
				return EditorGUILayout.FloatField(proxy.Name, value);
			}
		}

		private static string HandleString(PropertyProxy proxy, string value)
		{
			// A null string is edited as empty and returned as null again if it is still empty, so
			// merely drawing it doesn't turn null into an empty string.
			bool isNull = value == null;
			if (isNull) value = string.Empty;

			string result = value;
			// Style names are picked from SquidInspector.StyleSelection, and the current index
			// comes from StyleLookup, or is -1 when the name isn't listed. If the popup stays at
			// -1 the original name is kept. If StyleSelection is null, no control is drawn and the
			// value comes back unchanged.
			if (proxy.Property.IsDefined(typeof(StyleAttribute), false))
			{
				string styleName = value;
				if (string.IsNullOrEmpty(styleName)) styleName = string.Empty;

				GuiHost.GetStyle(styleName);
				int selectionIndex = -1;
				if (SquidInspector.StyleLookup.ContainsKey(styleName))
				{
					selectionIndex = SquidInspector.StyleLookup[styleName];
				}

				if (SquidInspector.StyleSelection != null)
				{
					int tindex = EditorGUILayout.Popup(proxy.Name, selectionIndex, SquidInspector.StyleSelection);
					if (tindex != selectionIndex) ImmediateUndo = true;
					if (tindex > -1)
					{
						GuiHost.GetStyle(SquidInspector.StyleSelection[tindex]);
						selectionIndex = tindex;
						result = SquidInspector.StyleSelection[tindex];
					}
					else
					{
						result = styleName;
					}
				}
			}
			else if (proxy.Property.IsDefined(typeof(MultilineAttribute), false))
			{
				EditorGUILayout.LabelField(proxy.Name);
				result = EditorGUILayout.TextArea(value, GUILayout.Height(80));
			}
			else
			{
				result = EditorGUILayout.TextField(proxy.Name, value);
			}

			if (string.IsNullOrEmpty(result) && isNull) result = null;

			return result;
		}

		private static bool HandleBool(PropertyProxy proxy, bool value)
		{
			bool result = EditorGUILayout.Toggle(proxy.Name, value);
			if (result != value) ImmediateUndo = true;
			return result;
		}

		private static Point HandlePoint(PropertyProxy proxy, Point value)
		{
			Vector2 result = EditorGUILayout.Vector2Field(proxy.Name, new Vector2(value.x, value.y));
			// The cast truncates toward zero: 3.7 becomes 3 and -3.7 becomes -3.
			return new Point((int)result.x, (int)result.y);
		}

		private static Margin HandleMargin(PropertyProxy proxy, Margin value)
		{
			// The label includes the current margin so it stays readable while collapsed; the four
			// fields appear only when expanded.
			proxy.Expanded = EditorGUILayout.Foldout(proxy.Expanded, proxy.Name + " (" + value.ToString() + ")");
			if (proxy.Expanded)
			{
				EditorGUI.indentLevel++;
				value.Left = EditorGUILayout.IntField("Left", value.Left);
				value.Top = EditorGUILayout.IntField("Top", value.Top);
				value.Right = EditorGUILayout.IntField("Right", value.Right);
				value.Bottom = EditorGUILayout.IntField("Bottom", value.Bottom);
				EditorGUI.indentLevel--;
			}

			return value;
		}

		private static UVCoords HandleUVCoords(PropertyProxy proxy, UVCoords value)
		{
			EditorGUI.indentLevel++;
			EditorGUILayout.TextField("Values", value.ToString());
			// The text field's return value isn't used, so it only displays the values; each
			// slider keeps its component within 0 to 1.
			value.U1 = EditorGUILayout.Slider("u1", value.U1, 0, 1f);
			value.V1 = EditorGUILayout.Slider("v1", value.V1, 0, 1f);
			value.U2 = EditorGUILayout.Slider("u2", value.U2, 0, 1f);
			value.V2 = EditorGUILayout.Slider("v2", value.V2, 0, 1f);
			EditorGUI.indentLevel--;
			return value;
		}

		/// <summary>
		/// Property was changed
		/// </summary>
		public event ProtocolUpdateHandler OnProtocol;

		/// <summary>
		/// Checks to see if GUI Change has happened.  If a GUiChange has not been reported after a button pressed then it doesn't actually count.  Unity bug?
		/// </summary>
		private void CheckUndo()
		{
			Event evt = Event.current;

			// A pending change is reported only on left mouse down or up, on Tab or Return key
			// down or up, or when ImmediateUndo is set. A run of keystrokes in a field therefore
			// yields one report.
			if (evt.type == EventType.MouseDown && evt.button == 0 || (evt.type == EventType.KeyDown && evt.keyCode == KeyCode.Tab) ||
				(evt.type == EventType.KeyDown && evt.keyCode == KeyCode.Return) || (evt.type == EventType.MouseUp && evt.button == 0)
				|| (evt.type == EventType.KeyUp && evt.keyCode == KeyCode.Tab) || (evt.type == EventType.KeyUp && evt.keyCode == KeyCode.Return) || ImmediateUndo)
			{
				// Cleared on every qualifying event, whether or not a change is pending.
				ImmediateUndo = false;
				if (needsUndo)
				{
					if (!string.IsNullOrEmpty(changedProperty))
					{
						// The protocol carries the targets, the property name and that property's
						// values from the last snapshot, which are the values before the edit, in
						// targets order; it is raised only when a listener is attached.
						if (snapshot.ContainsKey(changedProperty) && OnProtocol != null)
						{
							ProtocolPropertyChangeMulti proto = new ProtocolPropertyChangeMulti(targets, changedProperty, snapshot[changedProperty]);
							OnProtocol(proto, changedProperty + " changed");
						}
					}

					// Taking a new snapshot makes the values just written the old values for the
					// next change.
					Snapshot();
					changedProperty = string.Empty;
					needsUndo = false;
				}
			}
		}

		/// <summary>
		/// Takes a snapshot of current property values.
		/// </summary>
		private void Snapshot()
		{
			// Records one value per target, in targets order, for each displayed property name;
			// ProtocolPropertyChangeMulti receives these lists alongside targets.
			snapshot.Clear();
			foreach (PropertyCategory cat in Categories)
			{
				foreach (PropertyProxy proxy in cat.Properties)
				{
					if (!snapshot.ContainsKey(proxy.Name))
					{
						snapshot.Add(proxy.Name, new List<object>());
					}
					foreach (object value in targets)
					{
						snapshot[proxy.Name].Add(proxy.GetValue(value));
					}
				}
			}
		}

		/// <summary>
		/// Checks to see if Unity deteced a GUI change so the operation can be undone.
		/// </summary>
		private void CheckDirty()
		{
			if (GUI.changed)
			{
				needsUndo = true;
			}
		}
	}
}
