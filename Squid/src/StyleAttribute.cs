using System;

namespace Squid
{
    /// <summary>
    /// Marks a string property that names a style of the current skin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class StyleAttribute : Attribute
    {
    }
}
