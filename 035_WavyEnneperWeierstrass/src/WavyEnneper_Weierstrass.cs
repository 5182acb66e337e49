/*
 * Exposes a wavy Enneper-style minimal surface as a controller that yields one grid point as a
 * vector. ManageInputs registers thirteen scalar inputs; every one except the two index inputs
 * updates by controller. Update reads them into a freshly built surface object and runs it.
 * VectorOutput then picks one point from that result. Update must therefore run before
 * VectorOutput, because MS stays null until the first Update.
 */
using ValrilixCSharp;

namespace WavyEnneper_Weierstrass {
    public partial class WavyEnneper_Weierstrass :Controller {
        Input Index1, Index2, Umin, Umax, Vmin, Vmax, Ucount, Vcount, BB, CC, Exponent, HigherExponent, AFP;
        WavyEnneper_Weierstrass_Minimal MS;
        protected override void ManageInputs() {
            Index1 =AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 =AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin =AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umax =AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmin =AddInput("Vmin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmax =AddInput("Vmax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount =AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount =AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            BB =AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
            CC =AddInput("CC", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Exponent =AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
            HigherExponent =AddInput("HigherExponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP =AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }
        protected override void ManageOutputs() {
            AddOutput(ValriLixTypes.Vector);
        }
        public override void Update() {
            // Counts are truncated and then reduced by one to get patch counts, so a UCount of
            // 10.7 gives 9 patches.
            var uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            var vPatchCount = (int)Vcount.GetValueAsDouble() - 1;
            // A new surface object is built on every Update, so no state carries over from the
            // previous run.
            MS =new WavyEnneper_Weierstrass_Minimal(uPatchCount, vPatchCount);
            MS.Umin =Umin.GetValueAsDouble();
            MS.Umax =Umax.GetValueAsDouble();
            MS.Vmin =Vmin.GetValueAsDouble();
            MS.Vmax =Vmax.GetValueAsDouble();
            MS.higherExponent =(int)HigherExponent.GetValueAsDouble();
            MS.bb =BB.GetValueAsDouble();
            MS.cc =CC.GetValueAsDouble();
            MS.exponent =(int)Exponent.GetValueAsDouble();
            MS.higherExponent =(int)HigherExponent.GetValueAsDouble();
            MS.AFP =AFP.GetValueAsDouble();
            // Run is called only after all parameters are assigned, which is why it is the last
            // step.
            MS.Run(); 
        }
        public override ValrilixMath.Vector3D VectorOutput() {
            // The index inputs are 1-based and are truncated, so Index1 = 1 and Index2 = 3 read
            // Result(0, 2).
            return MS.Result( (int)Index1.GetValueAsDouble() - 1,  (int)Index2.GetValueAsDouble() - 1); 
        }
    }
}
