/*
 * Builds a minimal surface from scalar inputs and returns one 3D vector chosen by three 1-based
 * indices. Update reads the point counts and parameters, creates a new Skew_K_noid_Minimal and
 * runs it, and VectorOutput reads its Result, so Update must run first. The surface class maps
 * each (u, v) to a complex domain point through an exponential, a rational map, a Mobius step and
 * an ex-th root. It defines the Gauss map and HPrime as rational functions of z^ex. RedoConstants
 * derives the constants those functions need, and CreateData replicates the computed patch by
 * reflections and rotations.
 */
using ValrilixCSharp;
using ValrilixMath;
using System;

using WeierstrassMinimalSurface;

namespace Skew_K_noid
{


    public class Skew_K_noid : Controller
    {
        //vars
        protected double aa;
        /// <summary>
        /// Replaced by a fresh instance on every Update, so no state carries over between runs.
        /// </summary>
        private Skew_K_noid_Minimal MS;
        Input Index1, Index2, Index3, Ucount, Vcount, Umin, AFP, AA, Exponent;


        protected override void ManageInputs()
        {
            //Values for the indices
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);

            //Numerical values
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Exponent = AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            //There is only one unique vector 3d in the entire computations, no need to specify  more
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            // Point counts become patch counts: n grid points span n - 1 patches.
            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            // Example: UCount 11 gives 10 patches; the cast truncates a fractional count.
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;

            MS = new Skew_K_noid_Minimal(uPatchCount, vPatchCount);

            MS.Umin = Umin.GetValueAsDouble();
            MS.aa = AA.GetValueAsDouble();
            // Truncated to int, so 2.7 becomes 2; it is the rotational order used throughout the
            // surface class.
            MS.exponent = (int)Exponent.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.Run();

        }

        /// <summary>
        /// Inputs are 1-based, so Index1 = 1 selects row 0.
        /// </summary>
        public override Vector3D VectorOutput()
        {
            //Vector3D(Index1/Row (U), Index2/Column (V))
            return MS.Result((int)Index1.GetValueAsDouble() - 1,
                                          (int)Index2.GetValueAsDouble() - 1,
                                          (int)Index3.GetValueAsDouble() - 1);
        }
    }

    class Skew_K_noid_Minimal : MinimalSurface
    {
        internal double aa;
        internal int exponent;
        int ex, j0;
        double AA, rex, re_e, r1, mob;
        public Skew_K_noid_Minimal(int uPatchCount, int vPatchCount) : base(uPatchCount, vPatchCount)
        {
            // Umax = 0 makes r = e^u at most 1 when Umin is negative, and v spans the right half
            // of the circle.
            Umax = 0.0;
            Vmin = -Math.PI / 2;
            Vmax = Math.PI / 2;
            canShowConjugateSurface = true;
        }

        protected override void CreateData()
        {
            base.CreateData();

            //Discard the default transforms since we are making a different surface here
            DiscardGridTransforms();
            //Declare the array of transforms, to mirror the 3D-grid
            TransformMatrix[] TMatrix = new TransformMatrix[ex * 4];
            TMatrix[0] = new TransformMatrix();
            if (flag0)
            {
                TMatrix[1] = new TransformMatrix().Scale(1, -1, 1);
                AddGridTransform(TMatrix[1]);
            }
            else if (flag05)
            {
                TMatrix[1] = new TransformMatrix().Scale(-1, 1, -1).Reverse();
                AddGridTransform(TMatrix[1]);
            }
            if (flag0 || flag05)
            {
                for (int i = 1; i < ex; i++)
                {
                    // Each entry rotates its predecessor two slots back, so entry 2i is turned i
                    // steps of 360/ex.
                    TMatrix[2 * i] = new TransformMatrix(TMatrix[2 * i - 2]).RotateZ(360.0 / ex);
                    AddGridTransform(TMatrix[2 * i]);
                    TMatrix[2 * i + 1] = new TransformMatrix(TMatrix[2 * i - 1]).RotateZ(360.0 / ex);
                    AddGridTransform(TMatrix[2 * i + 1]);
                }
            }
            if (flag0)
            {
                for (int i = 0; i < 2 * ex; i++)
                {
                    TMatrix[2 * ex + i] = new TransformMatrix(TMatrix[i]).Scale(1, 1, -1);
                    AddGridTransform(TMatrix[2 * ex + i]);
                }
            }
        }

        protected override Complex DomainGrid(double u, double v)
        {
            Complex W, C, D; double r;

            r = Math.Exp(u);
            W = new Complex(r * Math.Cos(v), r * Math.Sin(v));
            C = new Complex(-W.re + 1, -W.im);
            // C = 1 - W and D = -i(W + 1), so C / D = i(1 - W)/(1 + W). This sends the unit circle
            // to the real axis and W = 0 to i.
            D = new Complex(W.im, -W.re - 1);

            //This change makes the Jorge-Meeks code work
            C /= D;
            C = C.mobius1_1(mob);
            W = C.logNearer(I_C);
            // Scaling the logarithm by 1/ex and exponentiating takes an ex-th root.
            W *= 1 / (double)ex;
            return W.Exponential();
        }

        protected void zeroIndex()
        {
            double val;
            double m = 10.0;
            // Keeps the last column with the smallest modulus at u = Umax, since ties use <=. If
            // every modulus exceeds 10, j0 is left unchanged.
            for (int i = 0; i < Vcount; i++)
            {
                val = DomainGrid(Umax, Vmin + i * dv).r();
                if (val <= m)
                {
                    m = val;
                    j0 = i;
                }
            }
            return;
        }

        protected override Complex Gauss(Complex z)
        {
            Complex num, zeta, den;
            zeta = z.integerPower(ex - 1);
            num = z * zeta;
            den = num * -rex;
            den.re += 1;
            num.re -= rex;
            // Result is z^(ex-1)(z^ex - rex)/(1 - rex z^ex).
            num = zeta * num / den;
            return num;
        }

        protected override Complex HPrime(Complex z)
        {
            Complex zew, deno, numer, zeta;

            zeta = z.integerPower(ex - 1);
            zew = z * zeta;

            deno = zew * zew;
            deno.re += 1;
            // numer must be formed before deno is changed below. It equals z^ex - re_e(z^2ex + 1)
            // before the multiplication by z^(ex-1).
            numer = deno * -re_e + zew;

            numer *= zeta;
            deno.re -= 4 * re_e * zew.re;
            deno.im -= 4 * re_e * zew.im;
            deno *= deno;
            deno *= r1;
            // Denominator is r1(z^2ex - 4 re_e z^ex + 1)^2.
            return numer / deno;
        }

        protected override void RedoConstants()
        {
            base.RedoConstants();
            AA = Math.Sqrt(aa);
            ex = exponent;
            rex = Math.Pow(AA, ex);           //AA**ex in Fortran
            // re_e is at most 1/2 because rex^2 + 1 >= 2 rex, so a = 2 re_e stays within [0, 1]
            // and b is real.
            re_e = rex / (rex * rex + 1);
            r1 = 1 / (1 - AA * AA * AA * AA) * Math.Sqrt(2.0 / ex);
            /*These 3 lines are for making new constant 'mob'
			  *They are need for constructing a mobius transformation
			  *that transforms the image of DomainGrid to the unit disc in
			  *the w-plane. The resulting transformation gurantees 1-1 correspondence
			  *of parameter space to the G-surface. 
              * z-space -> DomainGird -> Reverse Mobius -> unit-disc -> log
			  */
            double a = 2.0 * re_e;
            double b = Math.Sqrt(1 - a * a);
            // Example: aa = 0.25, ex = 2 gives AA = 0.5, rex = 0.25, re_e ≈ 0.2353, a ≈ 0.4706, b
            // ≈ 0.8824 and mob ≈ 0.3333.
            mob = Math.Sqrt((1 - b) / (1 - a) / 2.0);

            // Must follow the constants because DomainGrid depends on mob and ex.
            zeroIndex();
        }

        protected override ComplexVector3D GetCenter()
        {
            ComplexVector3D center = new ComplexVector3D(HelperArray[Ucount - 1, j0]);
            // Starts at the grid value in the last U row and column j0, adds one integration step
            // to del, and then takes z from column 0.
            center += ComplexVectorOneStepIntegrator(DomainGrid(Umax, Vmin + j0 * dv), del);
            center.z = new Complex(HelperArray[Ucount - 1, 0].z);
            return center;
        }

        protected override Vector3D SurfacePoint(double u, double v)
        {
            int i = (int)Math.Floor(0.25 + (u - Umin) / du);
            // Snaps to a grid index with a 0.25 margin. An offset of 2.8 patches gives 3, while
            // 2.7 gives 2.
            int j = (int)Math.Floor(0.25 + (v - Vmin) / dv);
            ComplexVector3D r = (HelperArray[i, j] +
                                 ComplexVectorOneStepIntegrator(DomainGrid(Umin + i * du, Vmin + j * dv),
                                                                DomainGrid(u, v)));
            // x = r.y - r.x and y = i(r.y + r.x) come from the integrated components, and z is
            // kept.
            ComplexVector3D d = new ComplexVector3D(r.y - r.x, (r.y + r.x) * I_C, r.z);
            // On the last U row, columns in the same block of six as j0 have x and y forced to
            // zero.
            if (i == Ucount - 1 && Math.Floor((double)j / 6) == Math.Floor((double)j0 / 6))
                d = new ComplexVector3D(ZERO_C, ZERO_C, d.z);

            // A nonzero AFP mixes real and imaginary parts by that angle; AFP = π/2 returns the
            // imaginary part alone.
            if (AFP == 0)
                return d.re();
            else
                return (d.re() * Math.Cos(AFP) + d.im() * Math.Sin(AFP));

        }

        public void createIntegrationGrid()
        {
            double u = Umin;
            double v = Vmin;
        }


    }

}
