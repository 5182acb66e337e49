/*
 * Maps a parameter pair (u, v) to a 3D point by forming e^(u+iv), building three complex
 * expressions from its powers and projecting each onto angle AA. Update must run before
 * VectorOutput, because it caches Qq, a, b and AA's cosine and sine in shared fields.
 */
using ValrilixCSharp;
using ValrilixMath;
using System;

namespace Kusner_Dihedral_Symmetric
{
    public class Kusner_Dihedral_Symmetric : Controller
    {
        Input U, V, aa, bb;
        double afp, BB, COSafp, SINafp;
        int Pp, Qq;
        Complex a, b;

        //The Inputs
        protected override void ManageInputs()
        {
            U = AddInput("U", ValriLixTypes.Scalar, UpdateMethod.Always);
            V = AddInput("V", ValriLixTypes.Scalar, UpdateMethod.Always);
            aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            bb = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        //The Outputs
        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        //This is called when the Inputs change
        public override void Update()
        {
            afp = aa.GetValueAsDouble();
            BB = bb.GetValueAsDouble();
            Pp = Math.Max((int)Math.Round(BB), 2);
            Qq = Pp - 1;
            a = new Complex((2.0 * Math.Sqrt(2 * Pp - 1)) / Qq, 0.0);
            b = new Complex(0.0, ((double)Qq) / (double)Pp);
            COSafp = Math.Cos(afp);
            SINafp = Math.Sin(afp);
        }

        private static Complex Pow(Complex z, int k)
        {
            Complex zk = new Complex(z);
            // For k of 1 or less the loop is skipped and z itself is returned.
            for (int d = 2; d <= k; ++d) zk *= z;
            return zk;
        }

        //Next, the Vector Output Function
        public override Vector3D VectorOutput()
        {
            double u = U.GetValueAsDouble();
            double v = V.GetValueAsDouble();

            Complex kz = new Complex((Math.Exp(u) * Math.Cos(v)), (Math.Exp(u) * Math.Sin(v)));

            Complex kz_power_Q = Pow(kz, Qq);

            Complex r = Complex.ONE_C / kz_power_Q;
            Complex PLUS = kz_power_Q + r;
            Complex MINUS = kz_power_Q - r;
            // PLUS and MINUS already hold the Qq-th powers, so both values are stepped on to kz^Pp
            // and kz^(-Pp).
            kz_power_Q *= kz;
            r /= kz;
            Complex NUM = kz_power_Q + r;
            Complex DEN = kz_power_Q - r;
            DEN = Complex.ONE_C / (DEN + a);
            Complex PRM1 = Complex.I_C * MINUS;
            PRM1 = DEN * PRM1;
            Complex PRM2 = DEN * PLUS;
            Complex PRM3 = b * NUM;
            PRM3 = DEN * PRM3;

            // Each coordinate is Re(e^(-i·AA)·PRM): the real part times cos AA plus the imaginary
            // part times sin AA.
            double OUTX = COSafp * PRM1.re + SINafp * PRM1.im;
            double OUTY = COSafp * PRM2.re + SINafp * PRM2.im;
            double OUTZ = COSafp * PRM3.re + SINafp * PRM3.im;

            return new Vector3D(OUTX, OUTY, OUTZ);
        }
    }
}
