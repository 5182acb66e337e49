/*
 * Builds a minimal surface from scalar inputs and returns one of its points as a vector output.
 * Each Update reads the inputs, creates a new Symmetric_K_Noid_Minimal and runs it, and
 * VectorOutput then picks a point by three 1-based indices. The surface class gives its
 * MinimalSurface base the exponent-dependent constants in RedoConstants, a domain map in
 * DomainGrid, the Gauss and HPrime functions, and mirrored and rotated copies in CreateData.
 */
using System;
using ValrilixCSharp;
using WeierstrassMinimalSurface;
using ValrilixMath;

namespace Symmetric_K_Noid
{
	/// <summary>
	/// Description of Symmetric_K_Noid.
	/// </summary>
	public partial class Symmetric_K_Noid:Controller
	{
		Input Index1, Index2, Index3, Ucount, Vcount, Umin, Umax, AFP, AA, Exponent;
		Symmetric_K_Noid_Minimal MS;
		protected override void ManageInputs()
		{
			this.Index1 = this.AddInput("Index1",ValriLixTypes.Scalar,UpdateMethod.Always);
			this.Index2 = this.AddInput("Index2",ValriLixTypes.Scalar,UpdateMethod.Always);
			this.Index3 = this.AddInput("Index3",ValriLixTypes.Scalar,UpdateMethod.Always);
			this.Ucount = this.AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
			this.Vcount = this.AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
			this.Umin = this.AddInput("Umin", ValriLixTypes.Scalar, UpdateMethod.ByController);
			this.Umax = this.AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
			this.AFP = this.AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
			this.AA = this.AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
			this.Exponent = this.AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
			
		}
		
		protected override void ManageOutputs()
		{
			this.AddOutput(ValriLixTypes.Vector);
		}
		
		public override void Update()
		{
			// Each count is cut by one before it is passed on as a patch count, so 11 gives 10.
			// The cast truncates the double.
			int uPatchCount = (int)this.Ucount.GetValueAsDouble()-1;
			int vPatchCount = (int)this.Vcount.GetValueAsDouble()-1;
			
			// A new surface is built on every Update, and VectorOutput reads the one built last.
			this.MS = new Symmetric_K_Noid_Minimal(uPatchCount, vPatchCount);
			this.MS.Umin = this.Umin.GetValueAsDouble();
			this.MS.Umax = this.Umax.GetValueAsDouble();
			
			this.MS.aa = this.AA.GetValueAsDouble();
			// The cast truncates toward zero, so 3.7 becomes 3. RedoConstants decides odd or even
			// from this integer.
			this.MS.exponent = (int)this.Exponent.GetValueAsDouble();
			this.MS.AFP = this.AFP.GetValueAsDouble();
			
			this.MS.Run();
		}
		
		public override Vector3D VectorOutput()
		{
			// The index inputs are 1-based, so input 1 addresses element 0.
			return this.MS.Result( (int)this.Index1.GetValueAsDouble()-1, (int)this.Index2.GetValueAsDouble()-1, (int)this.Index3.GetValueAsDouble()-1 );
		}
	}
	
	internal partial class Symmetric_K_Noid_Minimal:MinimalSurface
	{
		internal double aa;
		internal int exponent;
		/// <summary>
		/// RedoConstants sets these. ex copies exponent, ex_ is half an even exponent, and e_odd is
		/// an odd exponent minus one.
		/// </summary>
		int ex, ex_, e_odd;
		double AA, rex, re_e;
		public Symmetric_K_Noid_Minimal( int uPatchCount, int vPatchCount ):base( uPatchCount, vPatchCount )
		{
			this.Vmax = 0.0;
			this.Vmin = -Math.PI/2.0;
			this.canShowConjugateSurface = true;
		}
		
		protected override void CreateData()
		{
			base.CreateData();
			
			base.DiscardGridTransforms();
				// s[0] is the identity and is never added, and s[1] is the first mirror. Later
				// slots are built from these two.
				TransformMatrix[] s = new TransformMatrix[this.ex*2];
				s[0] = new TransformMatrix();
				
				if( this.flag0 == true )
				{
					s[1] = new TransformMatrix().Scale( 1.0, -1.0, 1.0 );
					this.AddGridTransform(s[1] );
				}
				else
					if( this.flag05 == true )
					{
						s[1] = new TransformMatrix().Scale( -1.0, 1.0, -1.0 ).Reverse();
						this.AddGridTransform( s[1] );
					}
				
				if( this.flag0 == true || this.flag05 == true )
					for( int k = 2; k<this.ex; k++ )
					{
						// Each step of two indices turns by -720/ex degrees about Z, so even and
						// odd slots form two chains. With ex = 4, s[2] and s[3] are s[0] and s[1]
						// turned by -180°.
						s[k] = new TransformMatrix( s[k-2] ).RotateZ( -720.0/this.ex );
						this.AddGridTransform( s[k] );
					}
				
				if( this.flag0 == true )
					for( int k = 0; k<this.ex; k++ )
					{
						// Only flag0 fills the second half with the z-mirror of each of the first
						// ex entries, the identity included.
						s[this.ex+k] = new TransformMatrix( s[k] ).Scale( 1.0, 1.0, -1.0 );
						this.AddGridTransform( s[this.ex+k] );
					}
		}
		
		protected override Complex DomainGrid( double u, double v )
		{
			Complex R, Q, Z;
			// r = e^u(cos v + i sin v) becomes (1 − r)/(1 + r). That quotient's log from logNearer
			// is scaled by 2/ex and exponentiated, which raises the quotient to the power 2/ex.
			double b = Math.Exp(u);
			R = new Complex( b*Math.Cos(v),b*Math.Sin(v) );
			Z = new Complex( -R.re+1.0, -R.im );
			Q = new Complex( R.re+1.0, R.im );
			Z /= Q;
			R = Z.logNearer( I_C );
			R *= 2.0/this.ex;
			return R.Exponential();
		}
		
		protected override Complex Gauss( Complex z )
		{
			if( this.e_odd > 0 )
				return z.integerPower(this.e_odd);
			// Even case: z^(ex_−1)(z^ex_ − rex)/(1 − rex·z^ex_). R is formed before x is shifted
			// by rex.
			Complex y = z.integerPower(this.ex_-1);
			Complex x = z*y;
			Complex R = x*-this.rex;
			R.re += 1;
			x.re -= this.rex;
			x = y*x/R;
			return x;
		}
		
		protected override Complex HPrime( Complex z )
		{
			Complex R, Q;
			if( this.e_odd > 0 )
			{
				R = z.integerPower(this.ex-1);
				Q = z * R;
				Q.re -= 1;
				Q *= Q;
				return R/(Q*(2.0/this.exponent));
			}
			// Q holds z^ex + 1 while the numerator is built, and only then becomes z^ex − 1,
			// squared for the denominator.
			Complex y = z.integerPower(this.ex_-1);
			R = z * y;
			Q = R * R;
			Q.re += 1;
			Complex x = Q*-this.re_e;
			x += R;
			x *= y;
			Q.re -= 2;
			Q *= Q;
			return x/(Q*(2.0/this.exponent));
		}
		
		
		protected override void RedoConstants()
		{
			base.RedoConstants();
			this.AA = Math.Sqrt(this.aa);
			this.ex = this.exponent;
			this.e_odd = 0;
			// A leftover half marks an odd exponent: 5/2 − 2 = 0.5, but 4/2 − 2 = 0.
			if( this.ex/2.0 - Math.Floor(this.ex/2.0) == 0.5 )
			{
				this.e_odd = this.ex-1;
				this.rex = 0.0;
			}
			else          // even exponent
			{
				this.ex_ = (int)Math.Floor(this.ex/2.0);
				// Example: aa = 4 and exponent 4 give AA = 2, ex_ = 2, rex = 4 and re_e = 4/17.
				this.rex = Math.Pow( this.AA,this.ex_ );
				this.re_e = this.rex/(this.rex*this.rex+1);
			}
		}
		
		protected override ComplexVector3D GetCenter()
		{
			// Starts from the node in the middle column and last row of HelperArray.
			ComplexVector3D c = new ComplexVector3D(this.HelperArray[(int)Math.Floor(this.Ucount/2.0),this.Vcount-1]);
			// The centre z takes its real part from the mean of the first and last columns on row 0
			// and keeps the imaginary part of the middle node.
			c.z = new Complex((( this.HelperArray[ 0, 0 ].z + this.HelperArray[ this.Ucount-1, 0 ].z )*0.5).re, c.z.im);
			return c;
		}
	}
}
