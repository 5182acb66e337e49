/*
 * Computes a grid of points on a Weierstrass minimal surface, built from the Gauss function e^z
 * and the constant i, and outputs one of those points as a vector. Update reads the bounds, counts
 * and AFP from the inputs, builds a new surface object and runs it. VectorOutput then returns the
 * point picked by the two index inputs, so it needs Update to have run first.
 */
using System;
using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace Helicoid_Weierstrass
{
    public partial class Helicoid_Weierstrass:Controller
    {
        Input Index1, Index2, Umin, Umax, Vmin, Vmax, Ucount, Vcount, AFP;
        Helicoid_Weierstrass_Minimal MS;
        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umax = AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmin = AddInput("Vmin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmax = AddInput("Vmax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);//0
        }

        public override void Update()
        {
            // The count inputs give points per direction, and patches sit between them, so a
            // UCount of 11 gives 10 patches.
            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;
            // A new surface is built on every update, so earlier results are replaced rather than
            // reused.
            MS = new Helicoid_Weierstrass_Minimal(uPatchCount, vPatchCount);
            MS.Umin = Umin.GetValueAsDouble();MS.Umax = Umax.GetValueAsDouble();
            MS.Vmin = Vmin.GetValueAsDouble();MS.Vmax = Vmax.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.Run();
        }


        public override Vector3D VectorOutput()
        {
            // The index inputs are 1-based. Index1 = 1 and Index2 = 1 select the first grid point,
            // at result position (0, 0).
            return MS.Result((int)Index1.GetValueAsDouble()-1, (int)Index2.GetValueAsDouble()-1);
        }
    }

    internal class Helicoid_Weierstrass_Minimal:MinimalSurface
    {
        public Helicoid_Weierstrass_Minimal(int upatchcount, int vpatchcount)
            : base(upatchcount, vpatchcount)
        {
            canShowConjugateSurface = true;
        }
        protected override Complex Gauss(Complex z)
        {
            return z.Exponential();
        }

        protected override Complex HPrime(Complex z)
        {
            return new Complex(0, 1);
        }
    }
}
