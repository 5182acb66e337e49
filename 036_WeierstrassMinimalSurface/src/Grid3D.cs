using ValrilixMath;
using System.Collections.Generic;
namespace WeierstrassMinimalSurface {
	/// <summary>
	/// Samples SurfacePoint on a (uPatchCount+1) by (vPatchCount+1) grid over [Umin,Umax] x
	/// [Vmin,Vmax] and serves optional transformed copies.
	/// </summary>
	public abstract class Grid3D {
		private Vector3D[,] pointsOnSurface;					//result of grid run
		private List<TransformMatrix> transforms;			//these transforms create copies of the surface
		private Vector3D[,,] transformedData;					//storage for transformed copies
		public double Umin, Umax, Vmin, Vmax;//parameter domain
		public int uPatchCount, vPatchCount;//patches in each direction
		public int Ucount;						//uPatchCount + 1
		public int Vcount;						//vPatchCount + 1
		public int Copies;			//transforms.Count
		public double du;							//(Umax - Umin) / uPatchCount
		public double dv;							//(Vmax - Vmin) / vPatchCount

		private bool useIdentityTransform = true;	//append identity transform when applying
/// <summary>
/// default constructor
/// </summary>
		public Grid3D() {
		}
/// <summary>
/// Creates a grid with the given number of patches in each direction
/// </summary>
/// <param name="_uPatchCount">U Patch count.</param>
/// <param name="_vPatchCount">V Patch count.</param>
		public Grid3D(int _uPatchCount, int _vPatchCount) {
			setPatchCount(_uPatchCount, _vPatchCount);
		}
		private void setPatchCount(int _uPatchCount, int _vPatchCount) {
			this.uPatchCount = _uPatchCount;		// Patches Forwards and Backwards
			this.vPatchCount = _vPatchCount;
		}
		public void DiscardGridTransforms() {
			if (transforms != null) {
				transforms = null;
				transformedData = null;
			}
			return;
		}
		public void AddGridTransform(TransformMatrix transform) {
			// A null transform is ignored, so it never adds a copy.
			if (transform == null) return;			//assume it's the identity
			if (transforms == null) transforms = new List<TransformMatrix>();
			transforms.Add(transform);
			// Adding a transform invalidates the stored copies.
			transformedData = null;					//triggers reallocation in ApplyTransform
		}
		public void SetVertex(int uIndex, int vIndex, Vector3D v) {
			this.pointsOnSurface[uIndex, vIndex] = v;
		}
		public void ApplyTransform() {
			Copies = 1;
			if (this.transforms != null) {
				// transformedData is null from AddGridTransform until this call allocates it, so the
				// identity is appended once and a second Run adds no copy.
				if (useIdentityTransform == true && this.transformedData == null) this.transforms.Add(new TransformMatrix());	//identity
				Copies = this.transforms.Count;
			} else return;		//Copies = 1 not good enough
			// Length of a 3D array counts all elements, not the copy count, so this test differs
			// from Copies whenever the grid has more than one point.
			if (this.transformedData == null || this.transformedData.Length != Copies) {
				this.transformedData = new Vector3D[Copies, Ucount, Vcount];
			}
		}
		public void Run() {
			// Sizes and allocates the point array before sampling; every grid node, edges
			// included, is evaluated once.
			CreateData();
			for (int uIndex = 0; uIndex < Ucount; ++uIndex) {
				double u = Umin + uIndex * du;					//actual value
				for (int vIndex = 0; vIndex < Vcount; ++vIndex) {
					double v = Vmin + vIndex * dv;					//actual value
					this.SetVertex(uIndex, vIndex, SurfacePoint(u, v));
				}
			}
			ApplyTransform();
		}
		public virtual Vector3D Result(int _uIndex, int _vIndex, int _copy) {
			if (_uIndex >= 0 && _uIndex < this.Ucount && _vIndex >= 0 && _vIndex < this.Vcount && _copy >= 0 && _copy < this.Copies) {
					// With no transforms only copy 0 passes the range check above.
					if (this.transforms == null) return this.pointsOnSurface[_uIndex, _vIndex];
					return this.transforms[_copy].Apply(this.pointsOnSurface[_uIndex, _vIndex]);
				}
			// Out-of-range indices yield a default vector rather than throwing.
			return new Vector3D();
		}
		public virtual Vector3D Result(int _uIndex, int _vIndex) {
			if (_uIndex >= 0 && _uIndex < this.Ucount && _vIndex >= 0 && _vIndex < this.Vcount)
					return pointsOnSurface[_uIndex, _vIndex];
				return new Vector3D();
		}
		protected abstract Vector3D SurfacePoint(double _u, double _v);
		protected virtual void CreateData() {
			Ucount = 1 + uPatchCount;
			Vcount = 1 + vPatchCount;

			pointsOnSurface = new Vector3D[Ucount, Vcount];
			// Divides by the patch count, so zero patches gives an infinite or NaN step; each
			// patch spans one step, e.g. Umin 0, Umax 2, 4 patches gives du 0.5.
			du = (Umax - Umin) / uPatchCount;
			dv = (Vmax - Vmin) / vPatchCount;
		}
	}
}
