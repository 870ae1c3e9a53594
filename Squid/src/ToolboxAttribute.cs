using System;

namespace Squid
{
    /// <summary>
    /// Lists a control type in the editor's toolbox, under Category (the namespace when empty),
    /// unless Visible is false. Subclasses inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ToolboxAttribute : Attribute
    {
        public ToolboxAttribute()
            : this(true)
        {
        }

        public ToolboxAttribute(bool visible)
        {
            Visible = visible;
            Category = string.Empty;
        }

        public bool Visible { get; private set; }

        public string Category { get; private set; }
    }
}
