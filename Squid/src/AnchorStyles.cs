using System;

namespace Squid
{
    /// <summary>
    /// The edges of its parent a control is anchored to.
    /// </summary>
    [Flags]
    public enum AnchorStyles
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8
    }
}
