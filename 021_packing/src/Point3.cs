using System;

namespace packing
{
    /// <summary>
    /// A point or vector in space. A value type, so a new or unset Point3 is the origin.
    /// </summary>
    public struct Point3
    {
        public readonly double X;

        public readonly double Y;

        public readonly double Z;

        public Point3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3 operator +(Point3 a, Point3 b)
        {
            return new Point3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Point3 operator -(Point3 a, Point3 b)
        {
            return new Point3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3 operator *(double s, Point3 a)
        {
            return new Point3(s * a.X, s * a.Y, s * a.Z);
        }

        public double SquareLength()
        {
            return X * X + Y * Y + Z * Z;
        }

        public double Length()
        {
            return Math.Sqrt(SquareLength());
        }

        /// <summary>
        /// Returns the unit vector in this direction; the zero vector stays zero.
        /// </summary>
        public Point3 Nomalize()
        {
            double l = Length();
            return l > 0 ? (1 / l) * this : new Point3();
        }
    }
}
