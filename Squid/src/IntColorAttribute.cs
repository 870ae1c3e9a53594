using System;

namespace Squid
{
    /// <summary>
    /// Marks an int property that holds a ColorInt-packed colour.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class IntColorAttribute : Attribute
    {
    }
}
