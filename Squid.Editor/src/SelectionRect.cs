namespace Squid.Editor
{
    /// <summary>
    /// The rubber band shown while the mouse is dragged on the layout canvas. It is drawn as an
    /// outline through the renderer, without a skin, and is never saved or listed.
    /// </summary>
    [Hidden]
    public class SelectionRect : Control
    {
        /// <summary>
        /// The colour of the band's outline, white.
        /// </summary>
        private static readonly int OutlineColor = ColorInt.RGBA(1f, 1f, 1f, 1f);

        /// <summary>
        /// The layout view sets Position in the window's coordinates, as the mouse gives them, so
        /// the band is drawn there and not offset by the desktop's position.
        /// </summary>
        protected override void DrawControl()
        {
            DrawOutline(Position, Size, OutlineColor);
        }

        /// <summary>
        /// Draws the four one-pixel edges of a screen rectangle with an untextured fill.
        /// </summary>
        internal static void DrawOutline(Point location, Point size, int color)
        {
            if (GuiHost.Renderer == null)
            {
                return;
            }

            UVCoords uv = new UVCoords { U1 = 0, V1 = 0, U2 = 1, V2 = 1 };
            GuiHost.Renderer.DrawTexture(string.Empty, location.x, location.y, size.x, 1, uv, color);
            GuiHost.Renderer.DrawTexture(string.Empty, location.x, location.y + size.y - 1, size.x, 1, uv, color);
            GuiHost.Renderer.DrawTexture(string.Empty, location.x, location.y, 1, size.y, uv, color);
            GuiHost.Renderer.DrawTexture(string.Empty, location.x + size.x - 1, location.y, 1, size.y, uv, color);
        }
    }
}
