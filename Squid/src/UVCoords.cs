namespace Squid
{
    /// <summary>
    /// The part of a texture a style draws: (U1, V1) to (U2, V2), each from 0 to 1.
    /// </summary>
    public struct UVCoords
    {
        public float U1 { get; set; }
        public float V1 { get; set; }
        public float U2 { get; set; }
        public float V2 { get; set; }

        public override string ToString()
        {
            return U1 + " " + V1 + " " + U2 + " " + V2;
        }
    }
}
