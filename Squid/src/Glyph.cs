/*
 * Plain value type with four float coordinates and five integer size, offset and advance fields;
 * no behavior.
 */
namespace Squid
{
    public struct Glyph
    {
        public float u1;
        public float v1;
        public float u2;
        public float v2;
        
        public int Height;
        public int Width;
        public int OffsetX;
        public int OffsetY;
        public int Advance;
    }
}
