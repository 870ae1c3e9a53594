namespace Squid
{
    /// <summary>
    /// Packs colours into one int, red in the top byte and alpha in the lowest.
    /// </summary>
    public static class ColorInt
    {
        /// <summary>
        /// Splits a packed colour into its 0-255 channels.
        /// </summary>
        public static void FromRGBA(int color, out int r, out int g, out int b, out int a)
        {
            r = (color >> 24) & 0xFF;
            g = (color >> 16) & 0xFF;
            b = (color >> 8) & 0xFF;
            a = color & 0xFF;
        }

        /// <summary>
        /// Packs 0-1 channels, each rounded to the nearest of 0-255.
        /// </summary>
        public static int RGBA(float r, float g, float b, float a)
        {
            return (Channel(r) << 24) | (Channel(g) << 16) | (Channel(b) << 8) | Channel(a);
        }

        /// <summary>
        /// The colour with its alpha multiplied by the opacity.
        /// </summary>
        internal static int Fade(int color, float opacity)
        {
            int r, g, b, a;
            FromRGBA(color, out r, out g, out b, out a);
            return RGBA(r / 255f, g / 255f, b / 255f, a / 255f * opacity);
        }

        private static int Channel(float value)
        {
            return (int)(value * 255f + 0.5f);
        }
    }
}
