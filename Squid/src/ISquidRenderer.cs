namespace Squid
{
    /// <summary>
    /// Draws for the controls, in screen coordinates.
    /// </summary>
    public interface ISquidRenderer
    {
        /// <summary>
        /// color: a ColorInt-packed RGBA int (opacity folded into alpha). An empty/unknown
        /// texture fills the rect with the colour.
        /// </summary>
        void DrawTexture(string texture, int x, int y, int width, int height, UVCoords uv, int color);

        void DrawText(string text, int x, int y, int width, int height, int color);
    }
}
