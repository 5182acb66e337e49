/*
 * Defines a minimal surface from Weierstrass-style data in which Gauss, HPrime and their products
 * are integer powers of z. Their exponents come from exponent and only3 in RedoConstants.
 * DomainGrid maps (u, v) to e^u(cos v + i sin v), so u sets the log radius and v the angle.
 * RedoConstants also sizes the sample grid at six steps per patch.
 */
using System;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace PlanarEnneper
{
    class PlanarEnneper_Minimal : MinimalSurface
    {
        internal int only3, exponent;
        int kW, d3;
        double r1;
        public PlanarEnneper_Minimal(int uPatchCount, int vPatchCount)
            : base(uPatchCount, vPatchCount)
        {
            canShowConjugateSurface = true;
        }

        protected override Complex DomainGrid(double u, double v)
        {
            return new Complex(Math.Exp(u) * Math.Cos(v), Math.Exp(u) * Math.Sin(v));
        }

        protected override Complex Gauss(Complex z)
        {
            return (z.integerPower(kW));
        }

        protected override Complex HPrime(Complex z)
        {
            return (z.integerPower(kW - d3));
        }

        protected override Complex GaussTimesHPrime(Complex z)
        {
            // This equals Gauss times HPrime, since z^kW * z^(kW - d3) = z^(2kW - d3).
            return (z.integerPower(2 * kW - d3));
        }

        protected override Complex GaussInverseTimesHPrime(Complex z)
        {
            // This equals HPrime divided by Gauss, since z^(kW - d3) / z^kW = 1 / z^d3.
            return (z.integerPower(d3)).inverse();

        }

        protected override void RedoConstants()
        {
            base.RedoConstants();

            // With exponent 0, kW is 1 and Gauss is simply z.
            kW = 1 + exponent;
            d3 = only3;
            r1 = 1.0;

            // With 4 patches, Ucount is 25 and du is (Umax - Umin) / 24.
            Ucount = 1 + uPatchCount * 6;
            Vcount = 1 + vPatchCount * 6;

            HelperArray = new ComplexVector3D[Ucount, Vcount];

            du = (Umax - Umin) / (Ucount - 1);
            dv = (Vmax - Vmin) / (Vcount - 1);
        }

        protected override ComplexVector3D GetCenter()
        {
            ComplexVector3D Center = new ComplexVector3D(HelperArray[0, 0]);
            // The center is the first point plus half the last point plus half the middle point of
            // row 0. For a Vcount of 25, these are columns 24 and 12.
            Center += HelperArray[0, (int)Math.Floor(Vcount - 1.0)] *0.5;
            Center += HelperArray[0, (int)Math.Floor(Vcount / 2.0)] * 0.5;
            return Center;
        }
    }
}
