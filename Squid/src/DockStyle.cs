namespace Squid
{
    /// <summary>
    /// Where the desktop's layout places a control inside its parent's remaining area.
    /// </summary>
    public enum DockStyle
    {
        None,
        Fill,
        Left,
        Top,
        Right,
        Bottom
    }
}
