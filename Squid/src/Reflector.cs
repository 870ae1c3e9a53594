using System;
using System.Collections.Generic;
using System.Reflection;

namespace Squid
{
    /// <summary>
    /// Finds types, attributes and properties in the assemblies registered with it.
    /// </summary>
    public static class Reflector
    {
        private static readonly List<Assembly> Assemblies = new List<Assembly>();

        /// <summary>
        /// Adds the assemblies not registered yet.
        /// </summary>
        public static void RegisterAssemblies(Assembly[] assemblies)
        {
            foreach (Assembly assembly in assemblies)
            {
                if (!Assemblies.Contains(assembly))
                {
                    Assemblies.Add(assembly);
                }
            }
        }

        /// <summary>
        /// The loadable types of the registered assemblies that are assignable to T.
        /// </summary>
        public static List<Type> GetTypes<T>()
        {
            List<Type> result = new List<Type>();
            foreach (Assembly assembly in Assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }

                foreach (Type type in types)
                {
                    if (type != null && typeof(T).IsAssignableFrom(type))
                    {
                        result.Add(type);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The type's first attribute of type T, or null.
        /// </summary>
        public static T GetAttribute<T>(Type type, bool inherit) where T : Attribute
        {
            object[] attributes = type.GetCustomAttributes(typeof(T), inherit);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }

        /// <summary>
        /// The type's public instance properties.
        /// </summary>
        public static PropertyInfo[] GetProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }
    }
}
