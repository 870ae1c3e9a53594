using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Squid.Xml
{
    /// <summary>
    /// Writes an object graph as XML and reads it back, by reflection over public read/write
    /// properties (and the public fields of structs), passing over indexers and [Hidden]
    /// properties. A get-only property holding an IList (a container's Controls) is
    /// written too and, on reading, filled through IList.Add on the existing list, so children get
    /// their Parent. An element whose value's type differs from the declared type carries a "type"
    /// attribute with the full type name; a null value carries null="true". Every Deserialize
    /// creates fresh instances.
    /// </summary>
    public class XmlSerializer
    {
        private const string TypeAttribute = "type";
        private const string NullAttribute = "null";
        private const string ItemName = "Item";

        public string Serialize(object o)
        {
            return Write(XmlConvert.EncodeLocalName(o.GetType().Name), o, typeof(object)).ToString();
        }

        public T Deserialize<T>(string xml)
        {
            return (T)Read(XElement.Parse(xml), typeof(T));
        }

        private static XElement Write(string name, object value, Type declared)
        {
            XElement element = new XElement(name);
            if (value == null)
            {
                element.SetAttributeValue(NullAttribute, true);
                return element;
            }

            Type type = value.GetType();
            if (type != declared)
            {
                element.SetAttributeValue(TypeAttribute, type.FullName);
            }

            if (value is IConvertible)
            {
                // Strings, enums (by name), bool and numbers.
                element.Value = ((IConvertible)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is IDictionary)
            {
                Type[] args = GenericArguments(type, typeof(IDictionary<,>));
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    element.Add(new XElement(ItemName, Write("Key", entry.Key, args[0]), Write("Value", entry.Value, args[1])));
                }
            }
            else if (value is IList)
            {
                WriteItems(element, (IList)value, ItemType(type));
            }
            else
            {
                foreach (MemberInfo member in Members(type))
                {
                    element.Add(Write(member.Name, GetValue(member, value), MemberType(member)));
                }
            }
            return element;
        }

        private static void WriteItems(XElement element, IList list, Type itemType)
        {
            foreach (object item in list)
            {
                element.Add(Write(ItemName, item, itemType));
            }
        }

        private static object Read(XElement element, Type declared)
        {
            if (element.Attribute(NullAttribute) != null)
            {
                return null;
            }

            XAttribute typeName = element.Attribute(TypeAttribute);
            Type type = typeName == null ? declared : FindType(typeName.Value);
            if (type.IsEnum)
            {
                return Enum.Parse(type, element.Value);
            }
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
            }

            object value = Activator.CreateInstance(type, true);
            IDictionary dictionary = value as IDictionary;
            IList list = value as IList;
            if (dictionary != null)
            {
                Type[] args = GenericArguments(type, typeof(IDictionary<,>));
                foreach (XElement item in element.Elements())
                {
                    dictionary.Add(Read(item.Element("Key"), args[0]), Read(item.Element("Value"), args[1]));
                }
            }
            else if (list != null)
            {
                ReadItems(element, list, ItemType(type));
            }
            else
            {
                List<MemberInfo> members = Members(type);
                foreach (XElement child in element.Elements())
                {
                    MemberInfo member = members.Find(m => m.Name == child.Name.LocalName);
                    PropertyInfo property = member as PropertyInfo;
                    if (property != null && property.GetSetMethod() == null)
                    {
                        ReadItems(child, (IList)property.GetValue(value, null), ItemType(property.PropertyType));
                    }
                    else
                    {
                        SetValue(member, value, Read(child, MemberType(member)));
                    }
                }
            }
            return value;
        }

        private static void ReadItems(XElement element, IList list, Type itemType)
        {
            foreach (XElement item in element.Elements())
            {
                list.Add(Read(item, itemType));
            }
        }

        /// <summary>
        /// The members saved for a type: public non-indexer properties that are not [Hidden] and
        /// either have a public setter or are get-only ILists, plus the public fields of structs.
        /// </summary>
        private static List<MemberInfo> Members(Type type)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                bool saved = property.GetGetMethod() != null
                    && property.GetIndexParameters().Length == 0
                    && !property.IsDefined(typeof(HiddenAttribute), true)
                    && (property.GetSetMethod() != null || typeof(IList).IsAssignableFrom(property.PropertyType));
                if (saved)
                {
                    members.Add(property);
                }
            }
            if (type.IsValueType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!field.IsInitOnly)
                    {
                        members.Add(field);
                    }
                }
            }
            return members;
        }

        private static Type MemberType(MemberInfo member)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        private static object GetValue(MemberInfo member, object target)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(target, null) : ((FieldInfo)member).GetValue(target);
        }

        /// <summary>
        /// Sets a member; on a boxed struct this changes the box, which Read returns.
        /// </summary>
        private static void SetValue(MemberInfo member, object target, object value)
        {
            if (member is PropertyInfo)
            {
                ((PropertyInfo)member).SetValue(target, value, null);
            }
            else
            {
                ((FieldInfo)member).SetValue(target, value);
            }
        }

        /// <summary>
        /// The type arguments of the generic interface <paramref name="definition"/> that the
        /// type implements, or object for each when it implements none.
        /// </summary>
        private static Type[] GenericArguments(Type type, Type definition)
        {
            foreach (Type face in type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == definition)
                {
                    return face.GetGenericArguments();
                }
            }
            Type[] args = new Type[definition.GetGenericArguments().Length];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = typeof(object);
            }
            return args;
        }

        private static Type ItemType(Type listType)
        {
            return GenericArguments(listType, typeof(IEnumerable<>))[0];
        }

        /// <summary>
        /// Resolves a full type name written by Write across the loaded assemblies.
        /// </summary>
        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
