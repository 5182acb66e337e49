namespace SurfaceOptimization
{
    /// <summary>
    /// Pair of numbers, used for grid indices, steps and counts.
    /// </summary>
    public class Point2
    {
        public double x, y;

        public Point2(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point2 operator +(Point2 a, Point2 b) { return new Point2(a.x + b.x, a.y + b.y); }

        public Point2 FlipY() { return new Point2(x, -y); }
    }
}
