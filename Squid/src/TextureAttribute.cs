using System;

namespace Squid
{
    /// <summary>
    /// Marks a string property that names a texture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class TextureAttribute : Attribute
    {
    }
}
