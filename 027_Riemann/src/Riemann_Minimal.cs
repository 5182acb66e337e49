/*
 * Builds a Riemann-type minimal surface from Weierstrass data. The domain strip u in [0, π], v in
 * [-Vmax, Vmax] is mapped by DomainGrid onto the upper half-plane, with Gauss map z and HPrime as
 * the height differential. RedoConstants derives P, the row jP and the middle indices from AA.
 * SurfacePoint integrates from the stored helper grid and pins boundary rows to planes, the origin
 * or halfPeriod. CreateData then adds mirrored and, for Copies 2 or 3, translated copies, and AFP
 * blends real and imaginary parts across the associate family.
 */
using System;
using ValrilixMath;
using WeierstrassMinimalSurface;
namespace Riemann
{
    class Riemann_Minimal : MinimalSurface
    {
        internal double AA;
        /// <summary>
        /// PL equals AA, P is e^PL, and r1 scales HPrime.
        /// </summary>
        double PL, P, r1;
        /// <summary>
        /// jP is the grid row where v = PL, and um and vm are the middle u and v indices.
        /// </summary>
        int jP, um, vm;
        
        public Riemann_Minimal(int uPatchCount, int vPatchCount): base ( uPatchCount,  vPatchCount) 
        {
            canShowConjugateSurface = true;
            wantsToSeeDomain = false;
            Umin = 0;
            Umax = Math.PI;
            Vmin = -Vmax;
        }
       protected override void CreateData()
        {
            base.CreateData();
            DiscardGridTransforms();
            // Slots 0 to 3 hold the identity and three reflections, slots 4 to 7 hold those
            // shifted by +2·halfPeriod, and slots 8 to 11 hold those shifted by −2·halfPeriod.
            TransformMatrix[] gT = new TransformMatrix[12];
            gT[0] = new TransformMatrix();
            if (wantsToSeeDomain == false)
            {
                gT[1] = new TransformMatrix().Scale(-1, 1, -1).SetReverseSurfaceOrientation(true);
                AddGridTransform(gT[1]);
                gT[2] = new TransformMatrix().Scale(1, -1, 1);
                AddGridTransform(gT[2]);
                gT[3] = new TransformMatrix().Scale(-1, -1, -1).SetReverseSurfaceOrientation(true);
                AddGridTransform(gT[3]);
                if (Copies == 2 || Copies == 3)
                {
                    // Each of the four base transforms, including the identity, gets a translated
                    // copy that uses real parts when flag0 is set and imaginary parts when flag05
                    // is set.
                    for (int i = 0; i < 4; i++)
                    {
                        if (flag0)
                            gT[i + 4] = new TransformMatrix(gT[i]).Translate(2 * halfPeriod.x.re, 0, 2 * halfPeriod.z.re);
                        else
                            if (flag05)
                                gT[i + 4] = new TransformMatrix(gT[i]).Translate(2 * halfPeriod.x.im, 0, 2 * halfPeriod.z.im);
                        AddGridTransform(gT[i + 4]);
                    }
                }
                if (Copies == 3)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (flag0)
                            gT[i + 8] = new TransformMatrix(gT[i]).Translate(-2 * halfPeriod.x.re, 0, -2 * halfPeriod.z.re);
                        else
                            if (flag05)
                                gT[i + 8] = new TransformMatrix(gT[i]).Translate(-2 * halfPeriod.x.im, 0, -2 * halfPeriod.z.im);
                        AddGridTransform(gT[i + 8]);
                    }
                }
            }
        }
        protected override Complex DomainGrid(double u, double v)
        {
            // Within eps = 1/32 of the corners (Umin, PL) and (Umax, −PL), u is pushed inward by a
            // linearly tapering amount: at u = 0, v = PL, uue = 0.03125, and at u = eps it is
            // unchanged.
            double eps = 32.0/1024.0;
            double S;
            Complex result;
            S = Math.Exp(v);
            double uue = u;
            if (u<Umin+eps && Math.Abs(v-PL)<eps)
                uue=u+(eps-Math.Abs (v-PL))*((-u+eps+Umin)/eps);
            else
                if (u>Umax-eps && Math.Abs(v+PL)<eps)
                    uue = u -(eps-Math.Abs (v+PL))*((u+eps-Umax)/(eps));
            // e^v·(cos u + i sin u) with u in [0, π] lands in the closed upper half-plane, with
            // modulus e^v.
            result = new Complex(S * Math.Cos(uue), S * Math.Sin(uue));
            return result;
          
        }
        protected void p_Index()
        {
            // This gives the row of v = PL; for example, PL 0, Vmin −2, Vmax 2 and Vcount 41 give
            // floor(0.5·40) = 20.
            jP = (int)Math.Floor((PL - Vmin) / (Vmax - Vmin) * (Vcount - 1));
        }

        protected override Complex Gauss(Complex z)
        {
            return new Complex(z);
        }

        protected override Complex HPrime(Complex z)
        {
            double r;
            r = (z.re * z.re + z.im * z.im);
            // With r = |z|², temp equals 1/z − z + P − 1/P, and the result is r1 / (z·√temp),
            // taking the root nearer I2_C.
            Complex temp = new Complex(z.re / r - z.re + P - 1 / P, -z.im * (1 / r + 1));
            Complex temp2 = temp.squareRootNearer(I2_C);
            temp2 *= z;
            temp2.AssignInvert();
            temp2 *= r1;
            return temp2;
        }

        protected override void RedoConstants()
        {
            base.RedoConstants();
            PL = AA;
            P = Math.Exp(PL);
            r1 = .5;
            p_Index();
            // For example, Ucount 41 gives um = 20.
            um = (int)Math.Floor((Ucount - 1) / 2.0);
            vm = (int)Math.Floor((Vcount - 1) / 2.0);
        }

        protected override ComplexVector3D GetCenter()
        {
            if (wantsToSeeDomain == true)
                return new ComplexVector3D(HelperArray[0, 0] + HelperArray[Ucount-1, 0]*.5);
            ComplexVector3D result, mtp1, mtp2;
            Vector3D re1, im1, re2, im2, at, bt;

            // Samples column 0 nineteen rows above and below jP, so jP must lie between 19 and
            // Vcount − 20. The centre takes x and z from the upper sample's real part and y from
            // the lower one, with the imaginary parts taken the other way round.
            mtp1 = new ComplexVector3D(HelperToMinimal(HelperArray[0, jP + 19]));  
            mtp2 = new ComplexVector3D(HelperToMinimal(HelperArray[0, jP - 19]));
            re1 = new Vector3D(mtp1.re());
            im1 = new Vector3D(mtp1.im());
            re2 = new Vector3D(mtp2.re());
            im2 = new Vector3D(mtp2.im());
            at = new Vector3D(re1.x, re2.y, re1.z);
            bt = new Vector3D(im2.x, im1.y, im2.z);
            result = new ComplexVector3D(at, bt);
            result = MinimalToHelper(result);
            return result;
        }

        protected override void ComputeHalfPeriod()
        {
            // Doubles the helper value at the middle grid point, maps it to surface coordinates
            // and drops its y part, so that translations stay in the x–z plane.
            halfPeriod = new ComplexVector3D(HelperToMinimal(HelperArray[um, vm] * 2));
            halfPeriod.y = MinimalSurface.ZERO_C;  
        }

        protected override Vector3D SurfacePoint(double u, double v)
        {
            ComplexVector3D minPointComplex, pC;

            // The 0.25 offset keeps points lying on a grid line from rounding down a cell; 2.9999
            // gives floor(3.2499) = 3.
            int i = (int)Math.Floor(0.25 + (u - Umin) / du);
            int j = (int)Math.Floor(0.25 + (v - Vmin) / dv);
            // Rows in the same block of six as jP on the u = Umin edge collapse to the origin, and
            // the mirrored block on the Umax edge collapses to halfPeriod.
            if (wantsToSeeDomain==false && i == 0 && Math.Floor(j / 6.0) == Math.Floor(jP / 6.0))
                minPointComplex= new ComplexVector3D(ComplexVector3D.ORIGIN);
            else
                if (wantsToSeeDomain ==false && i == Ucount-1 && Math.Floor(j / 6.0) == Math.Floor((Vcount - 1 - jP) / 6.0))
                {
                    minPointComplex = new ComplexVector3D(halfPeriod); 
                }
                else
                {
                    // Starts from the stored helper value at grid node (i, j) and adds one
                    // integration step to the exact domain point.
                    pC = HelperArray[i, j] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + i * du, Vmin + j * dv), DomainGrid(u, v));
                    minPointComplex = HelperToMinimal(pC);
                    if (wantsToSeeDomain == false)
                    {
                        if (flag0)
                        {
                            // Edge rows on one side of jP are forced into y = 0, and on the other
                            // side onto the vertical line through the origin, or through
                            // halfPeriod on the Umax edge; flag05 swaps the sides.
                            if ((i == 0 && j <= jP)|| (i==Ucount-1 && j>= Vcount-1-jP)) 
                            {
                                minPointComplex.y.Assign(ZERO_C); 
                            }
                            if ((i == 0 && j>jP) )
                                minPointComplex.Assign(ZERO_C, minPointComplex.y, ZERO_C);
                            if ( (i == Ucount-1 && j< Vcount-1-jP))
                                minPointComplex.Assign(halfPeriod.x,minPointComplex.y,halfPeriod.z);
                        }
                        if (flag05)
                        {
                            if ((i == 0 && j > jP) || (i == Ucount - 1 && j < Vcount - 1-jP))
                            {
                                minPointComplex.y.Assign(ZERO_C);
                            }
                            if ((i == 0 && j < jP))
                                minPointComplex.Assign(ZERO_C,minPointComplex.y, ZERO_C);
                        }

                    }
                }
            // AFP 0 gives the surface itself; otherwise Re·cos(AFP) + Im·sin(AFP) gives an
            // associate-family member, and π/2 gives the conjugate.
            if (AFP == 0)
            {
                if (wantsToSeeDomain ==true)
                    return new Vector3D(minPointComplex.z.re, minPointComplex.z.im, 0);
                else
                    return minPointComplex.re();
            }
            else
                return minPointComplex.re() * Math.Cos(AFP) + minPointComplex.im() * Math.Sin(AFP);
                
        }

    }
}
