namespace Squid
{
    /// <summary>
    /// Drawing switches. EditorMode: coordinates are the editor window's, used as they are.
    /// </summary>
    public static class SpriteBatch
    {
        public static bool EditorMode;
        public static bool UseCurrentCamera;
    }
}
