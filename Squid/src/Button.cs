namespace Squid
{
    /// <summary>
    /// A control that shows a text over its style.
    /// </summary>
    [Toolbox]
    public class Button : Control
    {
        public string Text { get; set; }

        /// <summary>
        /// Draws the style's texture, then the text in the style's text colour.
        /// </summary>
        protected override void DrawControl()
        {
            base.DrawControl();

            Style style = GuiHost.GetStyle(Style, State);
            if (style == null || GuiHost.Renderer == null || string.IsNullOrEmpty(Text))
            {
                return;
            }

            Point location = Location;
            GuiHost.Renderer.DrawText(Text, location.x, location.y, Size.x, Size.y, ColorInt.Fade(style.TextColor, style.Opacity));
        }
    }
}
