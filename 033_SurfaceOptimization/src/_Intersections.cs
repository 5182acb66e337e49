/*
 * Computes line–plane and plane–plane intersections, and returns null when the inputs are
 * parallel.
 */
using System;



namespace SurfaceOptimization
{
    public static class _Intersections
    {

        public static Point3 Line_and_Plane(Point3 pointOnLine, Point3 directionOfLine, Point3 pointOnPlane, Point3 planeNormal)
        {
            Point3 direction = directionOfLine.Normalize();

            double denominator = Point3.Dot(direction, planeNormal);
            // A zero dot product means the line runs parallel to the plane, so there is no single
            // crossing point.
            if (denominator == 0)
                return null;

            double numerator = Point3.Dot(pointOnPlane - pointOnLine, planeNormal);

            // The result is p0 + t·d with t = ((q − p0)·n)/(d·n); d is unit length, so t is the
            // distance along the line.
            return ( (numerator / denominator)*direction+ pointOnLine);
        }


        public static Point3[] TwoPlanes( Point3 pointOnPlane1, Point3 normalOfPlane1, Point3 pointOnPlane2, Point3 normalOfPlane2)
        {
            double n1_n2 = Point3.Dot(normalOfPlane1, normalOfPlane2);

            // With unit normals this is 1 − cos², which is zero for parallel planes.
            double denominator = 1- n1_n2 * n1_n2;

            if (denominator == 0)
                return null;

            double x1 = Point3.Dot(normalOfPlane1, pointOnPlane1);
            double x2 = Point3.Dot(normalOfPlane2, pointOnPlane2);

            double f1 = (x1 - (x2 * n1_n2)) / denominator;
            double f2 = (x2 - (x1 * n1_n2)) / denominator;


            // Returns a point lying on both planes, then the unit direction of their shared line.
            return new Point3[]
            {
                f1 * normalOfPlane1 + f2 * normalOfPlane2, 
                Point3.Cross(normalOfPlane1, normalOfPlane2).Normalize()

            };
        }

    }
}
