/*
 * Holds a scalar and a Point3 vector as four components, with degree and radian conversion
 * helpers.
 */
using System;
using System.Runtime.CompilerServices;


namespace SurfaceOptimization

{
    public class Quat
    {
        public Point3 axis;
        public double angle;

        /// <summary>
        /// w is another name for angle, and x, y, z read and write straight into axis.
        /// </summary>
        public double w { get { return angle; } set { angle = value; } }
        public double x { get { return axis.x; } set { axis.x = value; } }
        public double y { get { return axis.y; } set { axis.y = value; } }
        public double z { get { return axis.z; } set { axis.z = value; } }

        public Quat(double W, double X, double Y, double Z)
        {
            // axis must exist before the x, y, z setters write into it.
            this.axis = new Point3(Point3.Zero);

            this.x = X;
            this.y = Y;
            this.z = Z;

            this.w = W;
        }

        public Quat(double W, Point3 Axis)
        {
            this.angle = W;
            // Axis is kept by reference, so later x, y, z writes also change the caller's Point3.
            this.axis = Axis;
        }


        public static double RadToDegree(double a)
        {
            return a * 180 / Math.PI;
        }

        public static double DegreeToRad(double a)
        {
            return a * Math.PI / 180;
        }
    }
}
