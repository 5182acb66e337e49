/*
 * Holds a three-dimensional vector whose components are Complex values. Every constructor builds
 * or copies its own Complex objects and falls back to zeros on null input, so an instance never
 * shares component objects with its arguments. The operators return new vectors. The Assign
 * methods copy values into the existing components, while the compound-assignment methods rebind
 * each field to a new Complex.
 */
using System;
namespace ValrilixMath {
    	public class ComplexVector3D {
		public Complex x,y,z;
		public ComplexVector3D() {
			x = new Complex(0,0); y = new Complex(0,0); z = new Complex(0,0);
		}
		public ComplexVector3D(Complex x, Complex y, Complex z) {
            // If any one argument is null, all three components become zero, not only the null
            // one.
            if ((x == null) || (y == null) || (z == null)) {
                this.x = new Complex(0, 0);
                this.y = new Complex(0, 0);
                this.z = new Complex(0, 0);
            } else {
                this.x = new Complex(x);this.y = new Complex(y); this.z = new Complex(z);
            }
        }
		public void Assign(Complex a, Complex b, Complex c) {
			x.Assign(a); y.Assign(b); z.Assign(c);
		}
		/// <summary>
		/// A null part counts as all zeros; for example rea=(1,2,3) with ima null gives (1+0i,
		/// 2+0i, 3+0i).
		/// </summary>
		public ComplexVector3D(Vector3D rea, Vector3D ima) {
            if (rea == null && ima == null) {
                x = new Complex(0, 0);
                y = new Complex(0, 0);
                z = new Complex(0, 0);
            } else if (ima == null) {
                x = new Complex(rea.x, 0);
                y = new Complex(rea.y, 0);
                z = new Complex(rea.z, 0);
            } else if (rea == null) {
                x = new Complex(0, ima.x);
                y = new Complex(0, ima.y);
                z = new Complex(0, ima.z);
            } else {
                x = new Complex(rea.x, ima.x); 
                y = new Complex(rea.y, ima.y); 
                z = new Complex(rea.z, ima.z);
            }
        }
		public ComplexVector3D(ComplexVector3D v) {
            if (v == null) {
                x = new Complex(0, 0);
                y = new Complex(0, 0);
                z = new Complex(0, 0);
            } else if (v.x == null || v.y == null || v.z == null) {
                x = new Complex(0, 0);
                y = new Complex(0, 0);
                z = new Complex(0, 0);
            } else {
                x = new Complex(v.x); 
                y = new Complex(v.y); 
                z = new Complex(v.z);
            }
        }

		/// <summary>
		/// Writes values into the existing component objects, so v and all six components must be
		/// non-null.
		/// </summary>
		public void assign(ComplexVector3D v) {
			x.Assign(v.x); y.Assign(v.y); z.Assign(v.z);
		}
		public override bool Equals(Object obj) {
			if (obj == null) return false;
			if (!(obj is ComplexVector3D)) {
				return false;
			}
			ComplexVector3D v = (ComplexVector3D) obj;
			// Complex.Equals compares re and im with ==, so a vector with any NaN part never
			// equals another vector, including itself.
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public Vector3D re() {
			Vector3D v = new Vector3D();
			v.x = x.re; v.y = y.re; v.z = z.re;
			return v;
		}
		public Vector3D im() {
			Vector3D v = new Vector3D();
			v.x = x.im; v.y = y.im; v.z = z.im;
			return v;
		}
		/// <summary>
		/// Adds the squared norms of the real and imaginary part vectors before one square root.
		/// </summary>
		public double Norm() {
			return Math.Sqrt(re().Norm2() + im().Norm2());
		}
		public void Normalize() {
			// A zero vector gives n = infinity and a NaN part gives NaN; either way all six parts
			// become NaN instead of being scaled.
			double n = 1.0/ Norm();
			if (Double.IsNaN(n) || Double.IsInfinity(n)) {
				z.re = z.im = y.re = y.im = x.re = x.im = Double.NaN;
			}
			else {
				// Complex's operator* returns a new object, so each field is rebound rather than
				// changed in place.
				x *= n; y *= n; z *= n;
			}
		}
		public void negate() {
			x *= -1; y *= -1; z *= -1;
		}

		/** Adds one Complex3D to another and returns the result without
		 * changing either.
		 * @param other the term to add to this.
		 * @return the sum of this vector and other.
		 */
		public static ComplexVector3D operator+(ComplexVector3D v1, ComplexVector3D v2) {
			return new ComplexVector3D(v1.x+v2.x, v1.y+v2.y, v1.z+v2.z);
		}
		public static ComplexVector3D operator-(ComplexVector3D v1, ComplexVector3D v2) {
			return new ComplexVector3D(v1.x-v2.x, v1.y-v2.y, v1.z-v2.z);
		}
		public void AssignMinus(ComplexVector3D v) {
			x-=v.x; y-=v.y; z-=v.z;
		}
		public static ComplexVector3D operator*(ComplexVector3D v, Complex c) {
			return new ComplexVector3D(v.x*c, v.y*c, v.z*c);
		}
		public static ComplexVector3D operator*(ComplexVector3D v, double d) {
			return new ComplexVector3D(v.x*d, v.y*d, v.z*d);
		}
		public void AssignTimes(Complex c) {
			x*=c; y*=c; z*=c;
		}
		public void assignTimes(double d) {
			x*=d; y*=d; z*=d;
		}
        /// <summary>
        /// Static fields initialize in textual order, so these must stay above the unit vectors;
        /// otherwise those would see nulls and the constructor would make them zero.
        /// </summary>
        private static Complex ONE_C = Complex.ONE_C;
        private static Complex ZERO_C = Complex.ZERO_C;
		public static ComplexVector3D ORIGIN = new ComplexVector3D();
		public static ComplexVector3D UNIT_X = new ComplexVector3D(ONE_C,ZERO_C,ZERO_C);
		public static ComplexVector3D UNIT_Y = new ComplexVector3D(ZERO_C,ONE_C,ZERO_C);
		public static ComplexVector3D UNIT_Z = new ComplexVector3D(ZERO_C,ZERO_C,ONE_C);
	}

}
