namespace Squid
{
    /// <summary>
    /// A font loaded through LoadFontDelegate.
    /// </summary>
    public class SquidFont
    {
    }
}
