/*
 * Builds a minimal surface from two complex functions. DomainGrid maps the (u,v) parameter grid
 * into the complex plane, and Gauss and HPrime supply the two functions the base class works with.
 * SurfacePoint turns stored helper values plus a one-step integration into 3D points.
 * RedoConstants sets the shared state (LRP, Ex, amp, iP, um, vm) that DomainGrid, Gauss and the
 * closing code read. DoClosingJob computes a scale factor from helper values and rebuilds the
 * helper array with it, and CreateData adds rotated, mirrored copies of the grid.
 */
using System;
using System.Linq;
using WeierstrassMinimalSurface;
using ValrilixMath;

namespace CostaHoffmanMeeks
{
    class CostaHoffmanMeeks_Minimal : MinimalSurface
    {
        public int exponent;
        public double lrp;
        /// <summary>
        /// lrp is the user's factor and LRP is the factor Gauss actually applies; Ex is a copy of
        /// exponent taken in RedoConstants.
        /// </summary>
        double LRP, amp, r1;
        /// <summary>
        /// iP is a u-grid column found by p_Index; um and vm are the middle grid indices.
        /// </summary>
        int Ex, iP, um, vm;

        public CostaHoffmanMeeks_Minimal(int upatchcount , int vpatchcount) : base( upatchcount, vpatchcount)
        {
            // Keeping v just inside ±1 keeps the angle π·sin(vπ/2) in DomainGrid just short of ±π.
            Vmin = -0.99995;
            Vmax = 0.99995;

            iFirstInHelper = false;
            needsPeriodClosed = true;
            wantsToSeeDomain = false;
            canShowConjugateSurface = false;

        }

        protected override void CreateData()
        {
            base.CreateData();

            DiscardGridTransforms();
            // Gives 2·Ex slots: for Ex = 3 there are six transforms in 60° steps. Slot 0 stays the
            // identity and is never added.
            TransformMatrix[] tm = new TransformMatrix[2 * Ex];

            tm[0] = new TransformMatrix();
            if (!wantsToSeeDomain && flag0)
            for (int i = 1;  i  < 2 * Ex; i++)
            {
                // Each copy is the previous one turned by 180/Ex degrees about Z and mirrored in
                // z.
                tm[i] = (new TransformMatrix(tm[i - 1])).RotateZ(180.0 / Ex).Scale(1, 1, -1);
                AddGridTransform(tm[i]);
            }
        }

        //***********************************
        //  Weierstrass 
        //***********************************

        protected override Complex DomainGrid(double u, double v)
        {
            Complex w, z;

            // Builds z = exp(MonotonPow(u,2))·e^{iπ·sin(vπ/2)} + 1, which is a circle of radius
            // exp(MonotonPow(u,2)) around 1 traced as v runs.
            z = new Complex( Math.Exp(MinimalSurface.MonotonPow(u, 2)) * Math.Cos(Math.PI * Math.Sin(v * Math.PI * 0.5)) + 1, Math.Exp(MinimalSurface.MonotonPow(u, 2)) * Math.Sin(Math.PI * Math.Sin(v * Math.PI * 0.5)));
            w = z.squareRootNearer(ONE_C);

            // Near the origin, where |w| < amp, the real part is raised to at least amp −
            // Ex·|z.im|.
            if (w.r() < amp)
            {
                w.re = Math.Max(w.re, amp - Ex * Math.Abs(z.im));
            }

            return w;

        }


        protected void p_Index()
        {
            Complex z;

            // Samples every sixth column at v = Vmin and keeps the last one whose image lies on
            // the real axis within 1e-4. If none qualifies, iP keeps its earlier value.
            for (int n = 0; n < Ucount; n += 6)
            {
                z = DomainGrid( Umin + n * du, Vmin);
                if (Math.Abs(z.im) < 0.0001) iP = n;
            }
        }

        protected override Complex Gauss(Complex z)
        {
            Complex w;

            double ds;
            ds = z.re * z.re + z.im * z.im;
            // This equals 1/z − z: the real part is re/|z|² − re and the imaginary part is
            // −im/|z|² − im.
            w = new Complex(z.re / ds - z.re, (-z.im) * (1 / ds + 1));

            // The log branch is chosen by half-plane, near ZERO_C above the axis and near IP__C
            // below it. Dividing by Ex and exponentiating then gives an Ex-th root of (1/z − z).
            if (z.im > 0)
            {
                w = w.logNearer( ZERO_C) * (1.0 / Ex);
            }
            else w = w.logNearer( IP__C) * (1.0 / Ex);

            w = w.Exponential();

            w = w * z;
            w = w * LRP;

            return w;
        }

        protected override Complex HPrime(Complex z)
        {
            Complex w;
            double dHelp;

            w = z * z;

            // dHelp is |z² − 1|²/r1, so the returned value equals r1/(z² − 1).
            dHelp = ((w.re - 1) * (w.re - 1) + w.im * w.im) / r1;

            return new Complex((w.re - 1) / dHelp, -w.im / dHelp);
        }

        protected Double closingLopezRos()
        {
            double lrp_new;
            double dEx1, dEx2, dMid1, dMid2, p_Help;
            double dEx3, dEx4, dMid3, dMid4, p_Help2;
            double dNum, dDen;

            dEx1 = HelperArray[0, vm].y.re;
            dEx2 = -HelperArray[0, vm].x.re;
            dMid1 = -HelperArray[0, vm].y.im;
            dMid2 = -HelperArray[0, vm].x.im;

            // This is cot(π/Ex), for example 1/√3 ≈ 0.577 when Ex = 3.
            p_Help = (Math.Cos(Math.PI / (1 * Ex)) / Math.Sin(Math.PI / (1 * Ex)));

            if (this.Ex == 3)
            {
                dEx3 = HelperArray[iP + 3, 0].y.re;
                dEx4 = -HelperArray[iP + 3, 0].x.re;
                dMid3 = -HelperArray[iP + 3, 0].y.im;
                dMid4 = -HelperArray[iP + 3, 0].x.im;
                // For Ex = 3 this is cot(π/2), which is about 0. The other branch reads the last v
                // row and uses cot(π/(2Ex)), about 2.414 when Ex = 4.
                p_Help2 = Math.Cos(3 * Math.PI / (2.0 * Ex)) / Math.Sin(3 * Math.PI / (2.0 * Ex));

                dNum = -dMid1 * p_Help - dEx1 + dMid3 * p_Help2 - dEx3;
                dDen = -dMid4 * p_Help2 + dEx4 + dMid2 * p_Help + dEx2;
            }
            else
            {
                dEx3 = HelperArray[iP + 3, Vcount - 1].y.re;
                dEx4 = -HelperArray[iP + 3, Vcount - 1].x.re;
                dMid3 = -HelperArray[iP + 3, Vcount - 1].y.im;
                dMid4 = -HelperArray[iP + 3, Vcount - 1].x.im;
                p_Help2 = Math.Cos(Math.PI / (2.0 * Ex)) / Math.Sin(Math.PI / (2.0 * Ex));

                dNum = -dMid1 * p_Help - dEx1 + dMid3 * p_Help2 + dEx3;
                dDen = -dMid4 * p_Help2 - dEx4 + dMid2 * p_Help + dEx2;
            }

            // A negative num/den ratio makes Math.Sqrt return NaN, and that NaN then spreads into
            // LRP.
            lrp_new = Math.Sqrt(dNum / dDen);

            this.LRP = lrp_new * lrp;

            return lrp_new;
        }

        protected override void DoClosingJob()
        {
            // The factor is computed from the current helper array, and it sets LRP before
            // createHelperArray rebuilds the array, so the rebuild uses the new LRP.
            LRPclosed = closingLopezRos();
            createHelperArray();
        }

        protected override void RedoConstants()
        {
            base.RedoConstants();

            // While closing is pending, Gauss runs unscaled with LRP = 1; after that it uses the
            // closed factor times the user's lrp.
            if (needsPeriodClosed) LRP = 1;
            else LRP = LRPclosed * lrp;

            Ex = exponent;
            r1 = 1;

            // For Ex = 3, amp = 1/(2048·27) ≈ 1.8e-5. Ex must be set before this line and before
            // p_Index, because DomainGrid reads both Ex and amp.
            amp = 1.0 / 2048.0 / Ex / Ex / Ex;

            p_Index();
            // These are middle indices: a Vcount of 21 gives vm = 10.
            um = (int)Math.Floor((Ucount - 1) / 2.0);
            vm = (int)Math.Floor((Vcount - 1) / 2.0);
        }

        protected override ComplexVector3D GetCenter()
        {
            if (wantsToSeeDomain)
            {
                return new ComplexVector3D(HelperArray[um, vm]);
            }
            else
            {
                ComplexVector3D vInt1, vInt2, vInt3, vInt4;
                Complex int1, int2, int3, int4;
                Complex vert;

                // The x,y positions of four helper points define two lines, one through (um,vm)
                // and (Ucount−1,vm) and one through (8,0) and (0,0). Reading column 8 needs Ucount
                // greater than 8.
                vInt1 = HelperToMinimal(HelperArray[0, 0]);
                vInt2 = HelperToMinimal(HelperArray[8, 0]);
                vInt3 = HelperToMinimal(HelperArray[um, vm]);
                vInt4 = HelperToMinimal(HelperArray[Ucount - 1, vm]);

                ComplexVector3D vo = HelperToMinimal(HelperArray[Ucount - 1, 0]);

                int1 = new Complex(vInt3.x.re, vInt3.y.re);
                int2 = new Complex(vInt4.x.re, vInt4.y.re);
                int3 = new Complex(vInt2.x.re, vInt2.y.re);
                int4 = new Complex(vInt1.x.re, vInt1.y.re);

                vert = IntersectLines(int1, int2, int3, int4);
                // The center's x and y come from the intersection point, and its z comes from the
                // corner (Ucount−1, 0).
                return MinimalToHelper(new ComplexVector3D(vert, vert * MinimalSurface.I__C, vo.z));
            }
        }

        protected override Vector3D SurfacePoint(double u, double v)
        {
            ComplexVector3D ret, tmp;
            ret = new ComplexVector3D();
            double m_Xi, m_Nu;

            // floor(0.25 + steps) picks the stored grid point: 2.7 steps gives column 2, while 2.8
            // gives column 3.
            m_Xi = Math.Floor(0.25 + ((u - Umin) / du));
            m_Nu = Math.Floor(0.25 + ((v - Vmin) / dv));
            // With lrp = 1, the points at column iP on the first or last v row are set to the
            // origin and not integrated.
            if ((lrp == 1) && (!wantsToSeeDomain) && (m_Xi == iP) && (m_Nu == Vcount - 1 || m_Nu == 0))
                    ret = new ComplexVector3D(ComplexVector3D.ORIGIN);
            else
            {
                // Integrates from the chosen grid point's domain value to (u,v) in a single step
                // and adds the result to that point's stored helper value.
                tmp = HelperArray[(int)(m_Xi), (int)(m_Nu)] +
             ComplexVectorOneStepIntegrator(DomainGrid(Umin + m_Xi * du, Vmin + m_Nu * dv), DomainGrid(u, v));

                ret = HelperToMinimal(tmp);
            }
            if (wantsToSeeDomain)
            {
                return new Vector3D(ret.z.re, ret.z.im, 0);
            }
            else
            {
                // A nonzero AFP blends the real and imaginary parts by that angle, so AFP = π/2
                // gives essentially the imaginary part.
                if (AFP == 0) return ret.re();
                else return ret.re() * Math.Cos(AFP) + ret.im() * Math.Sin(AFP);
            }
        }
    }
}
