namespace Squid
{
    /// <summary>
    /// A pair of whole-pixel coordinates, used for positions and sizes.
    /// </summary>
    public struct Point
    {
        public int x;
        public int y;

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.x + b.x, a.y + b.y);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.x - b.x, a.y - b.y);
        }

        public static Point operator /(Point a, int divisor)
        {
            return new Point(a.x / divisor, a.y / divisor);
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point && (Point)obj == this;
        }

        public override int GetHashCode()
        {
            return x * 397 ^ y;
        }
    }
}
