/*
 * Evaluates a chain of cubic Bezier segments as a function that maps x to y. BezierGraph keeps
 * five parallel arrays indexed by point: curve positions, incoming and outgoing handle offsets
 * stored relative to each point, and two flags. Eval finds the segment whose endpoints bracket x,
 * turns the handle offsets into absolute control points, and passes them to the nested
 * CubicBezier. CubicBezier intersects the segment with a vertical line at x through Cubic_line.
 * Cubic_line expands the segment into cubic polynomials in t, substitutes them into the line
 * equation, solves for t in [0,1], and returns the curve point at the smallest such root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SysaVel.Bezier
{
    /// <summary>
    /// A 2D point or vector; each operator returns a new instance and leaves its operands
    /// unchanged.
    /// </summary>
    public class PointInfo
    {
        public PointInfo(double x, double y)
        {
            X = x;
            Y = y;
        }
        public PointInfo() { }

        public double X { get; set; }
        public double Y { get; set; }

        public static PointInfo operator +(PointInfo p1, PointInfo p2)
        {
            return new PointInfo(p1.X + p2.X, p1.Y + p2.Y);
        }
        public static PointInfo operator -(PointInfo p1, PointInfo p2)
        {
            return new PointInfo(p1.X - p2.X, p1.Y - p2.Y);
        }
        public static PointInfo operator -(PointInfo p)
        {
            return new PointInfo(-p.X, -p.Y);
        }
    }

    /// <summary>
    /// Carries the index of a point as a public field.
    /// </summary>
    public class PointChangedEventArgs : EventArgs
    {
        public int index;
        public PointChangedEventArgs(int index)
        {
            this.index = index;
        }
    }
    /// <summary>
    /// Finds where a single cubic Bezier segment crosses a straight line by reducing the problem to
    /// one cubic equation in the curve parameter t.
    /// </summary>
    static class Cubic_line
    {
        /// <summary>
        /// Returns only one crossing, the one at the smallest root t in [0,1]. px and py hold the
        /// four control points in curve order, and lx and ly hold two points on the line.
        /// </summary>
        public static PointInfo computeIntersections(double[] px, double[] py, double[] lx, double[] ly)
        {
            PointInfo intersections = new PointInfo();
            // coefficients of line eq
            double a1 = ly[1] - ly[0];
            double b1 = lx[0] - lx[1];
            // These give the line as a1*X + b1*Y + c1 = 0; for Eval's line through (x,0) and (x,1)
            // that is a1=1, b1=0 and c1=-x, which is X = x.
            double c1 = (lx[0] * (ly[0] - ly[1]) + ly[0] * (lx[1] - lx[0]));

            // convert 4 Bezier pts: px[3]/py[3] to cubic coefficients
            //px_ax3 + bx2 + cx + d
            double[] bzptsx = bezierCoeffs(px[0], px[1], px[2], px[3]);
            //py_ax3 + bx2 + cx + d
            double[] bzptsy = bezierCoeffs(py[0], py[1], py[2], py[3]);

            //substituting first into the second
            //in other words a(ax3 + bx2 + cx + d) + b(ax3 + bx2 + cx + d) + c = 0
            double[] P = new double[4];
            P[0] = a1 * bzptsx[0] + b1 * bzptsy[0]; // t cubed coeff
            P[1] = a1 * bzptsx[1] + b1 * bzptsy[1]; // t squared
            P[2] = a1 * bzptsx[2] + b1 * bzptsy[2]; // t coeff
            // With Eval's vertical line, P becomes bzptsx with x subtracted from its constant, so
            // the roots are the t where the segment's X equals x.
            P[3] = a1 * bzptsx[3] + b1 * bzptsy[3] + c1; // constant

            // solve for the roots of the cubic
            double[] roots = cubicRoots(P);

            // cubicRoots sorts valid roots first, so index 0 holds the smallest root inside [0,1].
            double t = roots[0];
            intersections.X = bzptsx[0] * t * t * t + bzptsx[1] * t * t + bzptsx[2] * t + bzptsx[3];
            intersections.Y = bzptsy[0] * t * t * t + bzptsy[1] * t * t + bzptsy[2] * t + bzptsy[3];

            return intersections;
        }
        /// <summary>
        /// Returns three roots of P[0]t^3+P[1]t^2+P[2]t+P[3], with any root outside [0,1] replaced
        /// by -1. A zero P[0] leaves a quadratic, or a line when P[1] is zero too.
        /// </summary>
        private static double[] cubicRoots(double[] P)
        {
            double a = P[0];
            double b = P[1];
            double c = P[2];
            double d = P[3];
            /**************** optimized Cubic Function **********************/
            double A = b / a;
            double B = c / a;
            double C = d / a;

            double Q;
            double R;
            Q = (3 * B - System.Math.Pow(A, 2)) / 9;
            R = (9 * A * B - 27 * C - 2 * System.Math.Pow(A, 3)) / 54;
            double D = System.Math.Pow(Q, 3) + System.Math.Pow(R, 2);    // polynomial discriminant
            double[] rslt = new double[3];
            // The a == 0 test comes after the divisions, and this branch ignores A, B, C, Q, R and
            // D, so their non-finite values do no harm here.
            if (a == 0)                                 // no cubic term: A, B and C are not finite
            {
                // The roots of b t^2 + c t + d in the form that holds as b goes to zero: the first is
                // then infinite and the second is the line's root -d/c.
                double q = -0.5 * (c + sgn(c) * System.Math.Sqrt(c * c - 4 * b * d));
                rslt[0] = q / b;
                rslt[1] = d / q;
                rslt[2] = -1;
            }
            else if (D >= 0)                            // complex or duplicate roots
            {
                // ********************** One Real Root ***************** //
                double S = sgn(R + System.Math.Sqrt(D)) * System.Math.Pow(System.Math.Abs(R + System.Math.Sqrt(D)), (1d / 3));
                double T = sgn(R - System.Math.Sqrt(D)) * System.Math.Pow(System.Math.Abs(R - System.Math.Sqrt(D)), (1d / 3));
                rslt[0] = -A / 3 + (S + T);

                rslt[1] = -A / 3 - (S + T) / 2; // real part of complex root
                rslt[2] = -A / 3 - (S + T) / 2;
                double Tm = System.Math.Abs(System.Math.Sqrt(3) * (S - T) / 2);  // complex part of root pair   

                // Tm is zero only when S equals T; the pair then collapses into a real double
                // root, and both copies are kept.
                if (!(Tm == 0))
                {
                    rslt[1] = -1;
                    rslt[2] = -1;
                }
            }
            else // distinct real roots
            {
                // ****************** Three Real Roots ****************** //
                double th = System.Math.Acos(R / System.Math.Sqrt(-System.Math.Pow(Q, 3)));
                rslt[0] = 2 * System.Math.Sqrt(-Q) * System.Math.Cos(th / 3) - A / 3;
                rslt[1] = 2 * System.Math.Sqrt(-Q) * System.Math.Cos((th + 2 * System.Math.PI) / 3) - A / 3;
                rslt[2] = 2 * System.Math.Sqrt(-Q) * System.Math.Cos((th + 4 * System.Math.PI) / 3) - A / 3;
            }
            // Roots outside [0,1] lie off the segment, so they become the same -1 marker used for
            // complex roots.
            for (int i = 0; i < 3; i++)
                if (rslt[i] < 0 || rslt[i] > 1)
                    rslt[i] = -1;
            rslt = sortSpecial(rslt);
            return rslt;
        }
        /// <summary>
        /// Bubble-sorts a copy, so the caller's array is left unchanged. Non-negative values move
        /// to the front in ascending order and negatives go to the back: {-1, 0.7, 0.2} becomes
        /// {0.7, 0.2, -1} after one pass and {0.2, 0.7, -1} after the next.
        /// </summary>
        private static double[] sortSpecial(double[] a)
        {
            bool sorted;
            double temp;
            double[] rslt = new double[a.Length];
            a.CopyTo(rslt, 0);
            do
            {
                sorted = false;
                for (int i = 0; i < rslt.Length - 1; i++)
                {
                    if (((rslt[i + 1] >= 0) &&
                         (rslt[i] > rslt[i + 1])) ||
                        ((rslt[i] < 0) && (rslt[i + 1] >= 0)))
                    {
                        sorted = true;
                        temp = rslt[i];
                        rslt[i] = rslt[i + 1];
                        rslt[i + 1] = temp;
                    }
                }
            } while (sorted);
            return rslt;
        }
        /// <summary>
        /// Zero counts as positive, so cube roots of zero and the quadratic's q take the + branch.
        /// </summary>
        private static double sgn(double x)
        {
            if (x < 0) return -1; else return 1;
        }
        /// <summary>
        /// Expands the Bernstein form into power-basis coefficients, highest power first. For 0, 0,
        /// 1, 1 this gives -2, 3, 0, 0, which is -2t³ + 3t².
        /// </summary>
        private static double[] bezierCoeffs(double P0, double P1, double P2, double P3)
        {
            double[] Z = new double[4];
            Z[0] = -P0 + 3 * P1 + -3 * P2 + P3;
            Z[1] = 3 * P0 - 6 * P1 + 3 * P2;
            Z[2] = -3 * P0 + 3 * P1;
            Z[3] = P0;
            return Z;
        }

    }

    public class BezierGraph
    {
        /// <summary>
        /// All five arrays share one index per point and one length; AddPoint and SetPoint keep the
        /// lengths equal.
        /// </summary>
        public PointInfo[] PointsOnCurve;
        public PointInfo[] InComingVectors;
        public PointInfo[] OutGoingVectors;
        public bool[] IsBezier;
        public bool[] IsCorner;

        public BezierGraph()
        {
            PointsOnCurve = new PointInfo[0];
            InComingVectors = new PointInfo[0];
            OutGoingVectors = new PointInfo[0];
            IsBezier = new bool[0];
            IsCorner = new bool[0];
        }
        /// <summary>
        /// Overwrites the point in place when idx already exists; otherwise it appends at the end,
        /// whatever idx was, so idx 10 on a three-point graph becomes index 3.
        /// </summary>
        public void SetPoint(int idx, double x, double y, double inx, double iny, double outx, double outy, bool isBezier, bool isCorner)
        {
            if (idx < PointsOnCurve.Length)
            {
                PointsOnCurve[idx] = new PointInfo(x, y);
                InComingVectors[idx] = new PointInfo(inx, iny);
                OutGoingVectors[idx] = new PointInfo(outx, outy);
                IsBezier[idx] = isBezier;
                IsCorner[idx] = isCorner;
            }
            else
                AddPoint(x, y, inx, iny, outx, outy, isBezier, isCorner);
        }
        /// <summary>
        /// Each array is rebuilt as a new instance, so array references taken earlier do not see
        /// the new point.
        /// </summary>
        public void AddPoint(double x, double y, double inx, double iny, double outx, double outy, bool isBezier, bool isCorner)
        {
            var ptList = PointsOnCurve.ToList();
            ptList.Add(new PointInfo(x, y));
            PointsOnCurve = ptList.ToArray();

            ptList = InComingVectors.ToList();
            ptList.Add(new PointInfo(inx, iny));
            InComingVectors = ptList.ToArray();


            ptList = OutGoingVectors.ToList();
            ptList.Add(new PointInfo(outx, outy));
            OutGoingVectors = ptList.ToArray();

            var boolList = IsBezier.ToList();
            boolList.Add(isBezier);
            IsBezier = boolList.ToArray();


            boolList = IsCorner.ToList();
            boolList.Add(isCorner);
            IsCorner = boolList.ToArray();
        }
        public int GetNumberOfPoints()
        {
            return PointsOnCurve.Length;
        }
        /// <summary>
        /// Points must be in ascending X order for the bracket search to work, and the graph needs
        /// at least one point, or the index at Length - 1 is out of range.
        /// </summary>
        public double Eval(double x)
        {
            //this bit is cool, if you ask the graph to get the 0 position or less
            //it gives you the first point on the graph.
            if (x >= PointsOnCurve[PointsOnCurve.Length - 1].X)
                return PointsOnCurve[GetNumberOfPoints() - 1].Y;
            else
                if (x <= PointsOnCurve[0].X)
                return PointsOnCurve[0].Y;
            else
            {

                int idx = 0;
                while (idx < GetNumberOfPoints())
                {
                    idx++;
                    // The two clamps above guarantee that some idx from 1 upward satisfies this
                    // test, so the loop breaks before idx runs past the last point.
                    if (x >= PointsOnCurve[idx - 1].X && x < PointsOnCurve[idx].X)
                    {
                        break;
                    }
                }

                //map 2 points and their control points to the control pointts

                PointInfo p0 = PointsOnCurve[idx - 1];
                // Handle vectors are offsets from their own point, so adding the point gives an
                // absolute control point.
                PointInfo p1 = p0 + OutGoingVectors[idx - 1];

                PointInfo p2 = PointsOnCurve[idx];
                PointInfo p3 = p2 + InComingVectors[idx];

                // The argument order is start, outgoing control, incoming control, end, which is
                // Bezier control order even though p3 and p2 are swapped by name.
                CubicBezier curve = new CubicBezier(p0, p1, p3, p2);

                // Only the x coordinate matters; the y values 0 and 1 just give the line a
                // vertical direction.
                PointInfo lineStart = new PointInfo(x, 0);
                PointInfo lineEnd = new PointInfo(x, 1);

                return curve.Intersect(lineStart, lineEnd).Y;
            }
        }

        /// <summary>
        /// Holds the X and Y coordinates of four control points in curve order.
        /// </summary>
        public class CubicBezier
        {
            private double[] PX;
            private double[] PY;

            public CubicBezier(PointInfo p0, PointInfo p1, PointInfo p2, PointInfo p3)
            {
                //concat everything
                PX = new double[4];
                PY = new double[4];

                PX[0] = p0.X;
                PY[0] = p0.Y;

                PX[1] = p1.X;
                PY[1] = p1.Y;

                PX[2] = p2.X;
                PY[2] = p2.Y;

                PX[3] = p3.X;
                PY[3] = p3.Y;
            }
            /// <summary>
            /// Intersects the curve with the infinite line through p0 and p1.
            /// </summary>
            public PointInfo Intersect(PointInfo p0, PointInfo p1)
            {
                double[] lx = { p0.X, p1.X };
                double[] ly = { p0.Y, p1.Y };

                return Cubic_line.computeIntersections(PX, PY, lx, ly);
            }


        }
    }
}
