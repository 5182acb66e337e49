using ValrilixMath;
using ValrilixCSharp;
using WeierstrassMinimalSurface;

namespace PlanarEnneper
{
    public class PlanarEnneper : Controller
    {
        protected override void ManageInputs()
        {
            Index1 = AddInput("Index1", ValriLixTypes.Number, UpdateMethod.Update);
            Index2 = AddInput("Index2", ValriLixTypes.Number, UpdateMethod.Update);
            Umin = AddInput("Umin", ValriLixTypes.Number, UpdateMethod.Reset);
            Umax = AddInput("Umax", ValriLixTypes.Number, UpdateMethod.Reset);
            Vmin = AddInput("Vmin", ValriLixTypes.Number, UpdateMethod.Reset);
            Vmax = AddInput("Vmax", ValriLixTypes.Number, UpdateMethod.Reset);
            Ucount = AddInput("UCount", ValriLixTypes.Number, UpdateMethod.Reset);
            Vcount = AddInput("VCount", ValriLixTypes.Number, UpdateMethod.Reset);

            Only3 = AddInput("Only3", ValriLixTypes.Number, UpdateMethod.Reset);
            Exponent = AddInput("Exponent", ValriLixTypes.Number, UpdateMethod.Reset);
            AFP = AddInput("AFP", ValriLixTypes.Number, UpdateMethod.Reset);
        }

        protected override void ManageOutputs()
        {
            AddOutput(ValriLixTypes.Vector3D);
        }

        public override void Update()
        {
            // UCount and VCount are point counts, so one is subtracted to pass patch counts; the
            // surface then samples 1 + 6 * patches points per side.
            int U = (int)(Ucount.GetValueAsDouble()) - 1;
            int V = (int)(Vcount.GetValueAsDouble()) - 1;
            // Every call builds and runs a fresh surface, so changing any input, even just an
            // index, recomputes the whole grid.
            MS = new PlanarEnneper_Minimal(U, V);
            MS.Umin = Umin.GetValueAsDouble();
            MS.Umax = Umax.GetValueAsDouble();
            MS.Vmin = Vmin.GetValueAsDouble();
            MS.Vmax = Vmax.GetValueAsDouble();
            // Only3 and Exponent are truncated to integers here because they become powers in the
            // Weierstrass formulas.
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
            // Index1 and Index2 are one-based; with UCount 3 the valid Index1 range is 1 to 13,
            // since the grid has 1 + 2 * 6 points.
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1);
        }

    }

}
