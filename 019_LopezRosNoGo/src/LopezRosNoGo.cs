using System;
using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace LopezRosNoGo
{

	public partial class LopezRosNoGo : Controller
	{
        Input Index1, Index2, Index3, Umin, Umax, Ucount, Vcount, AFP, lrp, pos;
        LopezRosNoGo_Minimal MS;

       

        /// <summary>
        /// Only the three index inputs are read per point (Always); every shape and grid input is
        /// ByController, so changing any of them rebuilds the grid.
        /// </summary>
        override protected void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umax = AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            lrp = AddInput("LRP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            pos = AddInput("Pos", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        override protected void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }


        public override void Update()
        {
            int uPatchCount, vPatchCount;
            // Counts are point counts and the base class takes patch counts, so UCount 11 gives 10
            // patches. A count of 0 gives -1.
            uPatchCount = ((int)Ucount.GetValueAsDouble()) - 1;
            vPatchCount = ((int)Vcount.GetValueAsDouble()) - 1;

            // The surface is rebuilt on every Update, so constants and HelperArray always match
            // the current inputs.
            MS = new LopezRosNoGo_Minimal(uPatchCount, vPatchCount);
            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = Umax.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.lrp = lrp.GetValueAsDouble();
            MS.pos = pos.GetValueAsDouble();

            MS.Run();
        }



        public override Vector3D VectorOutput()
        {
            // Indices arrive 1-based and are shifted to 0-based. Index 1 reaches element 0.
            return MS.Result(((int)Index1.GetValueAsDouble()) - 1,
                             ((int)Index2.GetValueAsDouble()) - 1,
                             ((int)Index3.GetValueAsDouble()) - 1);
        }

    }


    class LopezRosNoGo_Minimal : MinimalSurface
    {
        internal double lrp, pos;
        bool in2ndMorph;
        double POS, r1, LRP;

        public LopezRosNoGo_Minimal(int upatchcount, int vpatchcount)
           : base(upatchcount, vpatchcount)
        {
            // Set basic domain settings
            in2ndMorph = false;
            
            // The ends stop short of ±1 because at u = 0 and v = ±1 the value inside the square
            // root in DomainGrid is exactly zero, the branch point.
            Vmin = -0.9999;
            Vmax = 0.9999;
            wantsToSeeDomain = false;
            canShowConjugateSurface = false;
        }

        // Create data but with modifications
        protected override void CreateData()
        {
            base.CreateData();
            DiscardGridTransforms();
            TransformMatrix transform = new TransformMatrix();

            // viewing the domain of the surface isn't required
            if (!wantsToSeeDomain)
            {
                if (flag0)
                {
                    // Scale(-1, 1, -1) mirrors x and z together. Without flag0 the identity
                    // transform is added.
                    transform = new TransformMatrix().Scale(-1.0, 1.0, -1.0).Reverse();
                }

                // Add transform to grid
                AddGridTransform(transform);
            }
        }

        // Redefine domain grid for the LopezRos surface
        protected override Complex DomainGrid(double u, double v)
        {
            // Calculate the LopezRos-specific domain transformation
            Complex temp, sqrtGrid, result;
            // u*|u| keeps the sign of u, so the grid stays symmetric about u = 0 while growing
            // faster than exp(u).
            double exp = Math.Exp(u * Math.Abs(u));
            double trig = Math.PI * Math.Sin(v * Math.PI / 2.0);
            temp = new Complex(exp * Math.Cos(trig) + 1.0, exp * Math.Sin(trig));

            // Apply square root (nearer to 1)
            sqrtGrid = temp.squareRootNearer(ONE_C);

            // Scale by pos parameter
            result = sqrtGrid * POS;
            return result;
        }

        protected double closingLRP(double p)
        {
            // The root is real only where ((3p²-2)p²)-1 > 0. At p = 1 it is 0, so the result is
            // infinite. For p = e it is about 148, giving about 0.082.
            return 1.0 / Math.Sqrt(((3.0 * p * p - 2.0) * p * p) - 1.0);
        }

        // Redefine Gauss map for LopezRos surface
        protected override Complex Gauss(Complex z)
        {
            Complex result = z * z;
            result.re = LRP * (result.re - 1.0);
            result.im = LRP * result.im;
            return result;
        }

        // Redefine HPrime function for LopezRos surface
        protected override Complex HPrime(Complex z)
        {
            Complex result = z * z;
            // The denominator is zero where z² = POS², that is at z = ±POS.
            result.re = r1 * (result.re - POS * POS);
            result.im = r1 * result.im;
            result *= result;
            return Gauss(z) / result;
        }

        // Reset constants with surface-specific calculations
        protected override void RedoConstants()
        {
            base.RedoConstants();

            // POS = exp((pos/10)²) is always at least 1. For pos = 10, POS = e ≈ 2.718 and r1 =
            // √0.8 ≈ 0.894. When pos = 0, POS = 1 and r1 is infinite. A negative pos makes r1 NaN.
            POS = pos / 10.0;
            POS = Math.Exp(POS * POS);
            r1 = Math.Sqrt(8.0 / pos);

            double lrprops = closingLRP(POS);
            LRP = lrp;

            // The LRP input is used only in the second morph. Otherwise LRP is fixed by
            // closingLRP(POS).
            if (!in2ndMorph)
            {
                LRP = lrprops;
            }
            else
            {
                r1 = r1 * Math.Sqrt(pos / 3.5) * 1.1;
            }
        }


        // Redefine center calculation
        protected override ComplexVector3D GetCenter()
        {
            // This surface has a different center than most,
            // so the center of the domain grid is calculated differently.
            if (wantsToSeeDomain)
            {
                int i = (int)Math.Floor((Ucount - 1.0) / 2.0);
                int j = (int)Math.Floor((Vcount - 1.0) / 2.0);
                return new ComplexVector3D(HelperArray[i, j]);
            }
            else
            {
                // The centre is the midpoint of the two end points of the last u column.
                ComplexVector3D end = new ComplexVector3D(HelperArray[Ucount - 1, Vcount - 1]);
                return (end + HelperArray[Ucount - 1, 0]) * 0.5;
            }
        }

        // Redefine surface point calculation
        protected override Vector3D SurfacePoint(double u, double v)
        {
            ComplexVector3D g1;
            // The 0.25 offset keeps values that land just below a grid line through rounding in
            // the cell they belong to. u = Umax gives index Ucount-1, so HelperArray must have
            // that row.
            int index1 = (int)Math.Floor(0.25 + (u - Umin) / du);
            int index2 = (int)Math.Floor(0.25 + (v - Vmin) / dv);

            // Step 1: Calculate the current domain grid
            Complex DomGrd = DomainGrid(u, v);

            // Step 2: Calculate the ComplexVector3D that's at the nearest point
            //         below and left of this surface point
            ComplexVector3D belowLeftPt = HelperArray[index1, index2] +
                ComplexVectorOneStepIntegrator(DomainGrid(Umin + index1 * du, Vmin + index2 * dv), DomGrd);

            // Step 3: Convert the ComplexVector3D to minimal coords and store in g1
            g1 = HelperToMinimal(belowLeftPt);

            // Step 4: Points close to the origin of the domain are placed
            //         on a flat circular disk.
            if (DomGrd.r() < 1.01 * distFrom0 && !wantsToSeeDomain)
            {
                // We're in the flat circular region
                g1.x = new Complex(ZERO_C);
                // Inside 1.01·distFrom0, x and z are flattened to zero, and y comes from column 0
                // of the same v row.
                g1.z = new Complex(ZERO_C);

                // use the grid values to find "radius" of circular surface
                g1.y = (HelperArray[0, index2].y + HelperArray[0, index2].x) * I_C; // pure imaginary
            }

            // Step 5: Now let's decide what to return

            if (wantsToSeeDomain)
            {
                return new Vector3D(g1.z.re, g1.z.im, 0.0);
            }

            // When AFP is 0 the general formula gives the same result, because cos 0 = 1 and sin 0
            // = 0. This branch only skips the trig.
            if (AFP == 0.0)
            {
                // We are at the original surface, rotation angle = 0.0
                return g1.re();
            }
            else
            {
                // Rotation turned on.. combine real and imaginary parts by the angle
                return g1.re() * Math.Cos(AFP) + g1.im() * Math.Sin(AFP);
            }
        }

    }
}
