/*
 * Wraps a minimal-surface computation as a controller node with ten scalar inputs and one vector
 * output. Each Update reads the grid counts and shape parameters, builds a new
 * CostaHoffmanMeeks_Minimal and runs it. VectorOutput then reads one point of that result through
 * the three index inputs, so Update must have run before any output is requested.
 */
using ValrilixCSharp;
using ValrilixMath;
using System;
using WeierstrassMinimalSurface;

namespace CostaHoffmanMeeks
{
    public class CostaHoffmanMeeks : Controller
    {
        /// <summary>
        /// Index1 to Index3 select the output point as 1-based indices; the other inputs feed the
        /// surface computation in Update.
        /// </summary>
        Input Index1, Index2, Index3, Umin, Umax, Ucount, Vcount, AFP, Exponent, LRP;
        CostaHoffmanMeeks_Minimal MS;
        protected override void ManageInputs()
        {
            //***********************************
            //  Weierstrass 
            //***********************************
            Index1 = this.AddInput("Index1", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.Always);
            Index2 = this.AddInput("Index2", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.Always);
            Index3 = this.AddInput("Index3", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.Always);
            Umin = this.AddInput("Umin", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
            Umax = this.AddInput("Umax", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
            Ucount = this.AddInput("UCount", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
            Vcount = this.AddInput("VCount", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
            AFP = this.AddInput("AFP", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
            Exponent = this.AddInput("Exponent", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
            LRP = this.AddInput("LRP", ValriLixTypes.Scalar, ValrilixCSharp.UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            //***********************************
            //  Weierstrass 
            //***********************************

            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;

            // A new surface object is built on every Update, which replaces the previous one and
            // its computed result.
            MS = new CostaHoffmanMeeks_Minimal(uPatchCount, vPatchCount);

            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = Umax.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            // Exponent is truncated to int; a value of 2.9 becomes 2.
            MS.exponent = (int)Exponent.GetValueAsDouble();
            MS.lrp = LRP.GetValueAsDouble();
            MS.Run();
        }

        /// <summary>
        /// Turns the 1-based index inputs into 0-based ones, so indices 1, 1, 1 read Result(0, 0,
        /// 0). MS is set only in Update, so this needs Update to have run first.
        /// </summary>
        public override Vector3D VectorOutput()
        {
            //***********************************
            //  Weierstrass 
            //***********************************

            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
        }

    }
}
