namespace Squid
{
    /// <summary>
    /// A mouse button's state in the current frame: Pressed and Released last one frame each.
    /// </summary>
    public enum ButtonState
    {
        None,
        Pressed,
        Hold,
        Released
    }
}
