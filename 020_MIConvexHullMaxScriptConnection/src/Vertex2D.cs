/*
 * Represents a point in the plane as a two-element coordinate array, exposed through Position and
 * X/Y. The arithmetic operators each build a new vertex, while equality compares each coordinate
 * within a 1e-06 tolerance. Implicit conversions let a double array and a vertex stand in for each
 * other, and both sides share the same array.
 */
using System;

namespace MIConvexHull.MaxScriptConnection
{
    public class Vertex2D : IVertex
    {
        /// <summary>
        /// Only indices 0 and 1 are ever read, so every member assumes the array holds at least two
        /// entries.
        /// </summary>
        private double[] position;

        public Vertex2D(double x, double y)
        {
            position = new double[] { x, y };
        }
        public Vertex2D(double[] p)
        {
            // Keeps the caller's array itself rather than a copy, so later changes to that array
            // show through this vertex.
            position = p;
        }
        public static implicit operator Vertex2D(double[] value)
        {
            return new Vertex2D(value);
        }
        public static implicit operator double[](Vertex2D value)
        {
            // Hands out the backing array, so writing to the returned array moves the vertex.
            return value.Position;
        }
        public static Vertex2D operator +(Vertex2D a, Vertex2D b)
        {
            return new Vertex2D(a.Position[0] + b.Position[0], a.Position[1] + b.Position[1]);
        }
        public static Vertex2D operator -(Vertex2D a, Vertex2D b)
        {
            return new Vertex2D(a.Position[0] - b.Position[0], a.Position[1] - b.Position[1]);
        }
        public static Vertex2D operator /(Vertex2D a, double b)
        {
            return new Vertex2D(a.Position[0] / b, a.Position[1] / b);
        }
        public static Vertex2D operator *(double s, Vertex2D a)
        {
            return new Vertex2D(s * a.Position[0], s * a.Position[1]);
        }
        public static bool operator ==(Vertex2D a, Vertex2D b)
        {
            // Handles both operands being null, and the same instance, before the null checks
            // below.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // Each coordinate is compared separately, with 1e-06 passed to NearlyEqual as the
            // tolerance.
            return a.X.NearlyEqual(b.X, 1e-06) && a.Y.NearlyEqual(b.Y, 1e-06);
        }
        public static bool operator !=(Vertex2D a, Vertex2D b)
        {
            return !(a == b);
        }
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            var p = obj as Vertex2D;
            if ((System.Object)p == null)
            {
                return false;
            }
            return this.X.NearlyEqual(p.X, 1e-06) && this.Y.NearlyEqual(p.Y, 1e-06);
        }
        public double Distance(Vertex2D v)
        {
            // Sums the squared coordinate differences and takes no square root, so (0,0) to (3,4)
            // gives 25.
            return Math.Pow(v.Position[0] - this.Position[0], 2) + Math.Pow(v.Position[1] - this.Position[1], 2);
        }
        public double[] Position { get { return position; } set { position = value; } }

        public double X
        {
            get
            {
                return Position[0];
            }
            set
            {
                Position[0] = value;
            }
        }
        public double Y
        {
            get
            {
                return Position[1];
            }
            set
            {
                Position[1] = value;
            }
        }
        /// <summary>
        /// Gets the length.
        /// </summary>
        public double Length()
        {
            // Distance from the origin, so (3,4) gives 5.
            return Math.Sqrt(Position[0] * Position[0] + Position[1] * Position[1]);
        }
    }
}
