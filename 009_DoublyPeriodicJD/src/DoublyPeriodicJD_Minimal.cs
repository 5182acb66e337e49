/*
 * Builds a minimal surface from data on the right half of the unit disk, whose rim carries branch
 * points at angles ±PL that aa moves. RedoConstants derives PL and the HPrime coefficients, and
 * ComputeHalfPeriod turns stored HelperArray values into two translation vectors. SurfacePoint
 * integrates one step from the nearest stored grid value, remixes the components and pins rim
 * points onto lines. CreateData adds mirrored and shifted copies of the patch for preview, using
 * those half periods.
 */
using ValrilixMath;
using WeierstrassMinimalSurface;
using System;

// Minimal surface with multi-copies for preview.

namespace DoublyPeriodicJD
{
    internal class DoublyPeriodicJD_Minimal : MinimalSurface
    {
        private double rB, r1;
        private int um, vm;
        public double aa;
        double PL;
        Complex cP, qP;
        ComplexVector3D halfPeriodII;

        public DoublyPeriodicJD_Minimal(int upatchcount, int vpatchcount)
            : base(upatchcount, vpatchcount)// Constructor
        {
            //Grid AND Surface definition
            Umax = 0.0;
            // With Umax at 0 the radius e^u never exceeds 1, and v from -π/2 to π/2 spans the
            // right half of the unit disk.
            Vmin = -Math.PI / 2.0;
            Vmax = Math.PI / 2.0;

            wantsToSeeDomain = false; //default state
            canShowConjugateSurface = true;
        }
        protected override void CreateData()
        {
            base.CreateData();
            DiscardGridTransforms();
            // t[0] is the identity: it is never added itself, but it seeds t[4] and t[8], so the
            // unmoved piece is copied too.
            TransformMatrix[] t = new TransformMatrix[40];
            t[0] = new TransformMatrix();
            TransformMatrix invT = new TransformMatrix();
            Vector3D P;
            if (!wantsToSeeDomain)
            {
                if (flag0)
                {
                    // Scaling by ±1 gives the symmetries: (1,1,-1) mirrors z, (-1,-1,1) is a
                    // half-turn about the z axis and (-1,-1,-1) is the point reflection. The
                    // flag05 branch uses the same three with the first two swapped.
                    t[1] = new TransformMatrix().Scale(1.0, 1.0, -1.0);
                    t[2] = new TransformMatrix().Scale(-1.0, -1.0, 1.0).Reverse();
                    t[3] = new TransformMatrix().Scale(-1.0, -1.0, -1.0).Reverse();
                }
                else if (flag05)
                {
                    t[1] = new TransformMatrix().Scale(-1.0, -1.0, 1.0).Reverse();
                    t[2] = new TransformMatrix().Scale(1.0, 1.0, -1.0);
                    t[3] = new TransformMatrix().Scale(-1.0, -1.0, -1.0).Reverse();
                }

                AddGridTransform(t[1]);
                AddGridTransform(t[2]);
                AddGridTransform(t[3]);

                P = new Vector3D();
                if (flag0)
                {
                    invT = new TransformMatrix().Scale(1.0, -1.0, -1.0).Reverse();
                    P.z = halfPeriodII.z.re;
                }
                else if (flag05)
                {
                    invT = new TransformMatrix().Scale(-1.0, 1.0, 1.0);
                    P.x = halfPeriodII.x.im;
                }

                for (int i = 0; i < 4; i++)
                {
                    // Each piece t[0..3] is combined with invT and shifted by P, a component of
                    // halfPeriodII, filling t[4..7].
                    t[i + 4] = new TransformMatrix(t[i]).LeftMultiplyBy(invT).Translate(P);
                    AddGridTransform(t[i + 4]);
                }

                // Only Copies == 2 adds a second layer, mapping t[0..7] by invi2 and shifting them
                // by P2 into t[8..15].
                if (Copies == 2)
                {
                    TransformMatrix invi2 = new TransformMatrix();
                    Vector3D P2 = new Vector3D();
                    if (flag0)
                    {
                        invi2 = new TransformMatrix().Scale(-1.0, -1.0, 1.0).Reverse();
                        P2.y = 2.0 * halfPeriod.y.re;
                    }
                    else if (flag05)
                    {
                        invi2 = new TransformMatrix().Scale(-1.0, 1.0, 1.0);
                        P2.x = 3.0 * halfPeriodII.x.im;
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        t[i + 8] = new TransformMatrix(t[i]).LeftMultiplyBy(invi2).Translate(P2);
                        AddGridTransform(t[i + 8]);
                    }
                }
            }
        }
        /// <summary>
        /// Maps (u,v) to e^u·e^{iv}. On the rim row the radius is pulled in within 0.04 rad of ±PL
        /// to keep grid points off the branch points e^{±iPL}: v = PL gives R = 0.96, v = PL + 0.02
        /// gives 0.98, and |v − PL| ≥ 0.04 leaves R = 1.
        /// </summary>
        protected override Complex DomainGrid(double u, double v)
        {
            Complex gr;
            double R = Math.Exp(u);

            if (u > Umax - 0.001)
            {
                R -= Math.Max(Math.Max(0.0, 0.04 - Math.Abs(v - PL)), 0.04 - Math.Abs(v + PL));
            }

            gr = new Complex(R * Math.Cos(v), R * Math.Sin(v));
            return gr;
        }
        public int jP;
        protected void p_Index()
        {
            // (Vcount − 1) / 6 is integer division, so jP is a v index rounded down to a multiple
            // of 6 near PL: Vcount 61 and PL = π/4 give 0.75 · 10 = 7.5, then floor 7 and jP = 42.
            jP = 6 * (int)Math.Floor((PL - Vmin) / (Vmax - Vmin) * ((Vcount - 1) / 6));
        }
        protected override Complex Gauss(Complex z)
        {
            return new Complex(z);
        }
        /// <summary>
        /// Returns r1 / (z·sqrt(z² + 1/z² − rB)), with 1/z² built as conj(z²)/|z²|². The radicand
        /// vanishes where z² = e^{±2iPL}, which in this domain is at e^{±iPL}. The root is picked
        /// by nearness to conj(z).
        /// </summary>
        protected override Complex HPrime(Complex z)
        {
            Complex r = z * z;
            Complex rbar = new Complex(z.re, -z.im);
            double m2 = r.re * r.re + r.im * r.im;
            r = new Complex(r.re / m2 + r.re - rB, -r.im * (1.0 / m2 - 1.0));
            r = r.squareRootNearer(rbar);
            r *= z;
            return r.inverse() * r1;
        }
        protected override void RedoConstants()
        {
            base.RedoConstants();
            // PL runs from 0 at aa = −1, through π/4 at aa = 0, to π/2 at aa = 1. qP sits just
            // inside the branch point cP.
            PL = Math.PI / 4.0 * (1 + Math.Sin(Math.PI / 2.0 * aa));
            cP = new Complex(Math.Cos(PL), Math.Sin(PL));
            qP = new Complex(cP * 0.99995);
            rB = 2.0 * Math.Cos(2.0 * PL);
            r1 = 0.5;
            p_Index();
            um = (int)Math.Floor(Ucount - 1.0);
            vm = (int)Math.Floor(Vcount / 2.0);
        }

        /// <summary>
        /// Outside the domain view the centre is the stored value at rim index jP plus a 32-step
        /// integral to qP, stopping short of the singular point.
        /// </summary>
        protected override ComplexVector3D GetCenter()
        {
            if (wantsToSeeDomain) return new ComplexVector3D(ZERO_C, ZERO_C, ZERO_C);
            else {
                ComplexVector3D P = new ComplexVector3D(HelperArray[Ucount - 1, jP]);
                P += ComplexVectorIntegrator(DomainGrid(Umax, Vmin + jP * dv), qP, 32);
                return P;
            }
        }
        protected override void ComputeHalfPeriod()
        {
            // Stored values are doubled, and x and y are recombined as in SurfacePoint, leaving
            // halfPeriod with zero x and halfPeriodII with zero y.
            halfPeriod = new ComplexVector3D(HelperArray[um, vm] * 2.0);
            halfPeriod.Assign(ZERO_C, (halfPeriod.y + halfPeriod.x) * I_C, halfPeriod.z);
            halfPeriodII = new ComplexVector3D(HelperArray[Ucount - 1, Vcount - 1] * 2.0);
            ComplexVector3D tempP2 = new ComplexVector3D(HelperArray[Ucount - 1, 0] * 2.0);
            halfPeriodII.Assign(tempP2.y - tempP2.x, ZERO_C, halfPeriodII.z);
        }
        protected override Vector3D SurfacePoint(double u, double v)
        {
            ComplexVector3D P;
            ComplexVector3D basePoint;
            // The 0.25 offset rounds up once the fraction passes 0.75: 2.7 steps gives index 2 and
            // 2.8 gives 3.
            int i = (int)Math.Floor(0.25 + (u - Umin) / du);
            int j = (int)Math.Floor(0.25 + (v - Vmin) / dv);

            // The rim nodes at jP and at its mirror Vcount − 1 − jP are fixed at the origin and at
            // halfPeriod instead of being integrated.
            if (!wantsToSeeDomain && i == Ucount - 1 && j == jP) P = new ComplexVector3D(ComplexVector3D.ORIGIN);
            else if (!wantsToSeeDomain && i == Ucount - 1 && j == Vcount - 1 - jP) P = new ComplexVector3D(halfPeriod);
            else
            {
                basePoint = HelperArray[i, j] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + i * du, Vmin + j * dv), DomainGrid(u, v));
                P = new ComplexVector3D(basePoint.y - basePoint.x, (basePoint.y + basePoint.x) * I_C, basePoint.z);
                if (!wantsToSeeDomain) //              Need to change Zcomponent for patches on the 4 boundary
                {
                    if (flag0)// axial symmetry 0 degree
                    {
                        // Under flag0 the rim gets z = 0 between the mirror index and jP, x = y =
                        // 0 beyond jP, and halfPeriod's x and y below the mirror index.
                        if (i == Ucount - 1 && j <= jP && j >= Vcount - 1 - jP) P.z.Assign(ZERO_C);//Re(R)=0
                        if (i == Ucount - 1 && j > jP)// axis 1 & 2 , arcs 1-3 circle
                        {
                            P.Assign(ZERO_C, ZERO_C, P.z);
                        }
                        if (i == Ucount - 1 && j < Vcount - 1 - jP) // axis 4 & 3 ,arcs 4-2 circle
                        {
                            P.Assign(halfPeriod.x, halfPeriod.y, P.z);
                        }
                    }
                    if (flag05)//case 0.5
                    {
                        if (i == Ucount - 1 && j > jP)//axis 1 ,arcs 1-3-2 closed circle
                            P.z.Assign(ZERO_C);
                        if (i == Ucount - 1 && j < Vcount - 1 - jP) // axis 4 & 3 ,arcs 4-2 circle
                            P.z.Assign(halfPeriod.z);
                    }
                }
            }
            // The domain view plots P.z in the plane; otherwise AFP blends the real and imaginary
            // parts, so 0 gives the real part and π/2 the imaginary part.
            if (wantsToSeeDomain) return new Vector3D(P.z.re, P.z.im, 0.0);
            else if (AFP == 0.0) return P.re();
            else return P.re() * Math.Cos(AFP) + P.im() * Math.Sin(AFP);
        }
    }
}
