using System;
using ValrilixCSharp;
using ValrilixMath;
using System.Windows.Forms;

namespace Enneper_Polar
{
    /// <summary>
    /// Each point is (Re(CZb) - Re(z), -Im(CZb) - Im(z), Re(CZa)) with z = u·e^(iv). With AA=1 and
    /// BB=CC=0 this reduces to (Re(z³/3 - z), -Im(z³/3) - Im(z), Re(z²)).
    /// </summary>
    public class Enneper_Polar : Controller
    {
        Input U, V, aa, bb, cc;
        double AA, BB, CC, u, v;
        // the GUI outputs
        // output[0] will be the x value of the point, 
        // output[1] will be the y value of the point, 
        // output[2] will be the z value of the point.

        private static Complex AplusZW(double a, Complex z, Complex w)
        {
            Complex A = new Complex(a, 0);
            return A + (z * w);
        }


        protected override void ManageInputs()
        {
            ///* Add inputs by setting them equal through AddInput.*/
            U = AddInput("U", ValriLixTypes.Scalar, UpdateMethod.Always);
            V = AddInput("V", ValriLixTypes.Scalar, UpdateMethod.Always);
            aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            bb = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
            cc = AddInput("CC", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }
        /* Set Outputs */
        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            // AA, BB and CC are read only in Update, while U and V are read for every point in
            // VectorOutput.
            AA = aa.GetValueAsDouble();
            BB = bb.GetValueAsDouble();
            CC = cc.GetValueAsDouble();
        }

        public override Vector3D VectorOutput()
        {
            /* Take the double values of the Expression inputs */
            u = U.GetValueAsDouble();
            v = V.GetValueAsDouble();
            Complex z = new Complex(u * Math.Cos(v), u * Math.Sin(v));

            // z2 is z² written out by components: (re² - im², 2·re·im).
            Complex z2 = new Complex((z.re*z.re-z.im*z.im) ,(2*z.re*z.im));
            Complex z3 = new Complex(z*z*z);
            Complex c0 = new Complex(0.5*CC, 0);
            Complex c2 = new Complex(CC*CC/7, 0);
            Complex CZa = new Complex();

            // Horner form: AA·z² + (2/3)BB·z³ + (CC/2)·z⁴ after the multiply by z2.
            CZa = AplusZW(AA, z, AplusZW(BB / 1.5, z, c0));
            CZa = z2 * CZa;

            Complex Zg = new Complex();
            Complex CZb = new Complex();
            Zg = z;
            // Horner form: z³·(AA²/3 + (AA·BB/2)z + ((BB²+2·AA·CC)/5)z² + (BB·CC/3)z³ +
            // (CC²/7)z⁴).
            CZb = AplusZW((BB * BB + 2 * AA * CC) / 5, z, AplusZW(BB * CC / 3, z, c2));
            CZb = z3 * AplusZW(AA * AA / 3, z, AplusZW(AA * BB / 2, z, CZb));

            double x = CZb.re - Zg.re;
            double y = -(CZb.im) - Zg.im;
            double zz = CZa.re; 
            return new Vector3D(x, y, zz);
        }
    }
}
