using System;
using System.Linq;

using ValrilixMath;
using ValrilixCSharp;

/* 
 * The surface is parametrized as a rotation of a generating curve c(u),
 * which is stored in TransversCurve, combined with a lift along the axis:
 * 
 * (c1(u) cos(v) - c2(u) sin(v), c1(u) sin(v) + c2(u) cos(v), c3(u) + HH v)
 * 
 * with the coordinates finally permuted to (z, -y, x).
*/

namespace ConstCurvOneHelicoids
{
    public partial class ConstCurvOneHelicoids : Controller
    {
        Input U, V, aa, hh, umin, umax, ucount;
        double AA, HH, Umin, Umax, DU;
        int Ucount, tr;
        bool needsNewArray, in2ndMorph;
        Vector3D startPoint;
        Vector3D[] TransversCurve;

        // the definition of the generating and helical curves has two independent constants - 
        // currently implemented as fields AA and HH 
        // The method findUmax() finds a value Umax such that points u,v with 
        // -Umax <= u <= Umax all correspond to unique points in R^3.
        
        private double findUmax()
        {
            // DESCRIPTION 
            // When the generating curve crosses the Z-axis 
            // it turns back onto itself, so we need to find the maximum umax such that 
            // -umax <= u <= umax stays on one side of it.
            // When in2ndMorph is set, umax is additionally limited to 0.5.

            double aa2 = AA * AA;
            double apart = (aa2 - 1) / (2 * aa2);
            // second part is squared, then we take the square root

            double cosu = Math.Sqrt(Math.Abs(Math.Sqrt(HH * HH / aa2 / aa2 + apart * apart) + apart));

            if (in2ndMorph)
            {
                // The 0.5 cap applies only in the second morph; otherwise the full arccos limit is
                // used.
                return Math.Min(0.5, Math.Acos(cosu));
            }
            else
            {
                return Math.Acos(cosu);
            }
        }

        // SECTION - PARAMETRIZATION FUNCTIONS - 

        // PARAMETRIZATION FUNCTIONS - HELICOID RADIUS FUNCTION in Terms of u

        private double helRad(double u)
        {
            // helRad = sqrt(AA^2 cos(u)^2 - HH^2), or 0 where the radicand is not positive
            double temp = 0, cosu = Math.Cos(u);

            // first defined the radicand in helRad's formula - we'll take the square root later
            temp = AA * AA * cosu * cosu - HH * HH;

            // A non-positive radicand is clamped to zero instead of producing NaN from the square
            // root.
            if (temp > 0)
            {
                return Math.Sqrt(temp);
            }
            else
            {
                return 0;
            }

        }

        // derivative of helRad
        private double dHelRad(double u)
        {
            // derivative of sqrt(A^2 cos(u)^2 - H^2) is 
            // d/du[A^2 cos(u)^2 - H^2]/(2 * sqrt[A^2 cos(u)^2-H^2])

            double temp, temp2;
            temp = 0;
            temp2 = 2 * helRad(u);
            // Where helRad is zero, the derivative is taken as 0 instead of dividing by zero.
            if (temp2 > 0)
            {
                // so long as the denominator is nozero, we are on the surface
                temp = -AA * AA * Math.Sin(2 * u) / temp2;
            }
                        
            return temp;
        }
 
        // PARAMETRIZATION FUNCTIONS - SURFACE NORMAL

        // unit vector in the XY-plane pointing in the radial direction
        private Vector3D nRadial(double x, double y)
        {
            double temp = Math.Sqrt(x * x + y * y);
            Vector3D result = new Vector3D(0, 0, 0);

            // On the axis, the radial direction is undefined, so a zero vector is returned.
            if (temp > 0)
            {
                // We are NOT On the axis, return the radial vector normalized
                result = new Vector3D(x / temp, y / temp, 0);
            }

            return result;
        }


        // PARAMETRIZATION FUNCTIONS - normal on the cylinder rotated around with v parameter

        /* For a point at distance r = sqrt(x^2 + y^2) from the axis this is the unit vector
         * (y HH / r, -x HH / r, r) / sqrt(r^2 + HH^2)
         */

        private Vector3D nZylinder(double x, double y)
        {
            double temp = (x * x + y * y);
            temp = Math.Sqrt(temp);
            Vector3D result = new Vector3D(0, 0, 0);
            double tempScale;

            // temp is the distance from the axis. On the axis the division below would be by
            // zero, so the zero vector is returned there, as in nRadial.
            if (temp > 0)
            {

                temp = (x * x + y * y);
                temp = Math.Sqrt(temp);

                // for convenience we write it as follows: 
                //     result = new Vector3D(y*temp2,-x*temp2,temp/sqrt(temp^2+HH^2))
                // where temp2 = HH/(temp*sqrt(temp^2+HH^2))
                tempScale = HH / (temp * Math.Sqrt(temp * temp + HH * HH));

                result = new Vector3D(y * tempScale, -x * tempScale, temp / Math.Sqrt(temp * temp + HH * HH));
            }

            return result;
        }



        // PARAMETRIZATION FUNCTIONS - 
        // compute functions on the surface in R^3 - makes use of all previous two sections

        public Vector3D surfacePoint(double u, double v)
        {
            Vector3D result = new Vector3D();

            // The index is rounded to the nearest grid point and kept inside TransversCurve, so u
            // outside [Umin, Umax] starts from the end point.
            int uIndex = (int)Math.Round((u - Umin) / DU);
            uIndex = Math.Max(0, Math.Min(uIndex, tr - 1));

            double uVal = Umin + DU * uIndex;
            // if u coincides w/ u-value of tranverse curve we have the generating curve,
            // otherwise integrate from the nearest stored point
            if (u == uVal)
            {
                result = TransversCurve[uIndex];
            }
            else
            {
                // Off-grid u is integrated from the nearest stored point, so at most half a DU
                // away when u lies in [Umin, Umax]. That keeps the work per call small, and it is
                // why DU must stay positive and Umin must match the stored array.
                result = midpointODEstep(uVal, u, TransversCurve[uIndex], 8);
            }

            double x = result.x * Math.Cos(v) - result.y * Math.Sin(v),
                 y = result.x * Math.Sin(v) + result.y * Math.Cos(v),
                 z = result.z + HH * v;

            // This permutes the coordinates to (z, -y, x), as described in the header comment.
            return new Vector3D(z, -y, x);
        }

        // the midpoint (second order Runge-Kutta) method
        protected Vector3D midpointODEstep(double tInitial, double tFinal, Vector3D initialVal, int numSubdivision)

        {
            Vector3D k1 = new Vector3D(0, 0, 0), k2, k3;
            double tIn, kk1z;

            tIn = tInitial;

            int numberSteps;
            // The step count grows with the span: a span of 0.3 rounds to 1, giving 1 *
            // numSubdivision steps, while a span of 2.6 rounds to 4, giving 32 steps for 8
            // subdivisions. The count is at least numSubdivision, so the division below never
            // divides by zero.
            numberSteps = (int)Math.Round(1 + Math.Abs(tFinal - tInitial)) * numSubdivision;
            // stepSize == (tFinal - tInitial)/number of steps
            double stepSize = (tFinal - tInitial) / numberSteps;

            k2 = new Vector3D(initialVal);

            for (int p = 0; p < numberSteps; p++)
            {
                // direction at the start of the step
                kk1z = dHelRad(tIn);

                k1 = nRadial(k2.x, k2.y);
                // The step direction mixes the radial unit vector, weighted dHelRad(u), with the
                // cylinder normal, weighted sqrt(1 - dHelRad^2). The result is a unit vector only
                // while |dHelRad| <= 1; beyond that the root is NaN.
                k1 = k1.LinComb(kk1z, Math.Sqrt(1 - kk1z * kk1z), nZylinder(k2.x, k2.y));

                k3 = k2 + k1 * (stepSize / 2);
                tIn += stepSize / 2;

                // direction at the midpoint
                kk1z = dHelRad(tIn);

                k1 = nRadial(k3.x, k3.y);
                k1 = k1.LinComb(kk1z, Math.Sqrt(1 - kk1z * kk1z), nZylinder(k3.x, k3.y));

                k2 = k2 + k1 * stepSize;

                tIn += stepSize / 2;
            }

            return new Vector3D(k2);
        }

        // the purpose of this method is to find the point values used by the surface parametrization function whenever possible
        private void createCurveArray()
        {
            double tIni = Umin;

            // The first stored point is reached by integrating from u = 0, where the curve starts
            // at (helRad(0), 0, 0), back to Umin. It uses a finer subdivision because this span
            // can be long.
            TransversCurve[0] = midpointODEstep(0, tIni, startPoint, 32);

            double tval;

            for (int j = 1; j < tr; j++)
            {
                tval = tIni + (j - 1) * DU;
                // Each stored point is integrated from the previous one. An error at one point
                // therefore carries into every later one, and the array must be filled in
                // increasing j.
                TransversCurve[j] = midpointODEstep(tval, tval + DU, TransversCurve[j - 1], 8);
            }

            needsNewArray = false;
        }
        
        protected override void ManageInputs()
        {
            U = this.AddInput("U", ValriLixTypes.Scalar, UpdateMethod.Always);
            V = this.AddInput("V", ValriLixTypes.Scalar, UpdateMethod.Always);
            aa = this.AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            hh = this.AddInput("HH", ValriLixTypes.Scalar, UpdateMethod.ByController);
            umin = this.AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            umax = this.AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            ucount = this.AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            this.AddOutput(ValriLixTypes.Vector);
        }
        
        public override void Update()
        {
            // limit |HH| to |AA|
            AA = aa.GetValueAsDouble();
            double temp = hh.GetValueAsDouble();
            // HH is divided by max(1, |HH/AA|), which clamps |HH| to |AA| and keeps the sign. For
            // example, AA = 2 and HH = 5 give HH = 2. AA = 0 makes the ratio infinite and HH
            // becomes 0 or NaN.
            HH = temp / Math.Max(1, Math.Abs(temp/AA));

            Umax = umax.GetValueAsDouble();
            Umin = umin.GetValueAsDouble();

            Ucount = Math.Max(1, (int)ucount.GetValueAsDouble());
            double theHCCCurveMaxT;

            theHCCCurveMaxT = findUmax();

            // An end of the requested range beyond the curve limit is moved to the limit, Umax to
            // limit and Umin to -limit; an end within [-limit, limit] is kept.
            if (Umax > theHCCCurveMaxT)
            {
                Umax = theHCCCurveMaxT;
            }
            if (Umin < -theHCCCurveMaxT)
            {
                Umin = -theHCCCurveMaxT;
            }

            double radValueAt0 = helRad(0);
            // number of stored points of the transverse curve
            tr = Ucount * 6;

            // u-distance between two stored points
            DU = (Umax - Umin) / (tr - 1);

            // determining the transverse curve, which is what user should have direct control over.

            startPoint = new Vector3D(radValueAt0, 0, 0);

            TransversCurve = new Vector3D[tr];

            createCurveArray();
        }

        public override Vector3D VectorOutput()
        {
            double u, v;
            // The inputs are scaled by pi, so an input of 1 means u or v = pi.
            u = Math.PI * U.GetValueAsDouble();
            v = Math.PI * V.GetValueAsDouble();
            return this.surfacePoint(u, v);
        }

        public ConstCurvOneHelicoids() {
            needsNewArray = true;
            in2ndMorph = false;
        }
    }

}
