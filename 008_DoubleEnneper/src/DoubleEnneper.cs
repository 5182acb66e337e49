using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace DoubleEnneper
{
	public partial class DoubleEnneper: Controller
	{
		#region Inputs
		protected override void ManageInputs()
		{
			Index1 = AddInput("Index1", ValriLixTypes.constDouble);
			Index2 = AddInput("Index2", ValriLixTypes.constDouble);

			Umin = AddInput("Umin", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			Umax = AddInput("Umax", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			Vmin = AddInput("Vmin", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			Vmax = AddInput("Vmax", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);

			Ucount = AddInput("UCount", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			Vcount = AddInput("VCount", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			AA = AddInput("AA", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			BB = AddInput("BB", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			Exponent = AddInput("Exponent", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
			AFP = AddInput("AFP", ValriLixTypes.constDouble, UpdateMethod.OnLoadOnly);
		}

		#endregion
		#region Outputs
		protected override void ManageOutputs()
		{
			AddOutput(ValriLixTypes.Vector3D);
		}

		#endregion
		#region Update
		public override void Update()
		{
			// Counts are grid points, so one is taken off to get the patch count; a UCount of 11
			// gives 10 patches.
			int puc = (int)Ucount.GetValueAsDouble() - 1;
			int pvc = (int)Vcount.GetValueAsDouble() - 1;

			// A new surface is built on every update, so inputs read only on load still take
			// effect when it is rebuilt.
			MS = new DoubleEnneper_Minimal(puc, pvc);
			MS.Umin = Umin.GetValueAsDouble();
			MS.Umax = Umax.GetValueAsDouble();
			MS.Vmin = Vmin.GetValueAsDouble();
			MS.Vmax = Vmax.GetValueAsDouble();

			MS.AFP = AFP.GetValueAsDouble();
			MS.aa = AA.GetValueAsDouble();
			MS.bb = BB.GetValueAsDouble();
			// Exponent goes in after Umin and Umax, because its setter overwrites both and the
			// user's U bounds are lost.
			MS.exponent = (int)Exponent.GetValueAsDouble();
			MS.Run();
		}

		#endregion
		#region Results
		public override Vector3D VectorOutput()
		{
			// Indices from the user start at one while the surface indexes from zero, so 1,1 reads
			// the first point.
			return MS.Result(
				(int)Index1.GetValueAsDouble() - 1,
				(int)Index2.GetValueAsDouble() - 1);
		}

		#endregion

	} //end of class

}
