/*
 * Builds a minimal surface from a Weierstrass-type representation and hands its points to the
 * host. The controller reads grid counts, Copies, AFP and AA. On each Update it builds a fresh
 * LidinoidHfamily_Minimal and runs it, and VectorOutput then returns one vertex picked by three
 * 1-based indices. The surface class maps its grid onto a 120° sector of the unit disc and uses
 * g(z)=z and h'(z)=scale·mu(z)/z, which has branch points at radius aa. It chooses an AFP value
 * from two sample points and tiles the patch with turns, point reflections and a half-turn.
 */
using System;
using System.Linq;
using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace LidinoidHfamily
{
    public partial class LidinoidHfamily : Controller
    {
        Input Index1, Index2, Index3, Ucount, Vcount, Copies, AFP, aa;
        /// <summary>
        /// Replaced on every Update and null before the first one, so VectorOutput needs Update to
        /// have run.
        /// </summary>
        LidinoidHfamily_Minimal MS;
        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }
        protected override void ManageOutputs()
        {

            AddOutput(ValriLixTypes.Vector);
        }
        public override void Update()
        {
            // The counts are grid points, and there is one fewer patch than points: UCount 21
            // gives 20 patches. The cast drops any fraction.
            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;
            MS = new LidinoidHfamily_Minimal(uPatchCount, vPatchCount);
            MS.AFP = AFP.GetValueAsDouble();
            MS.aa = aa.GetValueAsDouble();
            MS.Copies = (int)Copies.GetValueAsDouble();
            MS.Run();
        }
        public override Vector3D VectorOutput()
        {
            // The indices arrive 1-based and are shifted to 0-based for Result.
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
        }
    }

    partial class LidinoidHfamily_Minimal : MinimalSurface
    {
        internal double aa;
        bool adaptAFP;
        double gbranch, a3, scale;
        Vector3D surf_1, surf_3, transY, transZ, norm_3, trans;
        TransformMatrix Msym;

        /// <summary>
        /// Because Umin is above 0, the radius x stays above 0 and z never reaches 0, where HPrime
        /// divides by z and mu takes z⁻³. V runs from 0 to 2 because paramRescaleBoth maps that
        /// range onto 0..1.
        /// </summary>
        public LidinoidHfamily_Minimal(int upatchcount, int vpatchcount) : base(upatchcount, vpatchcount)
        {
            adaptAFP = true;
            Umax = 0.9995; Umin = 0.005; Vmin = 0; Vmax = 2;
            // This starting value equals findGoodAFP(0.5353). createHelperArray replaces it
            // whenever adaptAFP is set.
            AFP = 1.1215356968016763;
            iFirstInHelper = false;
            iBeginMiddleInHelper = true;
            wantsToSeeDomain = false;
        }
        protected override void CreateData()
        {
            // ComputePeriodData samples SurfacePoint, so it runs after base.CreateData. Earlier
            // transforms are cleared before the new set is added.
            base.CreateData();
            DiscardGridTransforms();
            ComputePeriodData();
            // The array has 64 slots, and the highest index written is 35.
            TransformMatrix[] TM = new TransformMatrix[64];
            TM[0] = new TransformMatrix();
            TransformMatrix rotZ = new TransformMatrix().RotateZ(120);
            if (!wantsToSeeDomain)
            {
                // TM[1] and TM[2] are the 120° and 240° turns about z, each built from the entry
                // before it.
                for (int i = 0; i < 2; i++)
                {
                    TM[1 + i] = new TransformMatrix(TM[i]).LeftMultiplyBy(rotZ);
                    AddGridTransform(TM[1 + i]);
                }
                // TM[3..5] point-reflect TM[0..2] through the origin.
                for (int i = 0; i < 3; i++)
                {
                    TM[3 + i] = new TransformMatrix(TM[i]).Scale(-1, -1, -1).Reverse();
                    AddGridTransform(TM[3 + i]);
                }
                // TM[6] and TM[7] point-reflect the identity and TM[4], then add surf_1, which is
                // twice the surface point at (2/3, 0).
                TM[6] = new TransformMatrix(TM[0]).Scale(-1, -1, -1).Reverse().Translate(surf_1);
                AddGridTransform(TM[6]);
                TM[7] = new TransformMatrix(TM[4]).Scale(-1, -1, -1).Reverse().Translate(surf_1);
                AddGridTransform(TM[7]);
                for (int i = 0; i < 4; i++)
                {
                    // This loop reads TM[6+i], which for i≥2 it wrote itself. So TM[8..11] are the
                    // 120° and 240° turns of TM[6] and TM[7], and the order of the writes matters.
                    TM[8 + i] = new TransformMatrix(TM[6 + i]).LeftMultiplyBy(rotZ);
                    AddGridTransform(TM[8 + i]);
                }
                for (int i = 0; i < 6; i++)
                {
                    // TM[12..17] point-reflect all six of TM[6..11].
                    TM[12 + i] = new TransformMatrix(TM[6 + i]).Scale(-1, -1, -1).Reverse();
                    AddGridTransform(TM[12 + i]);
                }
                // Copies 2 or 3 adds twelve pieces built from Msym. Any other value, 1 included,
                // leaves 17 added transforms.
                if (Copies == 2 || Copies == 3)
                {
                    TM[18] = new TransformMatrix(TM[0]).LeftMultiplyBy(Msym);
                    AddGridTransform(TM[18]);
                    TM[19] = new TransformMatrix(TM[7]).LeftMultiplyBy(Msym);
                    AddGridTransform(TM[19]);
                    for (int i = 0; i < 4; i++)
                    {
                        TM[20 + i] = new TransformMatrix(TM[18 + i]).LeftMultiplyBy(rotZ);
                        AddGridTransform(TM[20 + i]);
                    }
                    for (int i = 0; i < 6; i++)
                    {
                        TM[24 + i] = new TransformMatrix(TM[18 + i]).Scale(-1, -1, -1).Reverse();
                        AddGridTransform(TM[24 + i]);
                    }
                }
            
                // Copies 3 adds six more, for 35 added transforms in all.
                if (Copies == 3)
                {
                    TM[30] = new TransformMatrix(TM[6]).LeftMultiplyBy(Msym);
                    AddGridTransform(TM[30]);
                    TM[31] = new TransformMatrix(TM[4]).LeftMultiplyBy(Msym);
                    AddGridTransform(TM[31]);
                    for (int i = 0; i < 4; i++)
                    {
                        TM[32 + i] = new TransformMatrix(TM[30 + i]).LeftMultiplyBy(rotZ);
                        AddGridTransform(TM[32 + i]);
                    }
                }
            }
        }
        /// <summary>
        /// Maps 0 to 0 and 1 to 1, with zero slope at 1.
        /// </summary>
        public static double paramRescaleEnd(double x)
        {
            return Math.Sin(Math.PI / 2 * x);
        }
        public static double paramRescaleStart(double x)
        {
            // Maps 0 to 0 and 1 to 1, with zero slope at 0.
            return 1 - Math.Cos(Math.PI / 2 * x);
        }
        public static double paramRescaleBoth(double x)
        {
            // Maps 0..2 onto 0..1 with zero slope at both ends; x=1 gives 0.5.
            return (1 - Math.Cos(Math.PI / 2 * x)) / 2;
        }
        protected override Complex DomainGrid(double u, double v)
        {
            double small = 0.00048828125;
            double t = 0;
            double x = 0;
            // The radius rises from 0 to gbranch over the first two thirds of u (3u=2 gives
            // paramRescaleBoth(2)=1). It then rises from gbranch to 1 over the last third, with
            // zero slope on both sides of u=2/3.
            if (u <= 2d / 3d)
                x = gbranch * paramRescaleBoth(3 * u);
            else
                if (u <= 1)
                    x = gbranch + (1 - gbranch) * paramRescaleStart(3 * u - 2);
            // The angle spans 0 to 2π/3 as v goes from 0 to 2.
            t = 2 * Math.PI / 3 * paramRescaleBoth(v);
            // At radius gbranch, both sector edges hold points where z³=gbranch³ and mu's radicand
            // is 0. Near u=2/3 and within 2·small (small is 1/2048) of either end of v, the angle
            // is pulled inward: v=0 uses parameter small/2, and v=2 uses 2−small/2.
            if (Math.Abs(u - 2d / 3d) < small)
            {
                if (v <= 2 * small)
                    t = 2 * Math.PI / 3 * paramRescaleBoth(small - 0.5 * (small - v));
                else
                    if (2 - v <= 2 * small)
                    t = 2 * Math.PI / 3 * paramRescaleBoth(2 - small + 0.5 * (small - (2 - v)));
            }
            return new Complex(x * Math.Cos(t), x * Math.Sin(t));
        }

        protected override Complex Gauss(Complex z)
        {
            // g(z) = z.
            return new Complex(z);
        }
        protected Complex mu(Complex z)
        {
            // This holds z³.
            Complex zCube = new Complex(z.integerPower(3));
            // mu returns 1/√(a3 − z³ − z⁻³), taking the root nearer ONE_C. With gbranch=1 we get
            // a3=2, and z=1 makes the radicand 0.
            Complex zCubeInverse = zCube.inverse();
            Complex prod = zCube + zCubeInverse;
            // a3 is real, so only the real part takes it after the sum is negated.
            prod.re = -prod.re + a3;
            prod.im = -prod.im;
            prod.AssignInvert();
            return prod.squareRootNearer(ONE_C);
        }
        protected override Complex HPrime(Complex z)
        {
            Complex prod = mu(z);
            // h'(z) = scale·mu(z)/z.
            prod /= z;
            prod *= scale;
            return prod;
        }

        protected override void RedoConstants()
        {
            base.RedoConstants();
            gbranch = aa;
            // a3 equals z³+z⁻³ evaluated at z=gbranch. For example, gbranch 0.5 gives a3 = 0.125+8
            // = 8.125 and scale 1. aa=0 divides by zero, which makes a3 and scale infinite.
            a3 = gbranch * gbranch * gbranch;
            a3 += 1 / a3;
            scale = Math.Sqrt(0.5 / gbranch);
        }

        protected double findGoodAFP(double x)
        {
            double t = 1.119977781004761, f;
            // t is linear in x through the pairs (0.3, 1.0705…), (0.5353, 1.1215…) and (0.8,
            // 1.2123…), with one line on each side of 0.5353 and extrapolation outside 0.3..0.8.
            // For example, x=0.3 gives f=0 and t=1.0705….
            if (x <= 0.5353)
            {
                f = (x - 0.3) / (0.5353 - 0.3);
                t = 1.1215356968016763 * f + 1.070485915738271 * (1 - f);
            }
            else
            {
                f = (x - 0.8) / (0.5353 - 0.8);
                t = 1.1215356968016763 * f + 1.212304476704785 * (1 - f);
            }
            return t;
        }

        protected override ComplexVector3D GetCenter()
        {
            // R1 = 0.5/sin 15° ≈ 1.932, so magic has length R1 and angle 75°.
            double R1 = 0.5 / Math.Sin(Math.PI / 12);
            Complex magic = new Complex(R1 * Math.Cos(Math.PI / 12 * 5), R1 * Math.Sin(Math.PI / 12 * 5));
            ComplexVector3D cForCenter = new ComplexVector3D(HelperToMinimal(HelperArray[0, 0]));
            ComplexVector3D cHelper = new ComplexVector3D(HelperToMinimal(HelperArray[0, (int)Math.Floor(Vcount / 2d)]));
            // The centre is A + magic·(B − A), taken on each complex coordinate. A is the helper
            // point at column 0 and B is the one at floor(Vcount/2). The real part of z is then
            // zeroed before converting back.
            ComplexVector3D cCenter = cHelper - cForCenter;
            cCenter *= magic;
            cCenter += cForCenter;
            cCenter.z.re = 0;
            ComplexVector3D center = new ComplexVector3D(MinimalToHelper(cCenter));
            return center;

        }

        protected void ComputePeriodData()
        {
            //Computing Translations
            surf_1 = SurfacePoint(0.5, 0);
            transY = new Vector3D(2 * surf_1.x, 0, 0);
            surf_3 = SurfacePoint(1, 1);
            transZ = new Vector3D(0, 0, 2 * surf_3.z);

            //Computing transformation matrix for the symmetric tile
            surf_1 = SurfacePoint(2d / 3, 0);
            surf_1 *= 2;
            norm_3 = surfaceNormal(1, 1);
            double a = norm_3.Dot(surf_3);
            // trans is surf_3 minus its component along norm_3, assuming norm_3 has unit length,
            // and is then doubled.
            trans = new Vector3D(surf_3.x - a * norm_3.x, surf_3.y - a * norm_3.y, surf_3.z - a * norm_3.z);
            trans *= 2;
            double cos = Math.Cos(2 * Math.PI / 3);
            double sin = Math.Sin(2 * Math.PI / 3);
            // The linear part [[c,s,0],[s,−c,0],[0,0,−1]], with c=−0.5 and s≈0.866, is symmetric
            // with determinant +1. It is a half-turn about the horizontal axis at 60° from x, and
            // trans is its offset.
            Msym = TransformMatrix.SetTransformMatrix(cos, sin, 0, trans.x, sin, -cos, 0, trans.y, 0, 0, -1, trans.z, false);
        }
        protected double closePeriodWithAFP()
        {
            double prevAfp = AFP;
            // N is taken under the AFP in force on entry, before AFP is changed.
            Vector3D N = surfaceNormal(1, 1);
            AFP = 0;
            Vector3D P0 = SurfacePoint(2d / 3d, 0);
            AFP = Math.PI / 2;
            Vector3D P1 = SurfacePoint(2d / 3d, 0);
            double CosArctan = N.Dot(P0);
            double SinArctan = N.Dot(P1);
            // The result solves CosArctan·cos θ + SinArctan·sin θ = 0. Taking π/2 − atan keeps θ
            // in (0, π), and CosArctan = 0 yields 0 or π.
            double res = Math.PI / 2 - Math.Atan(-SinArctan / CosArctan);
            // AFP is restored, so the caller decides whether to use the result.
            AFP = prevAfp;
            return res;
        }
        protected override void createHelperArray()
        {
            base.createHelperArray();
            // This runs after the base helper array is built. The result replaces AFP only when
            // adaptAFP is set, and adaptAFP is set true again afterwards.
            double good_AFP = closePeriodWithAFP();
            if (adaptAFP) AFP = good_AFP;
            adaptAFP = true;
        }
    }
}
