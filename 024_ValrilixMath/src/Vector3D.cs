using System;

namespace ValrilixMath
{

    /// <summary>
    /// Provides a representation of three-dimensional (3D) vectors and zero-length
    /// points,and methods for performing mathematical operations on vectors.
    /// </summary>
    /// <remarks>
    /// Zero-length vectors have range but no direction, and can be understood
    /// as points. The methods {@link #Normalize()} and {@link #Normalized()}
    /// cannot be applied to them.
    ///
    /// </remarks>
    public class Vector3D
    {

        /// <summary>
        /// The x-ordinate. </summary>
        public double x;

        /// <summary>
        /// The y-ordinate.  </summary>
        public double y;

        /// <summary>
        /// The z-ordinate.  </summary>
        public double z;

        /// <summary>
        /// These four are shared, writable instances. Passing one as the target of Assign*,
        /// Normalize or Negate changes it for every caller, so copy it with new Vector3D(v) first.
        /// </summary>
        public static Vector3D ORIGIN = new Vector3D (0,0,0);
        public static Vector3D UNIT_X = new Vector3D (1,0,0);
        public static Vector3D UNIT_Y = new Vector3D (0,1,0);
        public static Vector3D UNIT_Z = new Vector3D (0,0,1);

        /// <summary>
        /// Constructs a Vector3d set to all zeros.
        /// </summary>
        public  Vector3D ()
        {
        }
        /// <summary>
        /// Constructs and initializes a Vector3d from the specified xyz coordinates. </summary>
        /// <param name="x"> the x coordinate </param>
        /// <param name="y"> the y coordinate </param>
        /// <param name="z"> the z coordinate  </param>
        public Vector3D (double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Constructs and initializes a Vector3d from the specified Vector3d. </summary>
        /// <param name="v"> the Vector3d containing the initialization x y z data;
        /// if null, all coordinates are set to zero </param>
        public Vector3D (Vector3D v)
        {
            // This is the only method that accepts null; all others throw NullReferenceException
            // on a null argument.
            if (v == null)
            {
                this.z = this.y = this.x = 0.0;
            }
            else
            {
                this.x = v.x;
                this.y = v.y;
                this.z = v.z;
            }
        }

        /// <summary>
        /// Returns true iff obj is a Vector3D whose coordinates are 
        /// exactly equal to this one's.
        /// </summary>

        public override bool Equals (object obj)
        {
            Vector3D pt;
            if (obj == null)
                return false;
            // Instances of any subclass of Vector3D also pass this test.
            if (obj is Vector3D)
            {
                pt = (Vector3D)obj;
                // Comparison is exact, so values that differ by rounding are unequal. NaN never
                // equals NaN, so a normalized zero vector is not even equal to itself.
                return (pt.x == this.x) && (pt.y == this.y) && (pt.z == this.z);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the length of this Vector3d.
        /// </summary>
        /// <returns> length of this Vector3d as a double
        /// </returns>
        /// <seealso cref= #Length() </seealso>
        /// <seealso cref= #Norm2() </seealso>
        public double Norm ()
        {
            return Math.Sqrt (x * x + y * y + z * z);
        }

        /// <summary>
        /// Gets the squared length of this Vector3d.
        /// </summary>
        /// <returns> length squared of this Vector3d as a double
        /// </returns>
        /// <seealso cref= #Length() </seealso>
        /// <seealso cref= #Norm() </seealso>
        public double Norm2 ()
        {
            // Skips the square root, so it is cheaper when only comparing lengths. Example:
            // (3,0,4) gives 25.
            return (x * x + y * y + z * z);
        }

        /// <summary>
        /// Gets the length of this Vector3d.
        /// </summary>
        /// <returns> the length of this Vector3d as a double
        /// </returns>
        /// <seealso cref= #Norm() </seealso>
        /// <seealso cref= #Norm2() </seealso>
        public double Length ()
        {
            return Norm ();
        }

        /// <summary>
        /// Normalizes this Vector3d as a unit vector and places the result into 
        /// this Vector3d.
        /// </summary>
        public void Normalize ()
        {
            // A zero-length vector gives 1/Sqrt(0) = +Infinity, and a NaN component gives NaN.
            // Either case sets all three components to NaN rather than throwing. Example: (3,0,4)
            // has length 5, so the factor is 0.2 and the result is (0.6,0,0.8).
            double inverseLength = 1.0 / Math.Sqrt (x * x + y * y + z * z);

            if (double.IsNaN (inverseLength) || double.IsInfinity (inverseLength))
                z = y = x = double.NaN;
            else
            {
                this.x *= inverseLength;
                this.y *= inverseLength;
                this.z *= inverseLength;
            }
        }
        /// <summary>
        /// Negates the values of this Vector3d.
        /// </summary>
        public void Negate ()
        {
            this.x = -this.x;
            this.y = -this.y;
            this.z = -this.z;
        }

        /// <summary>
        /// Returns a new normalized vector derived from this vector.
        /// Vector is not changed.
        /// </summary>

        public Vector3D Normalized ()
        {
            // Works on a copy, so this stays unchanged. A zero-length source yields an all-NaN
            // result.
            Vector3D t = new Vector3D (this.x, this.y, this.z);
            t.Normalize ();
            return t;
        }
        /// <summary>
        /// Returns a new negated vector derived from this vector.
        /// Vector is not changed.
        /// </summary>

        public Vector3D Negated ()
        {
            return new Vector3D (-this.x, -this.y, -this.z);
        }

        /// <summary>
        /// Returns a new Vector3d that is the sum of v1 and v2.
        /// </summary>
        /// <param name="v1"> the first Vector3d </param>
        /// <param name="v2"> the second Vector3d </param>
        public static Vector3D operator + (Vector3D v1, Vector3D v2)
        {
            return new Vector3D (v1.x + v2.x,
                                            v1.y + v2.y,
                                            v1.z + v2.z);
        }
        /// <summary>
        /// Returns a new Vector3d that is the componentwise product of v1 and v2.
        /// </summary>
        /// <param name="v1"> the first Vector3d </param>
        /// <param name="v2"> the second Vector3d </param>
        public static Vector3D operator * (Vector3D v1, Vector3D v2)
        {
            // Componentwise product, not the dot product; use Dot for that. Example:
            // (1,2,3)*(4,5,6) = (4,10,18).
            return new Vector3D (v1.x * v2.x,
                                            v1.y * v2.y,
                                            v1.z * v2.z);
        }
        /// <summary>
        /// Returns a new Vector3d that is the componentwise quotient of v1 and v2.
        /// </summary>
        /// <param name="v1"> the dividend Vector3d </param>
        /// <param name="v2"> the divisor Vector3d </param>
        public static Vector3D operator / (Vector3D v1, Vector3D v2)
        {
            // Doubles do not throw on division by zero; a zero divisor component gives ±Infinity,
            // or NaN when 0/0.
            return new Vector3D (v1.x / v2.x,
                                            v1.y / v2.y,
                                            v1.z / v2.z);
        }
        /// <summary>
        /// With d = 0 every component becomes ±Infinity or NaN; no exception is raised.
        /// </summary>
        public static Vector3D operator /(Vector3D v1, double d)
        {
            return new Vector3D (v1.x / d,
                                            v1.y / d,
                                            v1.z / d);
        }
        /// <summary>
        /// Returns a new Vector3d that is the linear combination c*this + d*v.
        /// </summary>
        /// <param name="c"> the factor for this Vector3d </param>
        /// <param name="d"> the factor for v </param>
        /// <param name="v"> the other Vector3d </param>
        public Vector3D LinComb (double c, double d, Vector3D v)
        {

            // Returns a new vector and leaves this unchanged. Example: this=(2,0,0), v=(0,4,0),
            // c=1, d=0.5 gives (2,2,0).
            return new Vector3D (c * this.x + d * v.x,
                                            c * this.y + d * v.y,
                                            c * this.z + d * v.z);
        }

        /// <summary>
        /// Sets the value of this Vector3d to the value of v.
        /// 
        /// </summary>
        /// <param name="v">  the Vector3d to be copied
        /// </param>
        public void Assign (Vector3D v)
        {
            this.x = v.x;
            this.y = v.y;
            this.z = v.z;
        }

        /// <summary>
        /// Sets the value of this Vector3d to the sum of itself and Vector3d v.
        /// </summary>
        /// <param name="v">  the other Vector3d </param>
        public void AssignPlus (Vector3D v)
        {
            this.x += v.x;
            this.y += v.y;
            this.z += v.z;
        }

        /// <summary>
        /// Sets the value of this Vector3d to sum the  values of Vector3d's v <and> w.
        /// 
        /// </summary>
        /// <param name="v">  one Vector3d 
        /// </param>
        /// <param name="w">  another Vector3d </param>
        public void AssignSum (Vector3D v, Vector3D w)
        {
            this.x = v.x + w.x;
            this.y = v.y + w.y;
            this.z = v.z + w.z;
        }
        public void AssignLinComb (double c, double d, Vector3D v)
        {

            // Each component reads only its own old value before writing it, so v may be this. In
            // that case the result is (c+d)·this.
            this.x = c * this.x + d * v.x;
            this.y = c * this.y + d * v.y;
            this.z = c * this.z + d * v.z;
        }
        public void AssignLinComb (double c, Vector3D v, double d, Vector3D w)
        {

            // Either v or w may be this, since each line reads and writes only one component.
            this.x = c * v.x + d * w.x;
            this.y = c * v.y + d * w.y;
            this.z = c * v.z + d * w.z;
        }

        public void AssignPlus_SumTimes (Vector3D u, Vector3D v, Vector3D w, Vector3D ww, double d)
        {
            // Adds to the current value rather than replacing it. Example: d=0.5 with x components
            // 1,2,3,4 adds 5 to x.
            this.x += d * (u.x + v.x + w.x + ww.x);
            this.y += d * (u.y + v.y + w.y + ww.y);
            this.z += d * (u.z + v.z + w.z + ww.z);
        }

        public static Vector3D operator - (Vector3D v1, Vector3D v2)
        {
            return new Vector3D (v1.x - v2.x,
                                            v1.y - v2.y,
                                            v1.z - v2.z);
        }
        public void AssignMinus (Vector3D v)
        {
            this.x -= v.x;
            this.y -= v.y;
            this.z -= v.z;
        }

        public void AssignMinus (Vector3D v, Vector3D w)
        {
            this.x = v.x - w.x;
            this.y = v.y - w.y;
            this.z = v.z - w.z;
        }
        /// <summary>
        /// Returns a new Vector3d that is v1 scaled by d.
        /// </summary>
        /// <param name="v1"> the source Vector3d </param>
        /// <param name="d"> the scale factor </param>
        public static Vector3D operator * (Vector3D v1, double d)
        {
            return new Vector3D (d * v1.x,
                                d * v1.y,
                                d * v1.z);
        }
        /// <summary>
        /// Defined in both operand orders so that both 2*v and v*2 compile.
        /// </summary>
        public static Vector3D operator * (double d, Vector3D v1)
        {
            return new Vector3D (d * v1.x,
                                d * v1.y,
                                d * v1.z);
        }
        public void AssignTimes (double d )
        {
            this.x *= d;
            this.y *= d;
            this.z *= d;
        }
        public void AssignTimes (double d, Vector3D v )
        {
            this.x = d * v.x;
            this.y = d * v.y;
            this.z = d * v.z;
        }
        public void AssignSumTimes (Vector3D v, Vector3D w, double d)
        {
            this.x = d * (v.x + w.x);
            this.y = d * (v.y + w.y);
            this.z = d * (v.z + w.z);
        }
        public void AssignSumTimes (Vector3D v, Vector3D w, Vector3D vv, Vector3D ww, double d)
        {
            this.x = d * (v.x + w.x + vv.x + ww.x);
            this.y = d * (v.y + w.y + vv.y + ww.y);
            this.z = d * (v.z + w.z + vv.z + ww.z);
        }

        /// <summary>
        /// Returns the dot product of this Vector3d with v.
        /// </summary>
        /// <param name="v"> the other Vector3d
        /// </param>
        /// <returns> the dot product of this and v </returns>
        public double Dot (Vector3D v)
        {
            return ((x * v.x) + (y * v.y) + (z * v.z));
        }

        /// <summary>
        /// Returns a new vector that is the the cross product of this vector and v.
        /// Vector3d is not changed.
        /// </summary>

        public Vector3D Cross (Vector3D v)
        {
            // All three results go into locals before the new vector is built, so v may be this;
            // a·a gives (0,0,0). Example: UNIT_X.Cross(UNIT_Y) = (0,0,1). Swapping the operands
            // negates the result.
            double xx = ((this.y * v.z) - (v.y * this.z));
            double yy = (-(this.x * v.z) + (v.x * this.z));
            double zz = ((this.x * v.y) - (v.x * this.y));

            return new Vector3D (xx, yy, zz);
        }

        /// <summary>
        /// Returns a new Vector3d that is this Vector3d reflected through the supplied axis.
        /// </summary>

        public Vector3D ReflectInAxis (Vector3D axis)
        {
            // Computes 2(axis·v)axis − v, which is a reflection only when axis has unit length;
            // otherwise the result is scaled. Example: v=(1,1,0), axis=UNIT_X gives dd=2 and the
            // result (1,−1,0).
            double dd = 2.0 * (axis.x * x + axis.y * y + axis.z * z);
            return new Vector3D (dd * axis.x - x, dd * axis.y - y, dd * axis.z - z);
        }

        /// <summary>
        /// Returns a string that contains the values of this Vector3d. </summary>
        /// <returns> a String representation of this Vector3d object </returns>
        public override string ToString ()
        {

            // Each number is formatted with the current culture, so the decimal separator may
            // differ between machines.
            string sx = this.x.ToString ();
            string sy = this.y.ToString ();
            string sz = this.z.ToString ();

            return "[" + sx + "," + sy + "," + sz + "]";
        }
    }

}
