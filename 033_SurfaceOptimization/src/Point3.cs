using System;

namespace SurfaceOptimization
{
    /// <summary>
    /// 3D point or vector. Operators and Normalize() return new objects, so the shared Zero is never changed.
    /// </summary>
    public class Point3
    {
        public double x, y, z;

        public static readonly Point3 Zero = new Point3(0, 0, 0);
        public static readonly Point3 Z_Axis = new Point3(0, 0, 1);

        public Point3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Point3(Point3 p) : this(p.x, p.y, p.z) { }

        public static Point3 operator +(Point3 a, Point3 b) { return new Point3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Point3 operator -(Point3 a, Point3 b) { return new Point3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Point3 operator *(double s, Point3 a) { return new Point3(s * a.x, s * a.y, s * a.z); }
        public static Point3 operator /(Point3 a, double s) { return new Point3(a.x / s, a.y / s, a.z / s); }

        public double Length() { return Math.Sqrt(Dot(this, this)); }

        /// <summary>The unit vector along this one; the zero vector gives Zero.</summary>
        public Point3 Normalize()
        {
            double l = Length();
            return l == 0 ? Zero : this / l;
        }

        public static double Dot(Point3 a, Point3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static Point3 Cross(Point3 a, Point3 b)
        {
            return new Point3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static double Distance(Point3 a, Point3 b) { return (a - b).Length(); }

        /// <summary>Angle between a and b in radians, 0..pi.</summary>
        public static double GetAngle(Point3 a, Point3 b)
        {
            return Math.Acos(Math.Max(-1, Math.Min(1, Dot(a, b) / (a.Length() * b.Length()))));
        }

        /// <summary>Bilinear interpolation over the four corners of a quad, given in order round it.</summary>
        public static Point3 FourPointsInterpolate(Point3[] four, float u, float v)
        {
            return (1 - u) * (1 - v) * four[0] + u * (1 - v) * four[1] + u * v * four[2] + (1 - u) * v * four[3];
        }

        public static bool IsClose(Point3 a, Point3 b, double eps) { return Distance(a, b) <= eps; }

        /// <summary>True when a and b are parallel or anti-parallel.</summary>
        public static bool AreParallel(Point3 a, Point3 b)
        {
            return Cross(a.Normalize(), b.Normalize()).Length() < 1e-6;
        }

        public bool IsEqual(Point3 other) { return IsClose(this, other, 1e-6); }
    }
}
