/*
 * Builds a doubly periodic minimal surface from Weierstrass data and hands its points to a
 * controller that reads the inputs, creates a fresh surface with a symmetric u range, calls Run
 * and returns points by 1-based index. Grid nodes (u, v) are mapped to the Gauss plane by w = (1 −
 * e^{u+iv})/(1 + e^{u+iv}) and nudged away from the four points where HPrime is infinite. The
 * surface is read from HelperArray and pinned to exact values on its boundary rows. CreateData
 * then copies the piece by reflections and by translations through the half-periods.
 */
using System;
using System.Linq;
using WeierstrassMinimalSurface;
using ValrilixCSharp;
using ValrilixMath;

namespace DoublyPeriodicJE
    {
    /// <summary>
    /// Every other constant comes from aa in RedoConstants. aa sets the angle PL of the four points
    /// ±e^{±iPL}, and the domain is detoured around them.
    /// </summary>
    class DoublyPeriodicJE_Minimal : MinimalSurface
    {
        public double aa;
        double PL, rB, rTest, detour, r1;
        Complex cP, cP_, qP;
        int iP, um, vm;
        ComplexVector3D halfPeriodII;
        /// <summary>
        /// The v range is symmetric, [−π/2, π/2], so rows 0 and Vcount − 1 both map onto the unit
        /// circle.
        /// </summary>
        public DoublyPeriodicJE_Minimal(int upatchcount, int vpatchcount) : base(upatchcount, vpatchcount)
            {
            Vmin = - Math.PI / 2;
            Vmax = - Vmin;
            this.canShowConjugateSurface = true;
            this.wantsToSeeDomain = false;
            }

        /// <summary>
        /// Reads halfPeriod and halfPeriodII, so those must already be computed. Entry 0 stays the
        /// identity and is the base for the later shifted copies built from i = 0.
        /// </summary>
        protected override void CreateData()
            {
            base.CreateData();
            DiscardGridTransforms();
            TransformMatrix[] TransformTable = new TransformMatrix[40];
            TransformTable[0] = new TransformMatrix();
            // Nothing is replicated in domain view or when neither flag is set. The two flags use
            // the same reflections but swap entries 1 and 2, so the entries that later loops
            // translate differ between them.
            if (!wantsToSeeDomain && (flag0 || flag05))
                {
                if (flag0)
                    {
                    TransformTable[1] = new TransformMatrix().Scale(-1, 1, 1);
                    TransformTable[2] = new TransformMatrix().Scale(1, -1, -1).Reverse();
                    TransformTable[3] = new TransformMatrix().Scale(-1, -1, -1).Reverse();
                    }
                else if (flag05)
                    {
                    TransformTable[1] = new TransformMatrix().Scale(1, -1, -1).Reverse();
                    TransformTable[2] = new TransformMatrix().Scale(-1, 1, 1);
                    TransformTable[3] = new TransformMatrix().Scale(-1, -1, -1).Reverse();
                    }
                this.AddGridTransform(TransformTable[1]);
                this.AddGridTransform(TransformTable[2]);
                this.AddGridTransform(TransformTable[3]);
                if (Copies == 2 || Copies == 3)
                    {
                    // For two or three copies, entries 2 and 3 are shifted by a full period. That
                    // shift is along y by twice halfPeriodII.y.re for flag0, or along x by twice
                    // halfPeriod.x.im for flag05.
                    for (int i = 2; i < 4; i++)
                        {
                        if (flag0)
                            TransformTable[i + 2] = new TransformMatrix(TransformTable[i]).Translate(0, 2 * halfPeriodII.y.re, 0);
                        else if (flag05)
                            TransformTable[i + 2] = new TransformMatrix(TransformTable[i]).Translate(2 * halfPeriod.x.im, 0, 0);
                        this.AddGridTransform(TransformTable[i + 2]);
                        }
                    // Adds a second pair shifted by a full period in z for flag0. For flag05 the
                    // copy is first point-reflected and then shifted the opposite way along x.
                    for (int i = 2; i < 4; i++)
                        {
                        if (flag0)
                            TransformTable[i + 4] = new TransformMatrix(TransformTable[i]).Translate(0, 0, 2 * halfPeriod.z.re);
                        if (flag05)
                            TransformTable[i + 4] = new TransformMatrix(TransformTable[i]).Scale(-1, -1, -1).Reverse().Translate(-2 * halfPeriod.x.im, 0, 0);
                        this.AddGridTransform(TransformTable[i + 4]);
                        }
                    // For three copies with flag0, adds the diagonal y+z shift of entries 2 and 3
                    // and a −z shift of entries 0 and 1, filling indices up to 11.
                    if (Copies == 3 && flag0)
                        {
                        for (int i = 2; i < 4; i++)
                            {
                            TransformTable[i + 6] = new TransformMatrix(TransformTable[i]).Translate(0, 2 * halfPeriodII.y.re, 2 * halfPeriod.z.re);
                            this.AddGridTransform(TransformTable[i + 6]);
                            }
                        for (int i = 0; i < 2; i++)
                            {
                            TransformTable[i + 10] = new TransformMatrix(TransformTable[i]).Translate(0, 0, -2 * halfPeriod.z.re);
                            this.AddGridTransform(TransformTable[i + 10]);
                            }
                        }
                    if (Copies == 3 && flag05)
                        {
                        // This loop and the next each run once, with i = 2 and then i = 0. Each
                        // adds a −z shift and its x-mirror.
                        for (int i = 2; i < 3; i++)
                            {
                            TransformTable[i + 6] = new TransformMatrix(TransformTable[i]).Translate(0, 0, -2 * halfPeriodII.z.im);
                            TransformTable[i + 7] = new TransformMatrix(TransformTable[i]).Translate(0, 0, -2 * halfPeriodII.z.im).Scale(-1, 1, 1);
                            this.AddGridTransform(TransformTable[i + 6]);
                            this.AddGridTransform(TransformTable[i + 7]);
                            }
                        for (int i = 0; i < 1; i++)
                            {
                            TransformTable[i + 10] = new TransformMatrix(TransformTable[i]).Translate(-2 * halfPeriod.x.im, 0, -2 * halfPeriodII.z.im);
                            TransformTable[i + 11] = new TransformMatrix(TransformTable[i]).Translate(-2 * halfPeriod.x.im, 0, -2 * halfPeriodII.z.im).Scale(-1, 1, 1);
                            this.AddGridTransform(TransformTable[i + 10]);
                            this.AddGridTransform(TransformTable[i + 11]);
                            }
                        }
                    }
                }



            }

        /// <summary>
        /// Example: with u = 0, v = 0 gives w = 0, v = −π/2 gives i and v = π/2 gives −i. For any
        /// u, the rows v = ±π/2 land on the unit circle. Node (rTest, Vmin) lands exactly on cP,
        /// and node (−rTest, Vmin) lands on cP_.
        /// </summary>
        protected override Complex DomainGrid(double u, double v)
            {
            Complex w, F;
            double R;
            double rLim = Math.Exp(u);
            w = new Complex(rLim * Math.Cos(v), rLim * Math.Sin(v));
            F = new Complex(w.re + 1, w.im);
            w.re = 1 - w.re;
            w.im = -w.im;
            w = w / F;
            // Points closer than detour to a singular point are pulled toward the origin by the
            // factor 1 + R − detour. That factor is 1 at R = detour and falls to 1 − detour at R =
            // 0. The lower test uses cP and cP_, and the upper test uses their conjugates.
            if (v < 0.0001)
                {
                R = (w - cP).r();
                if (R <= detour)
                    w = w * (1 + R - detour);
                else
                    {
                    R = (w - cP_).r();
                    if (R <= detour)
                        w = w * (1 + R - detour);
                    }
                }
            if (v >= Vmax - 0.0001)
                {
                R = (w - cP.conj()).r();
                if (R <= detour)
                    w = w * (1 + R - detour);
                else
                    {
                    R = (w - cP_.conj()).r();
                    if (R <= detour)
                        w = w * (1 + R - detour);
                    }
                }
            return w;
            }

        /// <summary>
        /// Takes the fractional column of rTest across the Ucount − 1 steps and rounds it down to a
        /// multiple of 6. Example: Umin = −2, Umax = 2, Ucount = 61 and rTest = 0 give floor(2/24 ·
        /// 60) = 5, so iP = 30.
        /// </summary>
        protected void p_Index()
            {
            iP = 6 * (int)Math.Floor((rTest - Umin) / (6 * (Umax - Umin)) * (Ucount - 1));
            }

        /// <summary>
        /// Uses the same map as DomainGrid. The map is its own inverse, so on undetoured nodes the
        /// Gauss value is e^{u+iv}.
        /// </summary>
        protected override Complex Gauss(Complex z)
            {
            Complex w;
            w = new Complex(1 - z.re, -z.im);
            w = w / new Complex(z.re + 1, z.im);
            return (w);
            }
        protected override Complex HPrime(Complex z)
            {
            Complex w, w0;
            double R;
            // The middle node of the grid is z = 0, where the value is its limit; take it at del.
            if (z.re == 0 && z.im == 0) return HPrime(z + del);
            // These three lines build z² + z⁻² − rB, using z⁻² = conj(z²)/|z²|².
            w = z * z;
            w0 = new Complex(z.re, -z.im);
            R = w.re * w.re + w.im * w.im;
            w = new Complex(w.re / R + w.re - rB, -w.im * (1 / R - 1));
            // The square-root branch is chosen with conj(z) as the reference value.
            w = w.squareRootNearer(w0);
            w = w * z;
            // The result is r1 / (z * sqrt(z^2 + z^-2 - rB)).
            return w.inverse() * r1;
            }

        protected override void RedoConstants()
            {
            base.RedoConstants();
            // aa = −1, 0 and 1 give PL = 0, π/4 and π/2. cP is e^{iPL} and cP_ is −e^{−iPL}.
            PL = Math.PI / 4 * (1 + Math.Sin(Math.PI / 2 * aa));
            cP = new Complex(Math.Cos(PL), Math.Sin(PL));
            cP_ = new Complex(-Math.Cos(PL), Math.Sin(PL));
            qP = new Complex(cP * 0.9995);
            // With rB = 2cos 2PL, z² + z⁻² = rB holds exactly at z = ±e^{±iPL}, which are the four
            // detour centres.
            rB = 2 * Math.Cos(2 * PL);
            // rTest = ln tan(PL/2) is the u at which row v = −π/2 reaches cP. At aa = 0 it is
            // about −0.88.
            rTest = Math.Log(Math.Sin(PL) / (1 + Math.Cos(PL)));
            // Example: at aa = 0, detour = (0.035 + 0.0045)/2 = 0.01975.
            detour = (0.05 * (aa + 0.7) + 0.005 * (0.9 - aa)) / 2;
            // Each extra copy shrinks the scale by 7.5%: Copies 1, 2 and 3 give 0.5(1 + aa) times
            // 1, 0.925 and 0.85.
            r1 = 0.5 * (1 + aa) * (1 - 0.075 * (Copies - 1));
            p_Index();
            // These are the indices of the middle node, whose helper value ComputeHalfPeriod
            // doubles.
            um = (int)Math.Floor(Ucount / 2.0);
            vm = (int)Math.Floor(Vcount / 2.0);
            }


        /// <summary>
        /// In surface view, starts from the helper value at node (iP, 0) and integrates from that
        /// node's domain point to a, just before cP on the unit circle. It then adds the path a → b
        /// → c, which passes beside cP and ends just after it, scaled by 0.5 − 0.5i.
        /// </summary>
        protected override ComplexVector3D GetCenter()
            {
            if (wantsToSeeDomain)
                return new ComplexVector3D(ZERO_C, ZERO_C, ZERO_C);
            else
                {
                double dr = 0.005;
                Complex a = new Complex(Math.Cos(PL - dr), Math.Sin(PL - dr));
                Complex b = new Complex(Math.Cos(PL) - 0.7 * dr, Math.Sin(PL) - 0.7 * dr);
                Complex c = new Complex(Math.Cos(PL + dr), Math.Sin(PL + dr));
                ComplexVector3D C;
                C = new ComplexVector3D(HelperArray[iP, 0]);
                C = C + ComplexVectorIntegrator(DomainGrid(Umin + iP * du, Vmin), a, 32);
                ComplexVector3D D;
                D = ComplexVectorIntegrator(a, b, 32);
                D = (D + ComplexVectorIntegrator(b, c, 32)) * new Complex(0.5, -0.5);
                return C + D;
                }
            }

        /// <summary>
        /// Both half-periods keep only chosen components. halfPeriod keeps x.im, z.re and z.im of
        /// the change from the first to the last column of row 0. halfPeriodII keeps x.im, y.re and
        /// z.im from the middle node's helper value doubled.
        /// </summary>
        protected override void ComputeHalfPeriod()
            {
            ComplexVector3D temp1 = HelperToMinimal(HelperArray[Ucount - 1, 0]);
            ComplexVector3D temp2 = HelperToMinimal(HelperArray[0, 0]);
            halfPeriod = temp1 - temp2;
            halfPeriod.x.re = 0;
            halfPeriod.y.re = 0;
            halfPeriod.y.im = 0;
            halfPeriodII = HelperToMinimal(HelperArray[um, vm] * 2);
            halfPeriodII.x.re = 0;
            halfPeriodII.z.re = 0;
            halfPeriodII.y.im = 0;
            }
        protected override Vector3D SurfacePoint(double u, double v)
            {
            // The node index rounds down unless the fractional part is at least 0.75. For example,
            // a fractional index of 4.8 gives node 5, and 4.5 gives node 4.
            int i = (int)Math.Floor(0.25 + (u - Umin) / du);
            int j = (int)Math.Floor(0.25 + (v - Vmin) / dv);
            ComplexVector3D H;
            // The stored helper value at that node is extended by one integration step to the
            // exact (u, v).
            H = HelperArray[i, j] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + i * du, Vmin + j * dv), DomainGrid(u, v));
            ComplexVector3D X;
            X = HelperToMinimal(H);
            if (!wantsToSeeDomain)
                {
                // Column iP and its mirror Ucount − 1 − iP, in rows 0 and Vcount − 1, lie near the
                // four singular points when Umax = −Umin. Those nodes are set to the origin, to
                // each half-period and to their sum or, for flag05, their difference.
                if ((i == iP) && (j == 0))
                    X = new ComplexVector3D(ComplexVector3D.ORIGIN);
                else if ((i == Ucount - 1 - iP) && (j == 0))
                    X = new ComplexVector3D(halfPeriod);
                else if ((i == iP) && (j == Vcount - 1))
                    X = new ComplexVector3D(halfPeriodII);
                else if ((i == Ucount - 1 - iP) && (j == Vcount - 1))
                    {
                    if (flag0)
                        X = new ComplexVector3D(halfPeriod + halfPeriodII);
                    else if (flag05)
                        X = new ComplexVector3D(halfPeriod * -1 + halfPeriodII);
                    }
                // On the two boundary rows, x is zeroed between the pinned columns. Outside them x
                // is kept, while y is set to 0 or halfPeriodII.y and z to 0 or halfPeriod.z,
                // depending on row and side.
                if (flag0)
                    {
                    if (((j == 0) || (j == Vcount - 1)) && ((i > iP) && (i < Ucount - 1 - iP)))
                        X.x.Assign(ZERO_C);
                    if ((j == 0) && (i < iP))
                        {
                        X.Assign(X.x, ZERO_C, ZERO_C);
                        }
                    if ((j == 0) && (i > Ucount - 1 - iP))
                        {
                        X.Assign(X.x, ZERO_C, halfPeriod.z);
                        }
                    if ((j == Vcount - 1) && (i < iP))
                        {
                        X.Assign(X.x, halfPeriodII.y, ZERO_C);
                        }
                    if ((j == Vcount - 1) && (i > Ucount - 1 - iP))
                        {
                        X.Assign(X.x, halfPeriodII.y, halfPeriod.z);
                        }
                    }
                // On the middle stretch of both boundary rows, y and z are fixed instead and x is
                // kept.
                if (flag05)
                    {
                    if ((j == 0) && (i > iP) && (i < Ucount - 1 - iP))
                        X.Assign(X.x, ZERO_C, ZERO_C);
                    if ((j == Vcount - 1) && (i > iP) && (i < Ucount - 1 - iP))
                        X.Assign(X.x, ZERO_C, halfPeriodII.z);
                    }
                }
            // Domain view plots the real and imaginary parts of X.z in the plane.
            if (wantsToSeeDomain)
                return new Vector3D(X.z.re, X.z.im, 0);
            else
                {
                // AFP blends the real and imaginary parts, so AFP = π/2 returns the imaginary part
                // alone.
                if (AFP == 0)
                    return X.re();
                else
                    return X.re() * Math.Cos(AFP) + X.im() * Math.Sin(AFP);
                }


            }

        }



    // ValriLix wrapper/parser segment
    public class DoublyPeriodicJE : ValrilixCSharp.Controller
        {
        Input Index1, Index2, Index3, Umin, Ucount, Vcount, Copies, AA, AFP;
        DoublyPeriodicJE_Minimal MS;
        protected override void ManageInputs()
            {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
            }

        protected override void ManageOutputs()
            {
            AddOutput(ValriLixTypes.Vector);
            }

        /// <summary>
        /// Each call builds a new surface with patch counts one less than the node counts. Umax
        /// mirrors Umin so the pinned columns iP and Ucount − 1 − iP are symmetric, and Copies is
        /// set before Run.
        /// </summary>
        public override void Update()
            {
            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;
            MS = new DoublyPeriodicJE_Minimal(uPatchCount, vPatchCount);
            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = -MS.Umin;
            MS.aa = AA.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.Copies = (int)Copies.GetValueAsDouble();
            MS.Run();
            }

        /// <summary>
        /// Input indices are 1-based. MS exists only after Update has run.
        /// </summary>
        public override Vector3D VectorOutput()
            {
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
            }
        }
    }
