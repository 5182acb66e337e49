/*
 * Feeds scalar inputs into a new minimal-surface object and exposes one of its computed points as
 * the vector output. Update reads the counts and shape parameters, builds the surface, sets its
 * fields and runs it. VectorOutput then indexes the result, so Update must run first, since MS is
 * assigned only there.
 */
using ValrilixCSharp;
using ValrilixMath;

namespace DoublyPeriodicJD
{
    public class DoublyPeriodicJD : Controller
    {
        Input Index1, Index2, Index3, Umin, Ucount, Vcount, Copies, AA, AFP;
        DoublyPeriodicJD_Minimal MS;
        protected override void ManageInputs()// This manages the inputs
        {
            Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
            Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
            Umin = AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
            Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
        }

        protected override void ManageOutputs()// Manages the expected outputs
        {
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            // Counts arrive as doubles, are truncated, and are then reduced by one to give patch
            // counts: UCount 21.0 yields 20.
            int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
            int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;
            // A new surface replaces the old one on every Update, and its fields must be set
            // before Run.
            MS = new DoublyPeriodicJD_Minimal(uPatchCount, vPatchCount);
            MS.Umin = Umin.GetValueAsDouble();
            MS.aa = AA.GetValueAsDouble();
            MS.AFP = AFP.GetValueAsDouble();
            MS.Copies = (int)Copies.GetValueAsDouble();
            MS.Run();
        }

        public override Vector3D VectorOutput()
        {
            // The index inputs are 1-based, so subtracting one makes Index1 = 1 select position 0.
            return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
        }
    }
}
