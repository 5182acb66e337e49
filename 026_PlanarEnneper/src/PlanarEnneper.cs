/*
 * Exposes a minimal-surface computation as a controller node with one vector output. The range,
 * count and shape inputs configure a new PlanarEnneper_Minimal on each Update, which then runs it.
 * VectorOutput reads one computed point, chosen by the two index inputs. Update must run before
 * VectorOutput, because VectorOutput reads the object that Update creates.
 */
using ValrilixMath;
using ValrilixCSharp;
using WeierstrassMinimalSurface;

namespace PlanarEnneper
{
    public class PlanarEnneper : Controller
    {
        Input Index1, Index2, Umin, Umax, Vmin, Vmax, Ucount, Vcount, Only3, Exponent, AFP;
        PlanarEnneper_Minimal MS;
        protected override void ManageInputs()
        {
            // Only the two index inputs use UpdateMethod.Always; every other input is
            // ByController.
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Umax = AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmin = AddInput("Vmin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vmax = AddInput("Vmax", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);

            Only3 = AddInput("Only3", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Exponent = AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            // Counts are truncated to int and reduced by one to give patch counts. For a UCount of
            // 5 this passes 4, which RedoConstants expands to 1 + 4 * 6 = 25 grid points.
            int uPatchCount = (int)(Ucount.GetValueAsDouble()) - 1;
            int vPatchCount = (int)(Vcount.GetValueAsDouble()) - 1;
            // A fresh surface is built on each call, so nothing carries over between runs, and
            // every parameter is set before Run.
            MS = new PlanarEnneper_Minimal(uPatchCount, vPatchCount);
            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = Umax.GetValueAsDouble();
            MS.Vmin = Vmin.GetValueAsDouble();
            MS.Vmax = Vmax.GetValueAsDouble();
            MS.only3 = (int)Only3.GetValueAsDouble();
            MS.exponent = (int)Exponent.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.Run();
        }

        /// <summary>
        /// Returns the <code>Vector3D</code> output value.
        /// </summary>
        public override Vector3D VectorOutput()
        {
            // The indices are 1-based, so Index1 = 1 and Index2 = 1 read Result(0, 0).
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1);
        }

    }

}
