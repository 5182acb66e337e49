using System;
using ValrilixCSharp;
using ValrilixMath;

namespace InvertedBoys
{
    public class InvertedBoys : Controller
    {
        Input U, V, aa;
        double afp, COSafp, SINafp, u, v;
        Complex a, b;


        // Returns a + z * w as a complex number.
        private static Complex AplusZW(double a, Complex z, Complex w)
        {
            Complex A = new Complex(a, 0);
            return A + z * w;
        }



        // Create input slot
        protected override void ManageInputs()
        {
            U = AddInput("U", ValriLixTypes.Scalar, UpdateMethod.Always);
            V = AddInput("V", ValriLixTypes.Scalar, UpdateMethod.Always);
            aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }


        // Create output slot
        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }


        // Perform basic calculations for this object
        public override void Update()
        {
            // AA only updates on switch-on, so its cosine and sine are cached here rather than
            // recomputed for every point.
            afp = aa.GetValueAsDouble();
            COSafp = Math.Cos(afp);
            SINafp = Math.Sin(afp);
            a = new Complex(Math.Sqrt(5), 0);
            b = new Complex(0, 0.66666667); //   b = 2/3 i
        }



        // Return vector information in XYZ form
        public override Vector3D VectorOutput()
        {
            u = U.GetValueAsDouble();
            v = V.GetValueAsDouble();
            // w = e^u(cos v + i sin v); u = 0 puts w on the unit circle, where w^-1 is its
            // conjugate.
            Complex w = new Complex(Math.Exp(u) * Math.Cos(v), Math.Exp(u) * Math.Sin(v));// w = Exp(u + v i)

            Complex w2 = w * w;
            Complex w3 = w * w2;
            Complex w2_inv = Complex.ONE_C / w2; // 1 / w2
            Complex w3_inv = Complex.ONE_C / w3; // 1 / w3

            Complex w2plus = w2 + w2_inv; // w2 + 1 / w2
            Complex w2minus = w2 - w2_inv; // w2 - 1 / w2
            Complex w3plus = w3 + w3_inv; // w3 + 1 / w3
            Complex w3minus = w3 - w3_inv; // w3 - 1 / w3

            // The denominator is w^3 - w^-3 + sqrt(5); it is shared by all three coordinates, so
            // it is computed once per point. Where it reaches zero the division yields non-finite
            // coordinates.
            Complex denom = Complex.ONE_C / (w3minus + a);


            // x(u, v) = Cos(af) * Re(y1) + Sin(af) * Im(y1)
            Complex y1 = Complex.I_C * w2minus;
            y1 = denom * y1;

            // y(u, v) = Cos(af) * Re(y2) + Sin(af) * Im(y2)
            Complex y2 = denom * w2plus;

            // z(u, v) = Cos(af) * Re(y3) + Sin(af) * Im(y3)
            Complex y3 = b * w3plus;
            y3 = denom * y3;


            // Each coordinate is Re*cos(AA) + Im*sin(AA), i.e. the real part of the complex value
            // rotated by -AA; AA = 0 gives the plain real parts.
            double x = COSafp * y1.re + SINafp * y1.im;
            double y = COSafp * y2.re + SINafp * y2.im;
            double z = COSafp * y3.re + SINafp * y3.im;

            return new Vector3D(x, y, z);
        }
    }
}
