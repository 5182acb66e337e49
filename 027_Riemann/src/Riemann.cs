/*
 * Turns nine scalar inputs into a Riemann minimal-surface evaluation and exposes one point of it
 * as a vector output. Update builds a new Riemann_Minimal from the counts and parameters, then
 * runs it. VectorOutput looks up a result by three indices and reads the surface that Update
 * stored in MS, so Update must run first.
 */
using ValrilixCSharp;
using ValrilixMath;

namespace Riemann
{
    public class Riemann: Controller
    {
        Input Index1, Index2, Index3, Vmax, Ucount, Vcount, Copies, AFP, AA;
        Riemann_Minimal MS;

        #region ParaGUI methods
        #region inputmanagement

        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Vmax = AddInput("Vmax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);           
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }
        #endregion
        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }
        #endregion
        public override void Update() 
        {
            // UCount and VCount count grid points, so the patch counts are one less; for example,
            // UCount 41 gives 40 patches.
            int uPatchCount = (int)Ucount.GetValueAsDouble()-1;
            int vPatchCount = (int)Vcount.GetValueAsDouble()-1;


            MS = new Riemann_Minimal(uPatchCount,vPatchCount);
            MS.Copies = (int)Copies.GetValueAsDouble();
            MS.Vmax = Vmax.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.AA = AA.GetValueAsDouble();
            MS.Vmin = -MS.Vmax;
           
            MS.Run();
            
        }
        public override Vector3D VectorOutput() 
        {
            // The index inputs are 1-based and are shifted to 0-based here; input values 1,1,1
            // read Result(0,0,0).
            return MS.Result((int)Index1.GetValueAsDouble()-1,(int) Index2.GetValueAsDouble()-1, (int)Index3.GetValueAsDouble()-1); 
        }

    }
}
