using System;

using ValrilixMath;
using ValrilixCSharp;

using MinSurf = WeierstrassMinimalSurface.MinimalSurface;

namespace Scherk_Weierstrass
{
    public class Scherk_Weierstrass : Controller
    {
        Input Index1, Index2, Index3, Umin, Ucount, Vcount, Copies, AFP, AA, Exponent;
        Scherk_Weierstrass_Minimal MS;
        /// <summary>
        /// Manage Inputs
        /// Input names and update status must be specified
        /// </summary>
        protected override void ManageInputs()
        {
            // Only Update rebuilds the surface, so changing an index input just re-reads
            // VectorOutput from the last computed grid. All the other inputs change geometry and
            // wait for the next update.
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Exponent = AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        /// <summary>
        /// Manage Outputs
        /// Output type must be specified
        /// </summary>
        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        /// <summary>
        /// Implement the update method. The single output is a 3D list with depth indexes
        /// </summary>
        public override void Update()
        {
            // Counts are grid points, and the base class takes patch counts. A UCount of 10 gives
            // 9 patches.
            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;

            MS = new Scherk_Weierstrass_Minimal(uPatchCount, vPatchCount);

            MS.Copies = (int)Copies.GetValueAsDouble();
            MS.Umin = Umin.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.aa = AA.GetValueAsDouble();
            MS.exponent = (int)Exponent.GetValueAsDouble();
            MS.Run();
        }

        /// <summary>
        /// Implement VectorOutput to take the output arguments and return an output Vector3D
        /// Output should be one-based but automatically converted to zero-based
        /// </summary>
        public override Vector3D VectorOutput()
        {
            // Indices arrive one-based, so an index of 1 reads element 0. An index of 0 would
            // become -1.
            return MS.Result((int) Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
        }
    }

    class Scherk_Weierstrass_Minimal : MinSurf
    {
        internal double aa;
        internal int exponent;
        int ex, j0;
        double AA, rex, re_e, mob, r1;
        public Scherk_Weierstrass_Minimal(int upatchCount, int vPatchCount)
            : base(upatchCount, vPatchCount)
        {
            Umax = 0.0;

            Vmax = Math.PI / 2.0;
            Vmin = -Math.PI / 2.0;

            wantsToSeeDomain = false;

            iFirstInHelper = false;

            canShowConjugateSurface = true;
        }

        protected override void CreateData()
        {
            base.CreateData();

            DiscardGridTransforms();
            TransformMatrix[] T;
            if ((flag0 || flag05) && !wantsToSeeDomain)
            {
                // There are 8 * ex slots: 2 * ex for the upper half-structure and its rotations, 2
                // * ex for its mirror below z=0, and 4 * ex more for the second copy.
                T = new TransformMatrix[ex * 8];			// 4 * ex transforms of the half Scherk structure above plane z=0
                                                            // followed by 4 * ex transforms of the half Scherk structure below plane z=0
                T[0] = new TransformMatrix();	// no transform
                if (flag0)
                {
                    T[1] = new TransformMatrix().Scale(1.0, -1.0, 1.0);		// im{h} = 0, so surface reflected accross the z=0 plane to be below it
                    AddGridTransform(T[1]);
                }
                else if (flag05)
                {
                    T[1] = new TransformMatrix().Scale(-1.0, 1.0, -1.0).Reverse();		// im{h} =pi, so surface reflected accross the z=0 plane and 
                    AddGridTransform(T[1]);					// rotated 180 degrees about a scaled x axis parallel to maximum curves
                }
                for (int i = 1; i < ex; i++)    // repeated rotations of the first half-Scherk structure and its reflection
                {
                    // Each slot copies the transform two slots back and adds one more step of
                    // 360/ex degrees, so slot 2i holds a total turn of i * 360/ex.
                    T[2 * i] = new TransformMatrix(T[(2 * i) - 2]).RotateZ((360d) / ex);
                    AddGridTransform(T[2 * i]);
                    T[2 * i + 1] = new TransformMatrix(T[(2 * i) - 1]).RotateZ((360d) / ex);
                    AddGridTransform(T[2 * i + 1]);
                }
                if (flag0)
                {
                    for (int i = 0; i < 2 * ex; i++)    // Reflect everything across the z=0 plane 
                    {
                        T[2 * ex + i] = new TransformMatrix(T[i]).Scale(1.0, 1.0, -1.0);
                        AddGridTransform(T[2 * ex + i]);
                    }
                }
                if (flag05)
                {
                    for (int i = 0; i < 2 * ex; i++) // Reflect everything across the z=0 plane, rotate 180 about the x axis
                    {                                // and translate by -(0,0,2pi/zeroindex * i_C)
                        // The translation uses twice the imaginary half-period, so the lower layer
                        // is shifted by one full period.
                        T[2 * ex + i] = new TransformMatrix(T[i]).Scale(-1.0, -1.0, 1.0).Reverse().Translate(halfPeriod.im() * 2.0);
                        AddGridTransform(T[2 * ex + i]);
                    }
                }
                if (Copies == 2)
                {
                    if (flag0)
                    {
                        for (int i = 0; i < 4 * ex; i++) // Translate everything by +(2pi/zeroindex, 0)
                        {
                            T[4 * ex + i] = new TransformMatrix(T[i]);
                            AddGridTransform(T[4 * ex + i].Translate(halfPeriod.re() * 2.0));
                        }
                    }
                    if (flag05)
                    {
                        // This tests whether ex is even. Only then does a 180 degree turn map the
                        // structure onto itself, so odd ex uses the ±720/ex rotations below
                        // instead.
                        if (ex / 2d - Math.Floor(ex / 2d) == 0)
                        {
                            for (int i = 0; i < 4 * ex; i++) // Rotate everything 180 about the z axis and translate by -(0,2pi/zeroindex * i_C)
                            {                                 
                                T[4 * ex + i] = new TransformMatrix(T[i]).RotateZ(180.0);
                                AddGridTransform(T[4 * ex + i].Translate(halfPeriod.im() * -2.0));
                            }
                        }
                        else
                        {
                            // The step is 2 because each pass fills a slot pair: one rotated
                            // forward and one rotated backward, both taken from the lower half.
                            for (int i = 0; i < 4 * ex; i = i + 2) // Add 4 more structures rotated 360/(2*zeroindex) accross plane z=0
                            {
                                T[4 * ex + i] = new TransformMatrix(T[i + (2 * ex)]).RotateZ(720.0 / ex);
                                AddGridTransform(T[4 * ex + i]);
                                T[4 * ex + i + 1] = new TransformMatrix(T[i + 1 + (2 * ex)]).RotateZ(-720.0 / ex);
                                AddGridTransform(T[4 * ex + i + 1]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Map (u,v)->z and conformally map the z plane to an annulus 
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        protected override Complex DomainGrid(double u, double v)
        {
            Complex z, z0 = new Complex(), z1 = new Complex();
            double r = Math.Exp(u);
            z = new Complex(r * Math.Cos(v), r * Math.Sin(v));
            z1 = new Complex(-z.re + 1, -z.im);
            z0 = new Complex(z.im, -z.re - 1);
            z1 = z1 / z0;
            z1 = z1.mobius1_1(mob);
            // A point this close to the Mobius zero has no usable logarithm, so its real part is
            // pinned to the same -7 floor used below.
            if (z1.r() < 1e-6) z.re = -7;
            else z = z1.logNearer(I1_C);
            // The floor keeps exp(z/ex) from collapsing to 0 near the puncture.
            z.re = Math.Max(z.re, -7.0);
            // Dividing the log by ex before the exponential takes an ex-th root. This maps the
            // domain onto one of ex sectors.
            z *= (1.0 / ex);
            z = z.Exponential();
            return z;
        }

        protected void zeroIndex()
        {
            double a;
            double amin = 10;
            Complex dz;
            for (int j = 0; j < Vcount; j++)
            {
                dz = DomainGrid(Umax, Vmin + j * dv);
                a = dz.r();
                // The loop keeps the point on the real axis (imaginary part under 1e-5) with the
                // smallest modulus. Because the test is <=, ties go to the larger j. If no point
                // qualifies, j0 keeps its earlier value.
                if ((a <= amin) && (Math.Abs(dz.im) < 0.00001))
                {
                    amin = a;
                    j0 = j;
                }
            }
        }

        protected override Complex Gauss(Complex z)
        {
            return new Complex(z.integerPower(ex - 1));
        }

        protected override Complex HPrime(Complex z)
        {
            Complex z1 = z.integerPower(ex);
            Complex z2 = (z1 - 4d * re_e);
            z2 *= z1;
            z2.re = z2.re + 1.0;
            z2 = Gauss(z) / z2;
            z2 *= r1;
            return z2;
        }

        protected override void RedoConstants()  // X(c) = 2 * c^n_e / (c^2n_e + 1)
        {
            base.RedoConstants();
            AA = Math.Sqrt(Math.Abs(aa));		// scalings in both x and y directions

            ex = exponent;
            rex = 1.0;

            // This computes rex = AA^ex. For ex <= 0 the loop does not run and rex stays 1.
            for (int i = 1; i < ex + 1; i++)
            {
                rex *= AA;
            }
            // For example, aa = 0.25 and ex = 2 give AA = 0.5, rex = 0.25, and re_e = 0.25 /
            // 1.0625 ≈ 0.235.
            re_e = rex / (rex * rex + 1);	// for mobius maps from grid
            double re = 2.0 * re_e;
            // re = 2x/(x^2+1) never exceeds 1 for x >= 0, so the square root is of a non-negative
            // number. With the numbers above, re ≈ 0.47 and im ≈ 0.88.
            double im = Math.Sqrt(1 - re * re);		// set by re = 2.0 * rex / (rex * rex + 1);, real part
            mob = Math.Sqrt((1 - im) / (1 - re) / 2.0);	// for mobius maps from grid
            r1 = 1.3 * Math.Sqrt(ex / 2.0) * Math.Exp((2.0 / ex) * Math.Log(1.0 - AA * AA * AA * AA)); // eliminates branch cut; forces same period in x and y
            // This must run after mob and ex are set, because it calls DomainGrid, which uses
            // both.
            zeroIndex();

        }

        protected override ComplexVector3D GetCenter()   // Get the value of z at the 0 index on the grid; subtract vector (0,0,z(0)(-uMin))
        {                                                   // from all values on the grid to move the z(0) to the origin
            Complex z = DomainGrid(Umax, Vmin + j0 * dv);
            Complex h = new Complex(0.005, 0.00);
            ComplexVector3D val = new ComplexVector3D(HelperArray[Ucount - 1, j0]);
            val += ComplexVectorIntegrator(z, h, ex);
            // The two legs go from h to ih and then from ih to -h. Half their sum is added to the
            // end-of-row value.
            ComplexVector3D val2 = ComplexVectorIntegrator(h, h * I_C, ex);
            val2 += ComplexVectorIntegrator(h * I_C, h * -1.0, ex);
            val += val2 * 0.5; 
            if (wantsToSeeDomain)
            {
                // val is unchanged
            }
            else val.z = new Complex(HelperArray[Ucount - 1, 0].z);
            return val;
        }

        protected override void ComputeHalfPeriod()
        {
            halfPeriod = new ComplexVector3D(HelperArray[Ucount - 1, 0]);
            ComplexVector3D farEnd = new ComplexVector3D(HelperArray[Ucount - 1, Vcount - 1]);
            // These mix x and y as y-x and i(y+x), the same combination SurfacePoint applies before
            // output.
            halfPeriod = new ComplexVector3D((halfPeriod.y - halfPeriod.x),
                                        (halfPeriod.y + halfPeriod.x) * I_C,
                                        halfPeriod.z * 2.0);
            farEnd = new ComplexVector3D(farEnd.y - farEnd.x,
                                (farEnd.y + farEnd.x) * I_C,
                                farEnd.z * 2.0);
            halfPeriod.x.re = 0;
            halfPeriod.y.re = 0;
            // The real z period is the difference between the first and last columns. It is halved
            // because the stored value is a half-period.
            halfPeriod.z.re = (halfPeriod.z.re - farEnd.z.re) / 2.0;	// Period is twice the half-period
        }

        protected override Vector3D SurfacePoint(double u, double v)
        {													// find the representative value in the helper array 												
            // Adding 0.25 before the floor means a u just below a grid point, from rounding error,
            // still lands on that point's index. It does not fall to the one before.
            int i1 = (int)Math.Floor(0.25 + (u - Umin) / du); // of u, v by computing how close u and v are to the nearest grid point
            int j1 = (int)Math.Floor(0.25 + (v - Vmin) / dv);		// (u,v) point is determined arithmetically
            ComplexVector3D result = HelperArray[i1, j1]                 // value of HelperArray at [i1, j1]
                                    + ComplexVectorOneStepIntegrator(   // integral from grid point Umin + i1 * du, Vmin + j1 * dv to u, v
                                        DomainGrid(Umin + i1 * du, Vmin + j1 * dv),
                                        DomainGrid(u, v));

            ComplexVector3D minimalPoint = new ComplexVector3D(result.y - result.x, (result.y + result.x) * I_C, result.z);
            // On the last row, points whose j falls in the same block of 6 as j0 keep only z.
            // Dividing by 6.00 forces floating division before the floor.
            if ((i1 == Ucount - 1) && (Math.Floor(j1 / 6.00) == Math.Floor(j0 / 6.00)))     // if i1 is the last row and j1 lies in the same block of 6 as j0 then
                minimalPoint = new ComplexVector3D(ZERO_C, ZERO_C, minimalPoint.z);             // zero the real and imaginary parts of these values
														    // in order to smooth the surfaces where Im(h) = le, gt (multiples of pi)
            if (AFP == 0) 
            {
                if (wantsToSeeDomain) return new Vector3D(minimalPoint.z.re, minimalPoint.z.im, 0.0);
                else return minimalPoint.re();
            }
            else
            {
                // This is the associate-family blend: AFP is an angle in radians. AFP = 0 gives
                // the real surface and π/2 gives the conjugate surface.
                return (minimalPoint.re() * Math.Cos(AFP) + minimalPoint.im() * Math.Sin(AFP));
            }
        }
    }
}
