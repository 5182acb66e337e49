/*
 * Holds three corner points and derives the unit normal, the area and the projection of a point
 * onto the triangle's plane.
 */
using System;

namespace SurfaceOptimization
{
    public class Triangle
    {
        public Point3 v1;
        public Point3 v2;
        public Point3 v3;

        public Triangle(Point3 p1, Point3 p2, Point3 p3)
        {
            v1 = p1;
            v2 = p2;
            v3 = p3;
        }

        /// <summary>
        /// Get normal
        /// </summary>
        public Point3 Normal()
        {
            var s1 = v2 - v1;
            var s2 = v3 - v2;
            // Crossing v2−v1 with v3−v2 gives the same direction as the edge cross product, so the
            // normal follows the right-hand rule over v1, v2, v3.
            return Point3.Cross(s1, s2).Normalize();
        }

        /// <summary>
        /// Projects a point onto the plane
        /// </summary>
        public Point3 ProjectPoint(Point3 p)
        {
            Point3 n = Normal();
            // Subtracts the signed distance along the unit normal; for example, a point 2 units
            // above the plane moves back 2 units onto it.
            return p - Point3.Dot(n, p - v1) * n;
        }

        public double GetArea()
        {
            // Half the magnitude of the edge cross product, so legs of 1 and 1 at a right angle
            // give 0.5.
            return 0.5 * Point3.Cross(v2 - v1, v3 - v1).Length();
        }
    }
}
