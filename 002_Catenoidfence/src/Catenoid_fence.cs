/*
 * Builds a catenoid-fence minimal surface from Weierstrass data and hands its points to a node
 * graph. Catenoid_fence reads scalar inputs and, on every Update, builds a new
 * Catenoid_fence_Minimal, copies the domain bounds, AA, AFP and the copy count into it, and runs
 * it. VectorOutput then reads one result point chosen by three one-based indices. The surface
 * class supplies the domain grid, Gauss map and height differential, and derives its constants
 * from AA. After integration it adds mirrored and translated copies of the patch.
 */
using System;
using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace Catenoid_fence
{
    public class Catenoid_fence : Controller
    {
        Input Index1, Index2, Index3, UCount, VCount, Copies, Umin, Umax, Vmin, Vmax, AA, AFP;
        Catenoid_fence_Minimal MS;

        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            UCount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            VCount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umax = AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmin = AddInput("Vmin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmax = AddInput("Vmax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {

            // Inputs give node counts and the surface takes patch counts, so one is subtracted:
            // UCount 21 gives 20 patches.
            int uPatchCount = (int)UCount.GetValueAsDouble() - 1;
            int vPatchCount = (int)VCount.GetValueAsDouble() - 1;
            MS = new Catenoid_fence_Minimal(uPatchCount, vPatchCount);

            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = Umax.GetValueAsDouble();
            MS.Vmin = Vmin.GetValueAsDouble();
            MS.Vmax = Vmax.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.AA = AA.GetValueAsDouble();
            MS.Copies = (int)Copies.GetValueAsDouble();
            MS.Run();
        }
        public override Vector3D VectorOutput()
        {
            // MS exists only after Update has run. The one-based index inputs are shifted to
            // zero-based here.
            return MS.Result((int)Index1.GetValueAsDouble()-1, (int)Index2.GetValueAsDouble()-1, (int)Index3.GetValueAsDouble()-1);

        }

    }

    internal class Catenoid_fence_Minimal : MinimalSurface
    {
        public double AA;
        double amp, P, R, R_, PR, PL, r1;
        Complex qP;
        int jP, um, vm;
        ComplexVector3D halfPeriodII;
        public Catenoid_fence_Minimal(int uPatchCount, int vPatchCount):base(uPatchCount,vPatchCount)
        {
            // amp sets how far DomainGrid pushes edge points off the real axis.
            amp = 0.04;
            wantsToSeeDomain = false;
            canShowConjugateSurface = true;
        }
        protected override void CreateData()
        {
            base.CreateData();
            DiscardGridTransforms();
            TransformMatrix[] tr = new TransformMatrix[12];
            tr[0] = new TransformMatrix();
            // tr[0] is the identity. tr[1] is the mirrored piece, and tr[2..5] are translated
            // copies of tr[0] and tr[1].
            if (!wantsToSeeDomain)
            {
                if (flag0)
                {
                    tr[1] = new TransformMatrix().Scale(1, -1, 1).Translate(0, 2*halfPeriod.y.re, 0);
                    AddGridTransform(tr[1]);
                }
                if (flag05)
                {
                    tr[1] = new TransformMatrix().Scale(-1, 1, -1).Translate(2*Math.Sin(AFP)*halfPeriod.x.im, 0, 2*Math.Sin(AFP)*halfPeriod.z.im);
                    AddGridTransform(tr[1]);
                }
                // With two or three copies, both the base piece and its mirror are shifted one
                // step: along x by 2·halfPeriodII.x.re, or along z by −4·halfPeriod.z.im.
                if (Copies==2 || Copies==3)
                for (int index = 0; index < 2; index++) 
                {
                    if (flag0)
                    {
                        tr[index+2] = new TransformMatrix(tr[index]).Translate(2*halfPeriodII.x.re, 0, 0);
                        AddGridTransform(tr[index + 2]);
                    }
                    if (flag05)
                    {
                         tr[index + 2] = new TransformMatrix(tr[index]).Translate(0, 0, -4*halfPeriod.z.im);
                        AddGridTransform(tr[index+2]);
                    }
                }
                // A third copy is added only when flag0 is set, shifted the opposite way along x.
                if (Copies == 3 && flag0)
                    for (int index = 0; index < 2; index++)
                    {
                         tr[index + 4] = new TransformMatrix(tr[index]).Translate(-2*halfPeriodII.x.re, 0, 0);
                         AddGridTransform(tr[index+4]);
                    }
            }

        }
        /// <summary>
        /// Maps (u, v) to a point on a circle centred at P with radius R·e^v.
        /// </summary>
        protected override Complex DomainGrid(double u, double v)
        {
            Complex a;
            double b = R * Math.Exp(v);
            a = new Complex(b * Math.Cos(u) + P, b * Math.Sin(u));

            // On the Umin and Umax edges, points within amp of re = P or re = P + 1/P are moved to
            // at least amp minus that distance below or above the real axis. This keeps the edge
            // away from the pole of HPrime at z = P.
            if (u < Umin+0.0001)
                a.im = -Math.Max(Math.Max(-a.im, amp - Math.Abs(a.re - P)), amp - Math.Abs(a.re - P - 1 / P));
            if (u > Umax-0.0001)
                a.im = Math.Max(Math.Max(a.im, amp - Math.Abs(a.re - P)), amp - Math.Abs(a.re - P - 1 / P));
            return a;
        }
        /// <summary>
        /// jP is the grid row holding v = PL.
        /// </summary>
        protected void p_Index()
        {
            jP = (int)Math.Floor((PL - Vmin) / (Vmax - Vmin) * (Vcount - 1));
        }
        protected override Complex Gauss(Complex z)
        {
            // The real and imaginary parts of PR·(1/z − z) + R_ are built from q = |z|². This
            // radicand vanishes at z = P and z = −1/P. The square-root branch is picked by
            // half-plane.
            double q = (z.re * z.re + z.im * z.im);
            Complex zz = new Complex(PR * (z.re / q - z.re) + R_, -PR * z.im * (1 / q + 1));
            if (z.im > 0)
                zz = zz.squareRootNearer(I2_C);
            else
                zz = zz.squareRootNearer(I1_C);
            return zz;
        }
        protected override Complex HPrime(Complex z)
        {
            // The result equals r1/(z − P), a simple pole at P.
            double d = ((z.re - P) * (z.re - P) + z.im * z.im) / r1;
            return new Complex((z.re - P) / d, -z.im / d);
        }
        protected override void RedoConstants()
        {
            base.RedoConstants();
            // Example with AA = 0: P = 1, R_ = 0, PR = 0.5, R = √2, PL = ln(1/√2) ≈ −0.347. R_ and
            // PR must be computed before R is replaced by its square root.
            P = Math.Exp(AA);
            R = P*P + 1;
            R_ = (P*P - 1) / R;
            PR = P / R;
            R = Math.Sqrt(R);
            // At v = PL the DomainGrid radius R·e^v equals P, so that circle passes through z = 0.
            PL = Math.Log(P / R);
            qP = new Complex(P, 1.25e-5);
            r1 = 0.5;
            // p_Index reads PL, so it must follow the PL assignment.
            p_Index();
            // um and vm are the middle grid nodes. For example, Ucount 21 gives um = 10.
            um = (int)Math.Floor((Ucount - 1) / 2.0);
            vm = (int)Math.Floor((Vcount - 1) / 2.0);
        }
        protected override ComplexVector3D GetCenter()
        {
            return new ComplexVector3D(HelperArray[um, vm]);
        }
        protected override void ComputeHalfPeriod()
        {
            halfPeriod = new ComplexVector3D(HelperArray[0, 0]);
            // Integrated components are combined as (y − x, i(y + x), z), the same combination
            // surfacePoint uses. CreateData reads both half periods when it places copies.
            halfPeriod.Assign(halfPeriod.y - halfPeriod.x, (halfPeriod.y + halfPeriod.x) * I_C, halfPeriod.z);
            halfPeriodII = new ComplexVector3D(HelperArray[0, vm]);
            halfPeriodII.Assign(halfPeriodII.y - halfPeriodII.x, (halfPeriodII.y + halfPeriodII.x) * I_C, halfPeriodII.z);
        }
        public Vector3D surfacePoint(double u, double v)
        {
            ComplexVector3D a;
            ComplexVector3D b;
            // Picks a stored grid node. The index rounds down unless the fractional offset is at
            // least 0.75: 2.8 gives 3 and 2.7 gives 2.
            int i = (int)Math.Floor(0.25 + (u - Umin) / du);
            int j = (int)Math.Floor(0.25 + (v - Vmin) / dv);
            b = HelperArray[i, j] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + i * du, Vmin + j * dv), DomainGrid(u, v));
            a = new ComplexVector3D(b.y - b.x, (b.y + b.x) * I_C, b.z);

            // A nonzero AFP blends the real and imaginary parts by that angle. π/2 yields the
            // imaginary part alone.
            if (AFP == 0)
                return a.re();
            else return a.re() * Math.Cos(AFP) + a.im() * Math.Sin(AFP);
        }
    }

}
