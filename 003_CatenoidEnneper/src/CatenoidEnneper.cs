/*
 * Builds a minimal surface from scalar inputs and returns one of its grid points as a vector. Each
 * Update creates a fresh CatenoidEnneper_Minimal with the grid counts, parameter bounds and shape
 * constants, then runs it. VectorOutput reads from that instance, so Update must run before
 * VectorOutput. The surface class maps the (u,v) rectangle into the complex plane and supplies the
 * Weierstrass data from constants recomputed in RedoConstants.
 */
using System;
using WeierstrassMinimalSurface;
using ValrilixMath;
using ValrilixCSharp;

namespace CatenoidEnneper
{
    public class CatenoidEnneper : Controller
    {
        Input Index1, Index2, UCount, VCount, Umin, Umax, Vmin, Vmax, AA, Exponent, AFP;
        CatenoidEnneper_Minimal MS;
        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            UCount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            VCount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umax = AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmin = AddInput("Vmin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmax = AddInput("Vmax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Exponent = AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }
        protected override void ManageOutputs()
        {
            AddOutput(ValrilixCSharp.ValriLixTypes.Vector);
        }
        public override void Update()
        {
            // Inputs count grid points and the surface takes patch counts, so one is subtracted;
            // UCount 21 gives 20 patches.
            int uPatchCount = (int)UCount.GetValueAsDouble() - 1;
            int vPatchCount = (int)VCount.GetValueAsDouble() - 1;
            MS = new CatenoidEnneper_Minimal(uPatchCount, vPatchCount);
            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = Umax.GetValueAsDouble();
            MS.Vmin = Vmin.GetValueAsDouble();
            MS.Vmax = Vmax.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.exponent = (int)Exponent.GetValueAsDouble();
            MS.aa = AA.GetValueAsDouble();
            MS.Run();
        }
        public override Vector3D VectorOutput()
        {
            // Both indices are 1-based inputs turned into 0-based grid positions, so Index1 = 1
            // selects the first row.
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1);

        }
    }
    class CatenoidEnneper_Minimal : MinimalSurface
    {
        public int exponent;
        public double aa;
        int ex;
        double a, r1, r2;
        Complex q1;
        public CatenoidEnneper_Minimal(int uPatchCount, int vPatchCount) : base(uPatchCount, vPatchCount) 
        {
            // Update assigns AFP again after construction, so this zero only stays if the instance
            // is used elsewhere.
            AFP = 0.0;
            canShowConjugateSurface = true;
        }
        protected override Complex DomainGrid(double u, double v)
        {
            Complex ans;
            // Polar map z = e^u(cos v + i sin v), so the u range sets the annulus radii and the v
            // range sets the angle swept.
            double p = Math.Exp(u);
            ans = new Complex(p * Math.Cos(v), p * Math.Sin(v));
            return ans;
        }
        protected override Complex Gauss(Complex z)
        {

            // Computes g(z) = r1((a·z)^ex + (a − 3))/z; with a = 1, ex = 2 and z = 1, r1 = 1/4
            // gives (1 − 2)/4 = −0.25.
            Complex ans = new Complex(a * z.re, a * z.im);
            ans.AssignPow(ans, ex);
            ans += q1 ;
            ans *= r1 ;
            ans /= z;

            return ans;
        }
        protected override Complex HPrime(Complex z)
        {
            return Gauss(z) * r2;
        }
        protected override Complex GaussTimesHPrime(Complex z)
        {
            Complex ans = Gauss(z);
            // Squaring g and scaling by r2 equals g·h′, because HPrime is g·r2.
            ans *= ans;
            return ans *r2;

        }

        protected override Complex GaussInverseTimesHPrime(Complex z)
        {
            // h′ = g·r2, so h′/g reduces to the constant r2.
            return new Complex(r2, 0);
        }
        protected override ComplexVector3D GetCenter()
        {
            
            // Takes the helper entry at the floored middle index; Ucount 20 gives index 10.
            return new ComplexVector3D(HelperArray[(int)Math.Floor(Ucount/2.0),(int)Math.Floor(Vcount/2.0)]);
        }
        protected override void RedoConstants()
        {
            // With a = 1 and ex = 2, r1 = 1/4 and r2 = 0.4/(1 + 1) = 0.2.
            base.RedoConstants();
            ex = exponent;
            a = aa;
            r1 = 1 / (3.0 + a * a);
            r2 = .4 / ((1.0 + a * a * ex / 2.0));
            q1 = new Complex(-3.0 + a, 0);
        }

    }
}
