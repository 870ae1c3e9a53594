namespace Squid
{
    /// <summary>
    /// How a control looks in one state: a texture part, a tint, a text colour and an opacity.
    /// </summary>
    public class Style
    {
        public Style()
        {
            Texture = string.Empty;
            TextureUV = new UVCoords { U1 = 0, V1 = 0, U2 = 1, V2 = 1 };
            Tint = ColorInt.RGBA(1, 1, 1, 1);
            TextColor = ColorInt.RGBA(0, 0, 0, 1);
            Opacity = 1;
        }

        /// <summary>
        /// A copy of the style's values, without its Tag.
        /// </summary>
        public Style(Style style)
        {
            Paste(style);
        }

        /// <summary>
        /// The texture's resource name; empty fills the rectangle with the tint.
        /// </summary>
        [Texture]
        public string Texture { get; set; }

        public UVCoords TextureUV { get; set; }

        [IntColor]
        public int Tint { get; set; }

        [IntColor]
        public int TextColor { get; set; }

        [ValueRange(0, 1)]
        public float Opacity { get; set; }

        [Hidden]
        public object Tag { get; set; }

        /// <summary>
        /// Copies the style's values, not its Tag.
        /// </summary>
        public void Paste(Style style)
        {
            Texture = style.Texture;
            TextureUV = style.TextureUV;
            Tint = style.Tint;
            TextColor = style.TextColor;
            Opacity = style.Opacity;
        }
    }
}
