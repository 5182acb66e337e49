using System;
using ValrilixMath;
namespace WeierstrassMinimalSurface {
	public abstract partial class MinimalSurface {
		/// <summary>
		/// Fills HelperArray with the integral of ComplexVectorFunction from one base node to every
		/// helper node, node to node along grid lines: along the first u-line, then up each column
		/// (iFirstInHelper); with iBeginMiddleInHelper the u-line is the middle one and each column
		/// runs up and down from it; otherwise along the first v-line, then along each row. The
		/// centre from GetCenter is then subtracted from every node.
		/// </summary>
		protected virtual void createHelperArray() {
			int jBase = iBeginMiddleInHelper ? (int)Math.Floor((Vcount - 1) / 2.0) : 0;
			HelperArray[0, jBase] = new ComplexVector3D();
			distFrom0 = DomainGrid(Umin, Vmin + jBase * dv).r();
			if (iFirstInHelper || iBeginMiddleInHelper) {
				for (int i = 1; i < Ucount; ++i) HelperStep(i - 1, jBase, i, jBase);
				for (int i = 0; i < Ucount; ++i) {
					for (int j = jBase + 1; j < Vcount; ++j) HelperStep(i, j - 1, i, j);
					for (int j = jBase - 1; j >= 0; --j) HelperStep(i, j + 1, i, j);
				}
			}
			else {
				for (int j = 1; j < Vcount; ++j) HelperStep(0, j - 1, 0, j);
				for (int j = 0; j < Vcount; ++j)
					for (int i = 1; i < Ucount; ++i) HelperStep(i - 1, j, i, j);
			}
			ComplexVector3D center = GetCenter();
			for (int i = 0; i < Ucount; ++i)
				for (int j = 0; j < Vcount; ++j) HelperArray[i, j] = HelperArray[i, j] - center;
		}
		private void HelperStep(int iFrom, int jFrom, int i, int j) {
			Complex z = DomainGrid(Umin + i * du, Vmin + j * dv);
			HelperArray[i, j] = HelperArray[iFrom, jFrom] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + iFrom * du, Vmin + jFrom * dv), z);
			distFrom0 = Math.Min(distFrom0, z.r());
		}
	}
}
