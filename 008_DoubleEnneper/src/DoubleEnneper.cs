/*
 * Exposes a double Enneper minimal surface as a controller: Update builds a fresh
 * DoubleEnneper_Minimal from the current inputs and runs it, and VectorOutput reads one point of
 * that result. Update must run before VectorOutput, because MS is only assigned there.
 */
using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace DoubleEnneper
{
	public partial class DoubleEnneper: Controller
	{
		Input Index1, Index2, Umin, Umax, Vmin, Vmax, Ucount, Vcount, AA, BB, Exponent, AFP;
		DoubleEnneper_Minimal MS;
		#region Inputs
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
			AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
			BB = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
			Exponent = AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
			AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
		}

		#endregion
		#region Outputs
		protected override void ManageOutputs()
		{
			AddOutput(ValriLixTypes.Vector);
		}

		#endregion
		#region Update
		public override void Update()
		{
			// Point counts become patch counts by subtracting one, so a UCount of 21 gives 20
			// patches; the int cast truncates fractional input.
			int puc = (int)Ucount.GetValueAsDouble() - 1;
			int pvc = (int)Vcount.GetValueAsDouble() - 1;

			MS = new DoubleEnneper_Minimal(puc, pvc);
			MS.Umin = Umin.GetValueAsDouble();
			MS.Umax = Umax.GetValueAsDouble();
			MS.Vmin = Vmin.GetValueAsDouble();
			MS.Vmax = Vmax.GetValueAsDouble();

			MS.AFP = AFP.GetValueAsDouble();
			MS.aa = AA.GetValueAsDouble();
			MS.bb = BB.GetValueAsDouble();
			// Set last because the exponent setter recomputes Umin and Umax and replaces the
			// values assigned above; Exponent 3 gives a U range of -1.8125 to 1.8125.
			MS.exponent = (int)Exponent.GetValueAsDouble();
			MS.Run();
		}

		#endregion
		#region Results
		public override Vector3D VectorOutput()
		{
			// The index inputs are 1-based, so an Index1 of 1 reads row 0.
			return MS.Result(
				(int)Index1.GetValueAsDouble() - 1,
				(int)Index2.GetValueAsDouble() - 1);
		}

		#endregion

	} //end of class

}
