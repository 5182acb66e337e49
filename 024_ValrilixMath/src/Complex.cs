using System;

namespace ValrilixMath {
    
	public class Complex {
		public double re;
		public double im;
		public Complex() {}
		public Complex( double x ) {
			re = x;
		}
		public Complex(double x, double y) {
			re = x; im = y;
		}
		/** Copy constructor */
		public Complex(Complex c) {
			if (c != null) {
				re = c.re;
				im = c.im;
			}
		}

		/// <summary>
		/// These shared instances are public fields with mutable parts; a caller that assigns into
		/// them changes them for every user.
		/// </summary>
		public static Complex ZERO_C = new Complex(0,0);
		public static Complex ONE_C = new Complex(1,0);
		public static Complex I_C = new Complex(0,1);
		
		public override bool Equals(Object obj) {
			if (obj is Complex) {
				Complex c = obj as Complex;
				return re == c.re && im == c.im;
			} else {
				return false;
			}
		}
		/** Complex conjugate. */
		public Complex conj() {
			return new Complex(re, -im);
		}

		/** returns r.e^i.theta */
		public static Complex polar(double r, double theta) {
			return new Complex(r*Math.Cos(theta), r*Math.Sin(theta));
		}
		/** Adds one complex number to another and returns the result without
		 * changing either.
		 * @param c1
		 * @param c2
		 * @return
		 */
		public static Complex operator+(Complex c1, Complex c2) {
			return new Complex(c1.re+c2.re, c1.im+c2.im);
		}
		public static Complex operator-(Complex c1, Complex c2) {
			return new Complex(c1.re-c2.re, c1.im-c2.im);
		}
		/** Complex multiplication */
		public static Complex operator*(Complex c1, Complex c2) {
			return new Complex(c1.re*c2.re-c1.im*c2.im,
				c1.re*c2.im+c1.im*c2.re);
		}
		/** Complex division */
		public static Complex operator/(Complex c1, Complex c2) {
			double sumsq = c2.re*c2.re + c2.im*c2.im;
			// The exact zero test only catches a true zero divisor; very small divisors still give
			// huge results.
			if (sumsq == 0)
                return new Complex(Double.NaN, Double.NaN);
            
			// Divides by |c2|^2 after multiplying by the conjugate of c2; a zero divisor gives NaN
			// in both parts rather than infinities or an exception.
			return new Complex((c1.re * c2.re + c1.im * c2.im) / sumsq, (c1.im * c2.re - c1.re * c2.im) / sumsq);
		}

        /** Multiplies a Complex by a real
		 * @param x the real to multiply by
		 */
		public static Complex operator*(Complex c, double x) {
			return new Complex(c.re*x, c.im*x);
		}
		/** Adds real to Complex with result Complex
		 * @param x
		 */
		public static Complex operator+(Complex c, double x) {
			return new Complex(c.re+x, c.im);
		}
		/** Subtracts real from Complex with result Complex
		 * @param x
		 */
		public static Complex operator-(Complex c, double x) {
			return new Complex(c.re-x, c.im);
		}
		public static Complex operator/(Complex c, double x) {
			return new Complex(c.re/x, c.im/x);
		}

		/** returns this*a + c*b **/
		public Complex RealLinComb(double a, double b, Complex c) {
			return new Complex(a*re+b*c.re, a*im+b*c.im);
		}
		/** returns this*a + c*b **/
		public Complex ComplexLinComb(Complex a, Complex b, Complex c) {
			return this*a+c*b;
		}
		public double Dot(Complex c) { return re*c.re+im*c.im; }
		public double Abs2() { return re*re+im*im; }
		public double r() { return Math.Sqrt(re*re + im*im); }
		public double theta() { return Math.Atan2(im, re); }

		/** @return e raised to the power this */
		public Complex Exponential() {
			double ere = Math.Exp(re);
			return new Complex(ere*Math.Cos(im), ere*Math.Sin(im));
		}
		/** @return the reciprocal of this, or NaN if this is zero */
		public Complex inverse() {
			Complex result;
			
			double sumsq = re*re + im*im;
			if (sumsq == 0)
				result = new Complex(Double.NaN, Double.NaN);
			else
				result = new Complex(re/sumsq, -im/sumsq);
			return result;
		}
		/** @return the principal natural logarithm of this */
		public Complex log() {
			double r = Math.Sqrt(re*re + im*im);
			double theta = Math.Atan2(im, re);
			return new Complex(Math.Log(r), theta);
		}
		/** @return the natural logarithm of this whose imaginary part is
		 * nearest to that of previous */
		public Complex logNearer(Complex previous) {

			Complex log = this.log();

			// Counts how many whole turns of 2*pi separate this log from previous, rounded to the
			// nearest. E.g. a principal im of -3.0 with previous.im 3.2 gives a = -0.99, so 2*pi
			// is added, giving about 3.28.
			double a = (log.im-previous.im)/(2*Math.PI);
			double b = 2*Math.PI*Math.Floor(a+0.5);
            
			log.im = log.im - b;
			return log;
		}

        /** Hyperbolic sine of a double value.
		 * @param x the number (angle in radians) whose hyperbolic sine is sought.
		 * @return the hyperbolic sine of x.
		 */
        public double sinh(double x) {
            return (Math.Exp(x) - Math.Exp(-x)) / 2.0;
        }
        /** Hyperbolic cosine of a double value.
		 * @param x the number (angle in radians) whose hyperbolic cosine is sought.
		 * @return the hyperbolic cosine of x.
		 */
        public double cosh(double x) {
            return (Math.Exp(x) + Math.Exp(-x)) / 2.0;
        }
		/** @return the complex sine of this */
		public Complex sine() {
			double x;
			double y;
			Complex v=new Complex(0,0);
			x=re;
			y=im;
			v.re= Math.Sin(x)*cosh(y);
			v.im= Math.Cos(x)*sinh(y);
			return v;
		}
		/** generic and very slow
		 * @param x real power
		 * @return this raised to the power x
		 */
		public Complex power(double x) {
            double r = Math.Sqrt(re*re + im*im);
            double theta = Math.Atan2(im, re);
            double l = Math.Log(r);
            double phi = theta;
            double aR = x*l;
            double aI = x*phi;

            double eaR = Math.Exp(aR);
            return new Complex(eaR*Math.Cos(aI), eaR*Math.Sin(aI));
		}
		
		/** integer power */
		public Complex integerPower(int k) {
			double a, b, r, theta;
			double c, d;
			if (k >= 0) {
				// handle integer powers quickly
				if (k == 0) {
					a = 1;
					b = 0;
				}
				else if (k == 1) {
					a = re;
					b = im;
				}
				else if (k == 2) {
					a = re*re - im*im;
					b = 2*re*im;
				}
				else if (k == 3) {
					c = re*re - im*im;
					d = 2*re*im;
					a = re*c - im*d;
					b = re*d + im*c;
				}
				else if (k == 4) {
					c = re*re - im*im;
					d = 2*re*im;
					a = c*c - d*d;
					b = 2*c*d;
				}
				else if (k == 5) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					a = re*e - im*f;
					b = re*f + im*e;
				}
				else if (k == 6) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					a = c*e - d*f;
					b = c*f + d*e;
				}
				else if (k == 7) {
					c = re*re - im*im;
					d = 2*re*im;
					a = c*c - d*d;
					b = 2*c*d;
					double e = c*a - d*b;
					double f = c*b + d*a;
					a = e*re - f*im;
					b = e*im + f*re;
				}
				else if (k == 8) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					a = e*e - f*f;
					b = 2*e*f;
				}
				else if (k == 9) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					c = e*e - f*f;
					d = 2*e*f;
					a = re*c - im*d;
					b = re*d + im*c;
				}
				else if (k == 10) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					c = re*e - im*f;
					d = re*f + im*e;
					a = c*c - d*d;
					b = 2*c*d;
				}
				else {
					r = this.r();
					theta = this.theta();
					// Moves theta into [0, 2*pi) before scaling by k, so the negative real axis
					// and the branch cut are treated as angle pi, not -pi.
					if (theta < 0)
						theta += 2*Math.PI;
					r = Math.Pow(r, k);
					theta *= k;
					a = r*Math.Cos(theta);
					b = r*Math.Sin(theta);
				}
			}
			else {
				// if k is negative get power of absolute value then reciprocate
				k = -k;
				if (k == 0) {
					a = 1;
					b = 0;
				}
				else if (k == 1) {
					a = re;
					b = im;
				}
				else if (k == 2) {
					a = re*re - im*im;
					b = 2*re*im;
				}
				else if (k == 3) {
					c = re*re - im*im;
					d = 2*re*im;
					a = re*c - im*d;
					b = re*d + im*c;
				}
				else if (k == 4) {
					c = re*re - im*im;
					d = 2*re*im;
					a = c*c - d*d;
					b = 2*c*d;
				}
				else if (k == 5) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					a = re*e - im*f;
					b = re*f + im*e;
				}
				else if (k == 6) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					a = c*e - d*f;
					b = c*f + d*e;
				}
				else if (k == 7) {
					c = re*re - im*im;
					d = 2*re*im;
					a = c*c - d*d;
					b = 2*c*d;
					double e = c*a - d*b;
					double f = c*b + d*a;
					a = e*re - f*im;
					b = e*im + f*re;
				}
				else if (k == 8) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					a = e*e - f*f;
					b = 2*e*f;
				}
				else if (k == 9) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					c = e*e - f*f;
					d = 2*e*f;
					a = re*c - im*d;
					b = re*d + im*c;
				}
				else if (k == 10) {
					c = re*re - im*im;
					d = 2*re*im;
					double e = c*c - d*d;
					double f = 2*c*d;
					c = re*e - im*f;
					d = re*f + im*e;
					a = c*c - d*d;
					b = 2*c*d;
				}
				else {
					r = this.r();
					theta = this.theta();
					if (theta < 0)
						theta += 2*Math.PI;
					r = Math.Pow(r, k);
					theta *= k;
					a = r*Math.Cos(theta);
					b = r*Math.Sin(theta);
				}
				double t = a*a + b*b;
				if (t == 0) {
					a = Double.NaN;
					b = Double.NaN;
				}
				else {
					a /= t;
					b = - b / t;
				}
			}
			return new Complex(a, b);
		}
			/// integer root
		public Complex integerRoot(int k) {
			double a, b, r, theta;
			if (k >= 0) {
				// handle integer roots quickly
				if (k == 0) {
					a = 1;
					b = 0;
				}
				else if (k == 1) {
					a = re;
					b = im;
				}
				else {
					r = this.r();
					theta = this.theta();
					// Theta is taken in [0, 2*pi) and divided by k, so the root returned lies in
					// the first 2*pi/k sector. E.g. the square root of -1 is i, not -i.
					if (theta < 0)
						theta += 2*Math.PI;
					// A zero k gives 1 and k of 1 gives this; only k of 2 or more reaches the
					// polar root.
					r = Math.Pow(r, 1.0/k);
					theta /= k;
					a = r*Math.Cos(theta);
					b = r*Math.Sin(theta);
				}
			}
			else {
				// if k is negative get power of absolute value then reciprocate
				k = -k;
				if (k == 0) {
					a = 1;
					b = 0;
				}
				else if (k == 1) {
					a = re;
					b = im;
				}
				else {
					r = this.r();
					theta = this.theta();
					if (theta < 0)
						theta += 2*Math.PI;
					r = Math.Pow(r, 1.0/k);
					theta /= k;
					a = r*Math.Cos(theta);
					b = r*Math.Sin(theta);
				}
				double t = a*a + b*b;
				if (t == 0) {
					a = Double.NaN;
					b = Double.NaN;
				}
				else {
					a /= t;
					b = -b / t;
				}
			}
			return new Complex(a, b);
		}
		/** square root with the direction chosen so that the 
		 * dot product of the result with the previous value is positive.
		 * That way if you take square roots in succession, e.g. for
		 * iteratively generating roots of unity,
		 * you don't run the risk of jumping between -1 and 1.
		 * @param previous
		 * @return
		 */
		public Complex squareRootNearer(Complex previous) {
			Complex sr = this.integerRoot(2);
			// Flips the root when its dot product with previous is negative, so successive calls
			// stay on one continuous branch.
			if (sr.re*previous.re + sr.im*previous.im < 0) {
				sr.re = -sr.re;
				sr.im = -sr.im;
			}
			// Returns a fresh copy so the caller's value never aliases the one built by
			// integerRoot.
			return new Complex(sr.re, sr.im);
		}
		public Complex mobius1_1(double r) {
			// Computes (this*(1+r) + r) / (this*r + 1 + r); prod and sum are new objects, so this
			// is not changed.
			Complex prod = this*r;
			Complex sum = prod + this;
			prod.re = prod.re + 1 + r;
			sum.re += r;
			return sum/prod;
		}
		/// <summary>
		/// Maps this onto the unit sphere with the point at infinity at (0,0,1). E.g. 0 maps to
		/// (0,0,-1) and 1 maps to (1,0,0).
		/// </summary>
		public double[] stereographicProjection() {
			double sumsq, denominator;
			double[] d=new double[3];
			sumsq = re*re + im*im;
			denominator = sumsq + 1;
			d[0] = 2*re/denominator;
			d[1] = 2*im/denominator;
			d[2] = (sumsq-1)/denominator;
			return d;
		}
		/** changes this coordinate */
		public void Assign(double x, double y) {
			re = x; im=y;
		}
		/** overrides Object.toString(). Returns a string representation
		 * of this complex number.
		 * @return String  representation of this complex number.
		 */
		public override String ToString() {
			// NaN and infinite parts are spelled out so a failed division still prints readably.
			if ((Double.IsNaN(re)) || (Double.IsNaN(im)) ||
				(Double.IsInfinity(re)) || (Double.IsInfinity(im))) {
				String reString = Double.IsNaN(re) ? "NaN"
					: re==Double.PositiveInfinity ? "+INF"
					: re==Double.NegativeInfinity ? "-INF"
					: ""+re;
				String imString = Double.IsNaN(im) ? "NaN"
					: im==Double.PositiveInfinity ? "+INF"
					: im==Double.NegativeInfinity ? "-INF"
					: ""+im;
				return "("+reString+") + i*("+imString+")";
			}
			else if (im == 0) {
				return "" + re;
			} else if (im < 0) {
				if (re == 0) {
					return im==-1 ? "-i" : "-i*"+(-im);
				}
				return "" + re + (im==-1 ? " - i" : " - i*"+(-im));
			} else {
				if (re == 0) {
					return im==1 ? "i" : "i*"+im;
				}
				return "" + re + (im==1 ? " + i" : " + i*"+im);
			}
		}
		public void Assign(Complex c) {
			re = c.re; im=c.im;
		}
		public double det(Complex c) { return re*c.im-im*c.re; }
		public void AssignTimes(double d) {
			re *= d; im *= d;
		}
		/** invert in place. */
		public void AssignInvert() {
			// No zero check here, unlike inverse(); a zero value becomes NaN in place.
			double sumsq = re*re + im*im;
			re /= sumsq;
			im = -im / sumsq;
		}
		public void AssignPow(Complex z, double x) {
			double r = Math.Sqrt(z.re*z.re + z.im*z.im);
			double theta = Math.Atan2(z.im, z.re);
			double l = Math.Log(r);
			double phi = theta;
			double aR = x*l;
			double aI = x*phi;

			double eaR = Math.Exp(aR);
			re = eaR*Math.Cos(aI);
			im = eaR*Math.Sin(aI);
			
		}
		public void AssignPlus(Complex a, Complex b) {
			re = a.re + b.re;
			im = a.im + b.im;
		}
		public void AssignPlus(Complex c) {
			re += c.re;
			im += c.im;
		}
		public void AssignMinus(Complex c) {
			re += -c.re;
			im += -c.im;
		}
		public void AssignTimes(Complex c, double d) {
			re = c.re*d;
			im = c.im*d;
		}
		/** Complex multiplication in place */
		public void AssignTimes(Complex c) {
			// newre is held aside because re is still needed to compute im.
			double newre = re*c.re - im*c.im;
			im = re*c.im + im*c.re;
			re = newre;
		}
		public void AssignTimes(Complex a, Complex b) {
			re = a.re*b.re - a.im*b.im;
			im = a.re*b.im + a.im*b.re;
		}
		/** Complex division in place */
		public void AssignDivide(Complex c) {
			// No zero check here, unlike the / operator; a zero divisor makes both parts NaN or
			// infinite.
			double sumsq = c.re*c.re + c.im*c.im;
			// newre is held aside because re is still needed to compute im.
			double newre = (re*c.re + im*c.im)/sumsq;
			im = (im*c.re - re*c.im)/sumsq;
			re = newre;
		}
		public void AssignTimesTimes(Complex a, double d) {
			AssignTimes(a); AssignTimes(d);
		}
		/** This = (this + a)*b */
		public void AssignPlusTimes(Complex a, Complex b) {
			AssignPlus(a); AssignTimes(b);
		}
		/** This = this * a + b */
		public void AssignTimesPlus(Complex a, Complex b) {
			AssignTimes(a); AssignPlus(b);
		}
		/** This = this + a*b */
		public void Assign_PlusTimes(Complex a, Complex b) {
			re += a.re*b.re - a.im*b.im;
			im += a.re*b.im + a.im*b.re;
		}
		/** This = this + a*d */
		public void Assign_PlusTimes(Complex a, double d) {
			re += a.re*d; im += a.im*d;
		}
		public void AssignTimes_PlusTimes(Complex a, Complex b, double d) {
			AssignTimes(a);
			re += b.re*d; im += b.im*d;
		}

		public Complex invert() { return inverse(); }
	}
}
