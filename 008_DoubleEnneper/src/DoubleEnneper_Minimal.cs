/*
 * Supplies the domain map, Gauss map and height differential of a minimal surface to the
 * MinimalSurface base. RedoConstants turns aa, bb and exponent into the constants q1, q2, q1q2 and
 * q3, which Gauss and HPrime read.
 */
using System;
using System.Linq;
using ValrilixMath;
using WeierstrassMinimalSurface;

namespace DoubleEnneper
{
		class DoubleEnneper_Minimal: MinimalSurface
		{
			public double aa, bb;
			int _exponent, ee;
			double uminmax, BE, AA;
			Complex q1, q2, q1q2, q3;
			public int exponent
			{
				get
				{
					return this._exponent;
				}
				set
				{
					_exponent = value;
					// The 16.0 makes this a floating-point division, so exponent 4 gives a U range
					// of -1.75 to 1.75.
					uminmax = 2.0 - value / 16.0;

					Umin = -uminmax;
					Umax = uminmax; 
				}
			}

		public DoubleEnneper_Minimal(
			int upatchcount, 
			int vpatchcount
		) : base(upatchcount, vpatchcount)
		{
			this.uminmax = 1.5;
			this.canShowConjugateSurface = true;
		}

		protected override Complex DomainGrid(double u, double v)
		{
			Complex result;
			double eu = Math.Exp(u);

			// Maps the rectangle as z = e^u(cos v + i sin v), so u sets the radius and v the
			// angle.
			result = new Complex(eu * Math.Cos(v), eu * Math.Sin(v));
			return result;
		}

		protected override Complex Gauss(Complex z)
		{
			Complex result = z.integerPower(ee);
			//numerator = result of following two lines
			Complex num = (q2 * result - q1);
			num *= result;

			Complex den = q1 * result - q2;
			den *= z;

			// With w = z^ee, the result is w(q2 w - q1) / (z(q1 w - q2)).
			result = num / den;

			return result;
		}

		protected override Complex HPrime(Complex z)
		{
			Complex result = z.integerPower(ee);
			//numerator = following three lines

			Complex num = result - q1q2;
			num *= result;
			// Adding 1 to the real part completes w^2 - q1q2 w + 1, where w = z^ee.
			num.re += 1.0;

			Complex den = q3 * result;
			den *= z;

			result = num / den;

			return result;
		}

		protected override void RedoConstants()
		{
			base.RedoConstants();

			ee = exponent;

			BE = 2.0 * Math.PI * bb / ee;
			AA = Math.Max(1.1, aa);            //make sure AA is at least 1.1. Convex corners when AA = 1.

			// Eq 15
			q1 = new Complex(Math.Sqrt(AA) * Math.Cos(BE / 2.0), Math.Sqrt(AA) * Math.Sin(BE / 2.0));
			q1 = q1.integerPower(ee);
			q2 = q1.inverse();

			q1q2 = q1.integerPower(2) + q2.integerPower(2);

			// Eq 16
			double d = Math.Exp(2 * ee * Math.Log(AA));
			// d becomes (AA^(2ee) - 1)/(AA^(2ee) + 1): for AA 1.1 and ee 2, AA^4 is 1.4641 and d
			// is about 0.188.
			d = (d - 1.0) / (d + 1.0);

			q3 = new Complex(Math.Cos(ee * BE), d * Math.Sin(ee * BE));

			q3 *= Math.Sqrt(AA*AA + 1.0 / AA / AA)*Math.Exp(ee)*(ee + 1)/(5.5+1.0/ee)*Math.Sqrt(ee);
			         
		}

		protected override ComplexVector3D GetCenter()
		{
			// Takes the middle grid index, so a Ucount of 21 gives imat 10.
			int imat = (int) Math.Floor((Ucount - 1) / 2.0);
			int jmat = (int) Math.Floor((Vcount - 1) / 2.0);

			var result = new ComplexVector3D(HelperArray[imat, 0]);
			return result + (HelperArray[imat, jmat] * 0.5);
		}

	} //end of class
}
