/*
 * Wraps a reflected member that may be a field or a property, so callers can read its name, type,
 * attributes and value without checking which kind it is. The constructor files the member into
 * one of two slots, and each accessor tries the field slot first, then the property slot. For any
 * other kind of member the accessors return null, and SetValue does nothing, except Type(), which
 * falls back to the member's reflected type.
 */
using UnityEngine;
using System.Reflection;
using Squid;
using System;

namespace Squid.Editor
{
    public class Field
    {
        /// <summary>
        /// Set only when the member is a FieldInfo; at most one of field and prop is non-null,
        /// because a member can't be both.
        /// </summary>
        private FieldInfo field;
        private PropertyInfo prop;
        public MemberInfo Member;

        public Field(MemberInfo member)
        {
            this.Member = member;
            if(member is FieldInfo)
            {
                field = member as FieldInfo;
            }
            if(member is PropertyInfo)
            {
                prop = member as PropertyInfo;
            }
        }

        public string Name
        {
            get { return this.Member.Name; }
        }

        /// <summary>
        /// Returns null for a member that is neither field nor property, unlike Type() below.
        /// </summary>
        public Type PropertyType
        {
            get
            {
                if(field != null)
                {
                    return field.FieldType;
                }
                else if(prop != null)
                {
                    return prop.PropertyType;
                }

                return null;
            }
        }

        
        public object[] GetCustomAttributes(Type type, bool inherit)
        {
            if(field != null)
            {
                return field.GetCustomAttributes(type, inherit);
            }
            else if(prop != null)
            {
                return prop.GetCustomAttributes(type, inherit);
            }

            return null;
        }

        /// <summary>
        /// Same as PropertyType for fields and properties. For any other member, a method say, it
        /// returns the class the member was reflected from instead of null.
        /// </summary>
        public Type Type()
        {
            if(field != null)
            {
                return field.FieldType;
            }
            else if(prop != null)
            {
                return prop.PropertyType;
            }
            return Member.ReflectedType;
        }

        public object GetValue(object instance)
        {
            if(field != null)
            {
                return field.GetValue(instance);
            }
            else if(prop != null)
            {
                // Passes no index arguments, so this reads the property as a plain, non-indexed
                // one.
                return prop.GetValue(instance, null);
            }

            return null;
        }

        /// <summary>
        /// For a member that is neither field nor property this returns without setting anything
        /// and without an error.
        /// </summary>
        public void SetValue(object instance, object value)
        {
            if(field != null)
            {
                field.SetValue(instance, value);
            }
            if(prop != null)
            {
                prop.SetValue(instance, value, null);
            }
        }
    }
}
