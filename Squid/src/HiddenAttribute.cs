using System;

namespace Squid
{
    /// <summary>
    /// Keeps a property out of the inspector, or a control type out of the outline.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class HiddenAttribute : Attribute
    {
    }
}
