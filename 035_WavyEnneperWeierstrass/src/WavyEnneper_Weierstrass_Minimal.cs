/*
 * Defines a minimal surface by overriding the hooks of a Weierstrass-style base class.
 * RedoConstants turns the integer exponents and the polar pair bb, cc into the values ee, ff and
 * b. Gauss evaluates z^ee + b·z^ff from those values. The other derivative hooks all derive from
 * Gauss, with HPrime equal to it.
 */
using System;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace  WavyEnneper_Weierstrass {
    internal partial class WavyEnneper_Weierstrass_Minimal : MinimalSurface {
        internal double bb, cc;
        internal int exponent, higherExponent;
        bool wantsCartesianGrid;
        double ee, ff;
        Complex b;
        public WavyEnneper_Weierstrass_Minimal(int uPatchCount, int vPatchCount)
            : base(uPatchCount, vPatchCount) {
            // A false flag maps (u, v) through DomainGrid's polar branch.
            wantsCartesianGrid = false;   // want polar grid instead
            canShowConjugateSurface = true;
            
        }

        protected override Complex DomainGrid(double u, double v) {
            Complex z;
            if (wantsCartesianGrid)
                z =new Complex(u, v);
            else {
                double r = Math.Exp(u);
                // This is z = e^u(cos v + i sin v). For example, u = 0 and v = π/2 give z ≈ i.
                z =new Complex(r*Math.Cos(v), r*Math.Sin(v));
            }
            return z;  
        }

        protected override Complex Gauss(Complex z) {
            Complex weightz = new Complex();
            Complex weightzff = new Complex();
            Complex sum = new Complex();
            weightz.AssignPow(z, ee);
            weightzff.AssignPow(z, ff);
            // Builds b·z^ff before it is added to z^ee.
            weightzff.AssignTimes(b);
            sum.AssignPlus(weightz, weightzff);
            return sum;
        }

        protected override Complex HPrime(Complex z) {
            return Gauss(z);
        }

        protected override Complex GaussTimesHPrime(Complex z) {
            Complex gauss = Gauss(z);
            // Because HPrime equals Gauss, the product is Gauss squared.
            return gauss*gauss;
        }

        protected override Complex GaussInverseTimesHPrime(Complex z) {
            // With HPrime equal to Gauss, the quotient is exactly 1.
            return new Complex(1, 0);
        }

        protected override void RedoConstants() {
            base.RedoConstants();
            ee = exponent;
            ff = higherExponent;

            // For example, bb = 2 and cc = π/2 give b ≈ 2i.
            b = new Complex(bb*Math.Cos(cc), bb*Math.Sin(cc));

        }

        protected override ComplexVector3D GetCenter() {
            // The middle index comes from Vcount, so Vcount = 9 gives floor(4.5) = 4. The center
            // is then the average of that point and HelperArray[0,0].
            ComplexVector3D midpoint =new ComplexVector3D(HelperArray[0,(int) Math.Floor(Vcount/2.0)]);
            return (midpoint + HelperArray[0,0])*0.5;

        }

    }
}
