using System;

namespace ValrilixMath {
	/**
	 * Affine 3x4 transformation matrix whose fourth column is an additive
	 * translation vector.
	 * <br><br>
	 * The constructor defines the identity matrix.
	 */
	public class TransformMatrix {

		double[,] matrix;
		
		bool reverseSurfaceOrientation;
		public TransformMatrix() {
			// The fourth column holds the translation; the implied bottom row is (0,0,0,1).
			matrix = new double[3,4];
			matrix[0,0] = matrix[1,1] = matrix[2,2] = 1;
			reverseSurfaceOrientation = false;
		}
		/**
		 * Copies a TransformMatrix.
		 * @param m the TransformMatrix to copy.
		 */
		public TransformMatrix(TransformMatrix m) {
            // A null source produces the identity, the same as the default constructor.
            if (m == null) {
                matrix = new double[3, 4];
                matrix[0, 0] = matrix[1, 1] = matrix[2, 2] = 1;
                reverseSurfaceOrientation = false;
            } else {
                matrix = new double[3, 4];
                for (int i = 0; i < 3; i++) {
                    for (int j = 0; j < 4; j++) {
                        matrix[i, j] = m.matrix[i, j];
                    }
                }
                reverseSurfaceOrientation = m.reverseSurfaceOrientation;
            }
		}
		/** defines a transformation matrix given its nontrivial components */
		public static TransformMatrix SetTransformMatrix(double a0, double a1, double a2, double a3,
			double b0, double b1, double b2, double b3, double c0, double c1, double c2, double c3,
			bool or) {
			TransformMatrix m = new TransformMatrix();
			m.matrix[0,0] = a0; m.matrix[0,1] = a1; m.matrix[0,2] = a2; m.matrix[0,3] = a3;
			m.matrix[1,0] = b0; m.matrix[1,1] = b1; m.matrix[1,2] = b2; m.matrix[1,3] = b3;
			m.matrix[2,0] = c0; m.matrix[2,1] = c1; m.matrix[2,2] = c2; m.matrix[2,3] = c3;
			m.reverseSurfaceOrientation = or;
			return m;
		}
		/**
		 * The first 3 components of each of the 3 rows of this matrix are the corresponding
		 * columns of this matrix. The matrix is actually 3x4 where the fourth column
		 * is just an additive constant vector for affine transformations.
		 */
		public Vector3D Row1 {
			// Despite the name, RowN returns column N-1 of the 3x4 array.
			get {
				return new Vector3D(matrix[0,0],matrix[1,0],matrix[2,0]);
			}
			set {
				matrix[0,0] = value.x; matrix[1,0] = value.y; matrix[2,0] = value.z;
			}
		}
		public Vector3D Row2 {
			get {
				return new Vector3D(matrix[0,1],matrix[1,1],matrix[2,1]);
			}
			set {
				matrix[0,1] = value.x; matrix[1,1] = value.y; matrix[2,1] = value.z;
			}
		}
		public Vector3D Row3 {
			get {
				return new Vector3D(matrix[0,2],matrix[1,2],matrix[2,2]);
			}
			set {
				matrix[0,2] = value.x; matrix[1,2] = value.y; matrix[2,2] = value.z;
			}
		}
		/**
		 * The first 3 components of each of the 3 rows of this matrix are the corresponding
		 * columns of this matrix. The matrix is actually 3x4 where the fourth column
		 * is just an additive constant vector for affine transformations. The 3x3
		 * matrix is normally rigid although it's possible to scale it too, either
		 * as a whole or 3 different amounts along the 3 different axes.
		 */
		public Vector3D Row4 {
			get {
				return new Vector3D(matrix[0,3],matrix[1,3],matrix[2,3]);
			}
			set {
				matrix[0,3] = value.x; matrix[1,3] = value.y; matrix[2,3] = value.z;
			}
		}
		/** usual meaning of equals but not related to hashCode */
		public override bool Equals(Object obj) {
			if (obj==null) return false;
			if (!(obj is TransformMatrix)) return false;
			TransformMatrix m = obj as TransformMatrix;
			// Only the matrix entries are compared; the reverseSurfaceOrientation flag is ignored.
			double[,] mm = m.matrix;
			for (int i=0; i<3; i++) {
				for (int j=0; j<4; j++)
					if (mm[i,j] != matrix[i,j]) return false;
			}
			return true;
		}
		/** Transforms Vector3 via this matrix. Assumes w component = 1.
		 * @param vec Vector3 to be transformed.
		 * @return result of transforming vec by this matrix. */
		public Vector3D Apply(Vector3D vec) {
			return new Vector3D(
				matrix[0,0]*vec.x + matrix[0,1]*vec.y + matrix[0,2]*vec.z + matrix[0,3],
				matrix[1,0]*vec.x + matrix[1,1]*vec.y + matrix[1,2]*vec.z + matrix[1,3],
				matrix[2,0]*vec.x + matrix[2,1]*vec.y + matrix[2,2]*vec.z + matrix[2,3]);
		}
		/** Transforms a normal in place via the linear part of this matrix,
		 * negating it if the surface orientation is reversed.
		 * @param N  the normal to transform
		 * @return N after transforming it by this matrix. */
		public Vector3D ApplyToNormal(Vector3D N) {
			// The translation column is left out, since normals are directions. This is not the
			// inverse transpose, so the result is only a true normal under rotations or uniform
			// scaling.
			Vector3D v = new Vector3D(
				matrix[0,0]*N.x + matrix[0,1]*N.y + matrix[0,2]*N.z,
				matrix[1,0]*N.x + matrix[1,1]*N.y + matrix[1,2]*N.z,
				matrix[2,0]*N.x + matrix[2,1]*N.y + matrix[2,2]*N.z);
			// N is overwritten in place and also returned.
			N.Assign(v);
			if (reverseSurfaceOrientation) N.Negate();
			return N;
		}
		/** Is the surface orientation inverted by the current transform
		 * matrix? If so the remembered surface normal should also be
		 * inverted. */
		public bool GetReverseSurfaceOrientation() { return reverseSurfaceOrientation; }
		public TransformMatrix SetReverseSurfaceOrientation(bool reverseSurfaceOrientation) {
            this.reverseSurfaceOrientation = reverseSurfaceOrientation;
			return this;
		}
		/** Toggles the surface orientation reversal of this matrix. This flips the
		 * result of applying this matrix to a surface normal. 
		 * Returns this object, i.e. it's not side-effect-free. */
		public TransformMatrix Reverse() {
			reverseSurfaceOrientation = !reverseSurfaceOrientation;
			return this;
		}

		/** Result is THIS followed by a scaling by a factor of s. **/
		public TransformMatrix Scale(double s) { return Scale(s,s,s); }
		/** Result is THIS followed by a scaling by a factor of sx, etc. **/
		public TransformMatrix Scale(double sx, double sy, double sz) {
			// Scaling whole rows, including the translation, applies the scale after the existing
			// transform.
			matrix[0,0] *= sx; matrix[0,1] *= sx; matrix[0,2] *= sx; matrix[0,3] *= sx;
			matrix[1,0] *= sy; matrix[1,1] *= sy; matrix[1,2] *= sy; matrix[1,3] *= sy;
			matrix[2,0] *= sz; matrix[2,1] *= sz; matrix[2,2] *= sz; matrix[2,3] *= sz;
			return this;
		}

		/** Result is this followed by the translation specified by tx, ty, and tz. **/
		public TransformMatrix Translate(double tx, double ty, double tz) {
			matrix[0,3] += tx; matrix[1,3] += ty; matrix[2,3] += tz;
			return this;
		}
		/** Result is this followed by the translation specified by v. **/
		public TransformMatrix Translate(Vector3D v) {
			if (v!=null) {
				matrix[0,3] += v.x; matrix[1,3] += v.y; matrix[2,3] += v.z;
			}
			return this;
		}
		/** Changes the translation of this to vt. **/
		public TransformMatrix SetTranslation(Vector3D vt) {
			if (vt==null) {
				matrix[0,3] = matrix[1,3] = matrix[2,3] = 0;
			}
			else {
				matrix[0,3] = vt.x; matrix[1,3] = vt.y; matrix[2,3] = vt.z;
			}
			return this;
		}
		/** Changes the translation of this to that specified in x, y, and z. **/
		public TransformMatrix SetTranslation(double x, double y, double z) {
			matrix[0,3] = x; matrix[1,3] = y; matrix[2,3] = z;
			return this;
		}
		/** Result is this after rotation about Z axis. **/
		public TransformMatrix RotateZ(double degrees) {
			// z axis is unchanged

			double angle = degrees*Math.PI/180.0;
			double tcos = Math.Cos(angle);
			double tsin = Math.Sin(angle);
			double tx;
			// x and y axes are rotated.
			tx = tcos*matrix[0,0] + tsin*matrix[1,0];
			matrix[1,0] = -tsin*matrix[0,0] + tcos*matrix[1,0];
			matrix[0,0] = tx;

			tx = tcos*matrix[0,1] + tsin*matrix[1,1];
			matrix[1,1] = -tsin*matrix[0,1] + tcos*matrix[1,1];
			matrix[0,1] = tx;

			tx = tcos*matrix[0,2] + tsin*matrix[1,2];
			matrix[1,2] = -tsin*matrix[0,2] + tcos*matrix[1,2];
			matrix[0,2] = tx;

			// The translation column is rotated too, so earlier translations move with the
			// rotation.
			tx = tcos*matrix[0,3] + tsin*matrix[1,3];
			matrix[1,3] = -tsin*matrix[0,3] + tcos*matrix[1,3];
			matrix[0,3] = tx;

			return this;
		}
		/** Result is this after rotation about X axis. **/
		public TransformMatrix RotateX(double degrees) {
			// x axis is unchanged

			double angle = degrees*Math.PI/180.0;
			double tcos = Math.Cos(angle);
			double tsin = Math.Sin(angle);
			double tx;
			// y and z axes are rotated.
			tx = tcos*matrix[1,0] + tsin*matrix[2,0];
			matrix[2,0] = -tsin*matrix[1,0] + tcos*matrix[2,0];
			matrix[1,0] = tx;

			tx = tcos*matrix[1,1] + tsin*matrix[2,1];
			matrix[2,1] = -tsin*matrix[1,1] + tcos*matrix[2,1];
			matrix[1,1] = tx;

			tx = tcos*matrix[1,2] + tsin*matrix[2,2];
			matrix[2,2] = -tsin*matrix[1,2] + tcos*matrix[2,2];
			matrix[1,2] = tx;

			tx = tcos*matrix[1,3] + tsin*matrix[2,3];
			matrix[2,3] = -tsin*matrix[1,3] + tcos*matrix[2,3];
			matrix[1,3] = tx;

			return this;
		}
		/** Result is this after rotation about Y axis. **/
		public TransformMatrix RotateY(double degrees) {
			// y axis is unchanged

			double angle = degrees*Math.PI/180.0;
			double tcos = Math.Cos(angle);
			double tsin = Math.Sin(angle);
			double tx;
			// z and x axes are rotated.
			tx = tcos*matrix[2,0] + tsin*matrix[0,0];
			matrix[0,0] = -tsin*matrix[2,0] + tcos*matrix[0,0];
			matrix[2,0] = tx;

			tx = tcos*matrix[2,1] + tsin*matrix[0,1];
			matrix[0,1] = -tsin*matrix[2,1] + tcos*matrix[0,1];
			matrix[2,1] = tx;

			tx = tcos*matrix[2,2] + tsin*matrix[0,2];
			matrix[0,2] = -tsin*matrix[2,2] + tcos*matrix[0,2];
			matrix[2,2] = tx;

			tx = tcos*matrix[2,3] + tsin*matrix[0,3];
			matrix[0,3] = -tsin*matrix[2,3] + tcos*matrix[0,3];
			matrix[2,3] = tx;

			return this;
		}
		/**
		 * Replaces this with m*this.
		 * @param m TransformMatrix to be left multiplied with this.
		 * @return left product of this matrix by m.
		 */
		public TransformMatrix LeftMultiplyBy(TransformMatrix m) {
			// The product goes into a new array because entries of matrix are still read after
			// being replaced; this also makes it correct when m is this.
			double[,] newm = new double[3,4];
			for (int i=0; i<3; i++) {
				for (int j=0; j<4; j++) {
					double x = 0;
					for (int k=0; k<3; k++)
						x += m.matrix[i,k]*matrix[k,j];
					// The implied bottom row adds m's translation only to the fourth column.
					if (j==3) x+=m.matrix[i,3]; // affine
					newm[i,j] = x;
				}
			}
			matrix = newm;
			// Two reversals cancel out, so the combined flag is the XOR of the two flags.
			reverseSurfaceOrientation = reverseSurfaceOrientation != m.reverseSurfaceOrientation;
			return this;
		}
	}
}
