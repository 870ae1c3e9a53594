/*
 * Holds the reflection wrappers and small state objects that a property grid works from.
 * PropertyProxy reads and writes one property on any target object and looks up its attributes,
 * and PropertyCategory groups such proxies under a name. The expanded state of proxies and
 * categories is kept in static dictionaries keyed by name, not on the instances. As a result it
 * lasts beyond any single proxy and is shared by every property or category with the same name.
 * Properties start collapsed and categories start expanded.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using System.Reflection;
using UnityEngine;
using System.Xml.Serialization;

namespace Squid.Editor
{
    public class ControlStatus
    { 
        public bool Expanded = false;
        public Rect GUIRect = new Rect();
        public int EditorControlID = 0;
        public bool Selected = false;
    }

    public class PropertyProxy
    {
        public PropertyInfo Property;
        public Type Type;
        public string Name;

        public bool Expanded
        {
            // The key always exists, because the constructor adds it before the getter can be
            // reached.
            get { return _expanded[Name]; }
            set { _expanded[Name] = value; }
        }

        public PropertyProxy(PropertyInfo info)
        {
            Property = info;
            Type = info.PropertyType;
            Name = info.Name;
            // If the name is already known, the stored state is kept, so a rebuilt proxy reopens
            // the way it was left.
            if (!_expanded.ContainsKey(Name))
            {
                _expanded.Add(Name, false);
            }
        }

        public object GetValue(object target)
        {
            // No index arguments are passed, so only non-indexed properties can be read this way.
            return Property.GetValue(target, null);
        }

        public void SetValue(object target, object value)
        {
            Property.SetValue(target, value, null);
        }

        public T GetAttribute<T>() where T : Attribute
        {
            // Inherited attributes are included, and only the first match is returned. If there is
            // none, the result is null.
            var attributes = Property.GetCustomAttributes(typeof(T), true);
            if (attributes.Length > 0)
            {
                return attributes[0] as T;
            }
            return null;
        }

        private static Dictionary<string, bool> _expanded = new Dictionary<string, bool>();
    }

    public class EventProxy
    {
        public EventInfo Event;
        public string Name;
        public EventProxy(EventInfo info)
        {
            Name = info.Name;
            Event = info;
        }
    }

    public class PropertyCategory
    {
        public List<PropertyProxy> Properties = new List<PropertyProxy>();
        public string Name;
    
        public bool Expanded
        {
            get { return _expanded[Name]; }
            set { _expanded[Name] = value; }
        }

        public PropertyCategory(string name)
        {
            Name = name;
            if (!_expanded.ContainsKey(Name))
            {
                // Unlike properties, a new category name starts expanded.
                _expanded.Add(Name, true);
            }
        }

        private static Dictionary<string, bool> _expanded = new Dictionary<string, bool>();
    }
}
