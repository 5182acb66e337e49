/*
 * Builds a minimal surface from Weierstrass data and passes its points to a host controller. On
 * each Update the controller reads the grid counts, the copy count and the aa, bb and AFP
 * parameters, then builds and runs a new SchoenCLPsurface_Minimal. VectorOutput afterwards reads
 * one computed point by index. The surface class maps a (u, v) grid into the unit disk and uses
 * the Gauss map z with the height factor 1/(z·mu(z)). After the base data is built, it adds
 * symmetry transforms that use two doubled surface points as translations, giving copies of the
 * patch.
 */
using System;
using WeierstrassMinimalSurface;
using ValrilixCSharp;
using ValrilixMath;
using static System.Math;

namespace SchoenCLPsurface
{
    public class SchoenCLPsurface : Controller
    {
        /// <summary>
        /// Index1 to Index3 choose one result point with 1-based indices. The other inputs take
        /// effect only when Update rebuilds the surface.
        /// </summary>
        Input Index1, Index2, Index3, Ucount, Vcount, Copies, AFP, AA, BB;
        SchoenCLPsurface_Minimal MS;
        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            BB = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            // The counts are reduced by one to give patch counts, so UCount 21 gives 20 u patches.
            int nu = (int)Ucount.GetValueAsDouble() - 1;
            int nv = (int)Vcount.GetValueAsDouble() - 1;

            // A new surface is built on every Update, and MS stays null until the first Update
            // runs, so VectorOutput needs Update to have run first.
            MS = new SchoenCLPsurface_Minimal(nu, nv);
            MS.Copies = (int)Copies.GetValueAsDouble();

            MS.AFP = AFP.GetValueAsDouble();
            MS.aa = AA.GetValueAsDouble();
            MS.bb = BB.GetValueAsDouble();

            MS.Run();
        }

        public override Vector3D VectorOutput()
        {
            // Subtracting 1 turns each 1-based Index input into the 0-based index that Result
            // takes.
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
        }

    }

    internal class SchoenCLPsurface_Minimal : MinimalSurface
    {
        internal double aa, bb;
        double alpha, beta, c2a, c2b, coeff, coecc, scale;
        Complex ccff;
        Vector3D surf_1, surf_2;
        public SchoenCLPsurface_Minimal(int uPatchCount, int vPatchCount)
            : base(uPatchCount, vPatchCount)
        {
            // With u at most 0.999, the radius sin(pi/2·u) stays just inside the unit circle,
            // where mu has its zeros; v covers both halves of the domain.
            Umin = 0.005;
            Umax = 0.999;
            Vmin = -1.0;
            Vmax = 1.0;
            iFirstInHelper = false;
            wantsToSeeDomain = false;
            canShowConjugateSurface = true;
        }
        protected override void CreateData()
        {
            // computePeriodData needs the base data because it samples surface points, and it must
            // run before the transforms below read surf_1 and surf_2.
            base.CreateData();
            computePeriodData();
            DiscardGridTransforms();
            TransformMatrix[] ownTMatrix = new TransformMatrix[64];

            ownTMatrix[0] = new TransformMatrix();                  // Identity
            TransformMatrix half_period_map;

            if (!wantsToSeeDomain)
            {
                // here to define the two 180 degree rotations xo1 = (0,0) and xo2 = (0,pi) 
                ownTMatrix[1] = new TransformMatrix().Scale(-1, -1, 1);         // Reflection map at Wo1 z 
                AddGridTransform(ownTMatrix[1]);

                for (int i = 0; i < 2; i++)
                {
                    // Entries 2 and 3 take entries 0 and 1, reflect them through the origin,
                    // reverse them and shift them by surf_1.
                    ownTMatrix[2 + i] = new TransformMatrix(ownTMatrix[i]).Scale(-1, -1, -1).Reverse().Translate(surf_1);
                    AddGridTransform(ownTMatrix[2 + i]);
                }

                if (flag0 || flag05)
                { // now add rotations when surface has a one-dimensional period
                    // This is a 180-degree turn about the z axis, shifted horizontally by surf_1;
                    // applying it to entries 0..3 fills entries 4..7.
                    half_period_map = new TransformMatrix().Scale(-1, -1, 1).Reverse().Translate(surf_1.x, surf_1.y, 0);
                    for (int i = 0; i < 4; i++)
                    {
                        ownTMatrix[4 + i] = new TransformMatrix(ownTMatrix[i]).LeftMultiplyBy(half_period_map);
                        AddGridTransform(ownTMatrix[4 + i]);
                    }
                    half_period_map = new TransformMatrix().Scale(-1, -1, 1);
                    // Entries 8..11 are entries 2..5 turned 180 degrees about the z axis.
                    for (int i = 0; i < 4; i++)
                    {
                        ownTMatrix[8 + i] = new TransformMatrix(ownTMatrix[2 + i]).LeftMultiplyBy(half_period_map);
                        AddGridTransform(ownTMatrix[8 + i]);
                    }
                    if (Copies == 2)
                    {       // then add second surface copy to form infinitely thin solid
                        if (flag0)
                            half_period_map = new TransformMatrix().Scale(1, 1, -1).Translate(0, 0, surf_2.z);
                        else
                        if (flag05)
                            half_period_map = new TransformMatrix().Scale(1, 1, -1).Translate(surf_2.x, surf_2.y, surf_2.z);
                        // Each of entries 0..11 is mirrored in z, shifted and stored as entries
                        // 12..23, so at most 24 of the 64 slots are filled.
                        for (int i = 0; i < 12; i++)
                        {
                            ownTMatrix[12 + i] = new TransformMatrix(ownTMatrix[i]).LeftMultiplyBy(half_period_map);
                            AddGridTransform(ownTMatrix[12 + i]);
                        }
                    }
                } // end of "if flag0 || flag05"
            }   // end of "if !wantsToseeDomain"
        }

        /// <summary>
        /// These map [0,1] onto [0,1]. End levels off near 1, Start levels off near 0 and Both
        /// levels off at both ends. Middle maps [-1,1] onto [0,1] and levels off at 0.
        /// </summary>
        public static double paramRescaleEnd(double x) { return Sin(PI / 2 * x); }
        public static double paramRescaleStart(double x) { return 1 - Cos(PI / 2 * x); }
        public static double paramRescaleBoth(double x) { return (1 - Cos(PI * x)) / 2; }
        public static double paramRescaleMiddle(double x) { return (1 + x * Abs(x)) / 2; }

        protected override Complex DomainGrid(double u, double v)
        {
            bool conjd = false;
            double argz = 0;
            double r = paramRescaleEnd(u);
            if (v < 0)
            {
                v = -v; conjd = true;
            }
            // Each third of |v| sweeps one arc of the angle: 0 to beta, then beta to alpha, then
            // alpha to pi/2. For example, v = 1/3 gives beta, v = 2/3 gives alpha and v = 1 gives
            // pi/2.
            if (v <= 1.0 / 3.0)
                argz = beta * paramRescaleEnd(3 * v);
            else
    if (v <= 2.0 / 3.0)
                argz = beta - (beta - alpha) * paramRescaleBoth(3 * v - 1);
            else
    if (v <= 1.0)
                argz = alpha + (PI / 2.0 - alpha) * paramRescaleStart(3 * v - 2);
            Complex z = new Complex(r * Cos(argz), r * Sin(argz));
            if (conjd)
                z = z.conj();
            // Because of this last conjugation, positive v ends in the lower half-plane, and
            // negative v, which was conjugated once already, ends in the upper half-plane.
            return z.conj();
        }

        protected override Complex Gauss(Complex z)
        {
            return z;
        }

        /// <summary>
        /// Returns the square root of (z²+z⁻²−2cos2α)(z²+z⁻²−2cos2β), taking the root nearer i. On
        /// the unit circle z²+z⁻² equals 2cos2θ, so the product is zero at angles ±alpha and ±beta.
        /// A lower-half-plane input is conjugated before the work and the result conjugated after,
        /// so both halves choose matching roots.
        /// </summary>
        protected Complex mu(Complex z)
        {
            bool Conjd = false;
            if (z.im < 0)
            {
                z = z.conj();
                Conjd = true;
            }
            Complex z2, t2, rt;
            z2 = z * z;
            t2 = z2.inverse();
            t2 += z2;  // note this and next 3 steps should mult. by c2coeff, but w/ rescaling we don't need to,
            rt = t2 - 2 * c2a;  //     ..  except c2b not rescaled
            t2.re = t2.re - 2 * c2b;
            t2 = rt * t2;      // note "/c2coeff*c2coeff" goes here, W different but fixed trans. of W of mine
            rt = t2.squareRootNearer(I_C);
            if (Conjd)
                rt = rt.conj();
            return rt;
        }

        protected override Complex HPrime(Complex z)
        {
            // Builds 1/(z·mu(z)) in place by multiplying by z and then inverting.
            Complex step1 = mu(z);
            step1 *= z;
            step1.AssignInvert();
            return step1;
        }

        protected override void RedoConstants()
        {          // used whenever aa, bb or AFP change.
            base.RedoConstants();
            // aa and bb are fractions of a right angle; for example, aa = 0.5 gives alpha = pi/4
            // and c2a = 0.
            alpha = PI / 2.0 * aa;
            beta = PI / 2.0 * bb;
            c2a = Cos(2 * alpha);
            c2b = Cos(2 * beta);
            coeff = 0.5 * (c2a - c2b);
            ccff = new Complex(0, -2 * coeff);
            coecc = c2a + c2b;
            scale = 1;
        }

        protected override ComplexVector3D GetCenter()
        {
            // find center of surface
            ComplexVector3D mycenter = new ComplexVector3D(HelperArray[0, 0]);
            // Takes the midpoint of the first and last entries in row 0 of HelperArray.
            mycenter = (mycenter + HelperArray[0, Vcount - 1]) * 0.5;
            return mycenter;
        }

        public void computePeriodData()
        {
            // At v = 1/3 and v = 2/3, DomainGrid reaches angles beta and alpha near the unit
            // circle; CreateData uses twice these surface points as translations.
            surf_1 = this.SurfacePoint(Umax, 1.0 / 3.0) * 2;
            surf_2 = this.SurfacePoint(Umax, 2.0 / 3.0) * 2;
        }
    }

}
