// A plain stand-in for Unity (UnityEngine): objects, textures and engine statics. Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object; only its name is kept.
    /// </summary>
    public class Object
    {
        public string name { get; set; } = "";

        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// No native object stands behind this one, so there is nothing to free.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
        }

        internal static void Send(object target, string method)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, flags, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// An object that lives as an asset; CreateInstance calls its OnEnable.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            Send(o, "OnEnable");
            return o;
        }
    }

    /// <summary>
    /// A texture of a given size.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    /// <summary>
    /// A texture of a given size; its pixels are not kept, and LoadImage reads the size from a PNG
    /// header.
    /// </summary>
    public class Texture2D : Texture
    {
        private static Texture2D white;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "white" };
                }
                return white;
            }
        }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[12] != 'I' || data[13] != 'H')
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    /// <summary>
    /// Texture pixel formats.
    /// </summary>
    public enum TextureFormat
    {
        ARGB32
    }

    /// <summary>
    /// Texture filtering.
    /// </summary>
    public enum FilterMode
    {
        Point
    }

    /// <summary>
    /// Texture wrapping.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat
    }

    /// <summary>
    /// A font; plain.
    /// </summary>
    public class Font : Object
    {
    }

    /// <summary>
    /// Marks a string as edited on several lines.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MultilineAttribute : Attribute
    {
    }

    /// <summary>
    /// Loads assets stored at ".../Resources/name.ext" in the in-memory asset database.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            foreach (KeyValuePair<string, Object> asset in UnityEditor.AssetDatabase.assets)
            {
                string p = "/" + asset.Key.Replace('\\', '/');
                int i = p.IndexOf("/Resources/", StringComparison.Ordinal);
                if (i >= 0 && Path.HasExtension(p) && Path.ChangeExtension(p.Substring(i + 11), null) == path)
                {
                    return asset.Value;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Logging: errors go to standard error.
    /// </summary>
    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// The player is never running here.
    /// </summary>
    public static class Application
    {
        public static bool isPlaying
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Seconds since the previous Repaint pass (0 on the first).
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// Input axes; always 0.
    /// </summary>
    public static class Input
    {
        public static float GetAxis(string axisName)
        {
            return 0f;
        }
    }
}
