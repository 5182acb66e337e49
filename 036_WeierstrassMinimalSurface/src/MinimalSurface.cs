/*
 * Builds a minimal surface from the Gauss map and HPrime supplied by subclasses. CreateData first
 * fills HelperArray with complex vector integrals on a grid six times finer than the patch grid,
 * then runs the optional closing job and the half period step. After that, base.CreateData sets up
 * the coarse grid. Each SurfacePoint adds a short 5-point Gauss-Lobatto integral from the nearest
 * helper node to (u,v). It maps the sum to minimal coordinates and returns the real part rotated
 * by the angle AFP.
 */
using System;
using ValrilixMath;
namespace WeierstrassMinimalSurface {
	public abstract partial class MinimalSurface : Grid3D {
		public static Complex ZERO_C = Complex.ZERO_C;
		public static Complex ONE_C = Complex.ONE_C;
		public static Complex ONE__C = new Complex(-1, 0);
		public static Complex IP_C = new Complex(0, Math.PI);
		public static Complex IP__C = new Complex(0, -Math.PI);
		public static Complex I_C = Complex.I_C;
		public static Complex I__C = new Complex(0, -1);
		public static Complex I1_C = new Complex(Math.Sqrt(0.5), Math.Sqrt(0.5));
		public static Complex I2_C = new Complex(-Math.Sqrt(0.5), Math.Sqrt(0.5));
		public static Complex I3_C = new Complex(-Math.Sqrt(0.5), -Math.Sqrt(0.5));
		public static Complex I4_C = new Complex(Math.Sqrt(0.5), -Math.Sqrt(0.5));
		public static Complex del = new Complex(1E-8, 0);//offset used where the Gauss map vanishes
		/// <summary>
		/// These are 5-point Gauss-Lobatto weights rescaled to an interval of length 1: 16/45, 1/20
		/// and 49/180. Together they sum to 1 (0.3556 + 2·0.05 + 2·0.2722).
		/// </summary>
		private static double midpointWeight = 0.35555555555555557;
		private static double endpointWeight = 0.05;
		private static double innerWeight = 0.2722222222222222;//(1.0 - midpointWeight - endpointWeight * 2) / 2;
		/// <summary>
		/// sqrt(3/28) is half of sqrt(3/7), so the inner Lobatto nodes sit at the midpoint ±
		/// zStep·sqrt(3/28).
		/// </summary>
		private static double SqrtOf3Over28 = Math.Sqrt(0.10714285714285714);//3/ 28;
		private static double almost0 = 5.9604644775390625E-08;
		private double _afp = 0;
		public virtual double AFP {set {this._afp = value;}
																 get {return this._afp;}
		}
		public string ErrorMessage = "";
		public string PromptMessage = "";
		public bool canShowConjugateSurface = false;
		/// <summary>
		/// These fields hide the Grid3D fields of the same names. RedoConstants sets them for the
		/// fine helper grid, while base.CreateData sets the coarse fields that Grid3D.Run uses.
		/// </summary>
		protected double du, dv;
		protected int Ucount, Vcount;
		protected double distFrom0 = 0;
		public ValrilixMath.ComplexVector3D[,] HelperArray;
		protected abstract Complex Gauss(Complex z);
		protected abstract Complex HPrime(Complex z);
		private int numberOfPieces = 1;
		private int[] multipleCopyOptions = null;
		public bool iFirstInHelper = true;
		public bool iBeginMiddleInHelper = false;
		public bool flag0;
		public bool flag05;
		public double LRPclosed = 1f;
		protected ComplexVector3D halfPeriod = new ComplexVector3D(ComplexVector3D.ORIGIN);
		public bool wantsToSeeDomain = false;
		bool wantsToSeeGaussImage = false;
		protected bool needsValueArray = true;
		public bool needsPeriodClosed = false;
		bool inAssociateMorph = false;
		public MinimalSurface(int _upatchCount, int _vpatchCount)
			: base(_upatchCount, _vpatchCount) {}
		protected override void CreateData() {
			// flag0 is true when AFP is within 0.001 of 0, π or 2π; flag05 is true when it is
			// within 0.001 of ±π/2.
			flag0 = (System.Math.Abs(this.AFP) < 0.001 || System.Math.Abs(this.AFP - Math.PI) < 0.001 || System.Math.Abs(this.AFP - 2.0 * Math.PI) < 0.001);
			flag05 = (System.Math.Abs(this.AFP + Math.PI / 2.0) < 0.001 || System.Math.Abs(this.AFP - Math.PI / 2.0) < 0.001);
			// The helper array is built only while needsValueArray is true, and clearing it makes
			// later Runs reuse the array. needsPeriodClosed is cleared after one closing job.
			if (needsValueArray) {
				this.RedoConstants();
				this.createHelperArray();
				this.PromptMessage = "created HelperArray";
				if (needsPeriodClosed) {
					this.DoClosingJob();
					needsPeriodClosed = false;
				}
				this.needsValueArray = false;
				this.ComputeHalfPeriod();
			}
			base.CreateData();
		}
		protected virtual Complex DomainGrid(double u, double v) {
			return new Complex(u, v);
		}
		protected virtual ComplexVector3D GetCenter() {
			// The middle helper node: Ucount 13 gives index 6.
			int uIndex = (int)(System.Math.Floor((Ucount - 1) / 2.0));
			int vIndex = (int)(System.Math.Floor((Vcount - 1) / 2.0));
			return new ComplexVector3D(this.HelperArray[uIndex, vIndex]);
		}
		protected Complex IntersectLines(Complex z1, Complex z2, Complex w1, Complex w2) {
			// Multiplying by i turns w2−w1 by 90°, so t solves (z1 + t·slope − w1)·normal = 0, the
			// point where the z line meets the w line.
			Complex vertical = (w2 - w1) * I_C;
			Complex slopeUnit = z2 - z1;
			double t = (w1 - z1).Dot(vertical) / slopeUnit.Dot(vertical);
			return (z1 + slopeUnit * t);
		}
		/// <summary>
		/// This keeps the sign of u and multiplies by |u| for each further power, u·|u|^(e−1). So
		/// u=−2, e=2 gives −4 rather than 4, and any e ≤ 0 gives 1.
		/// </summary>
		protected static double MonotonPow(double u, int e) {
			double power = 1;
			if (e > 0) power = u;
			if (e > 1) {
				for (int i = 2; i <= e; ++i) {
					power *= System.Math.Abs(u);
				}
			}
			return power;
		}
		protected virtual void DoClosingJob() {}
		protected virtual void RedoConstants() {
			// uPatchCount 2 gives Ucount 13 and du = (Umax−Umin)/12.
			Ucount = 1 + uPatchCount * 6;
			Vcount = 1 + vPatchCount * 6;
			HelperArray = new ComplexVector3D[Ucount, Vcount];
			du = (Umax - Umin) / (Ucount - 1);
			dv = (Vmax - Vmin) / (Vcount - 1);
		}
		protected virtual Complex GaussTimesHPrime(Complex z) {
			Complex f0 = Gauss(z);
			f0 *= HPrime(z);
			return f0;
		}
		protected virtual Complex GaussInverseTimesHPrime(Complex z) {
			// Where Gauss is exactly zero, both factors are evaluated at z+del so the division
			// stays finite.
			if (Gauss(z).re == 0.0 && Gauss(z).im == 0.0) return (Gauss(z + del).inverse()) * this.HPrime(z + del);
			Complex d = HPrime(z);
			d /= Gauss(z);
			return d;
		}
		protected Complex component3(Complex z) {
			Complex c = HPrime(z);
			c *= 2.0;
			return c;
		}
		public Vector3D surfaceNormal(double u, double v) {
			Complex c = this.DomainGrid(u, v);
			Complex auxCompx = this.Gauss(c);
			// This is the inverse stereographic image of g, (2Re g, 2Im g, |g|²−1). An infinite,
			// NaN or zero length falls back to (1,0,0).
			Vector3D result = new Vector3D(auxCompx.re * 2.0f, auxCompx.im * 2.0f, (auxCompx.Abs2() - 1.0f));
			double length = result.Norm();
			if (double.IsInfinity(length) == true || double.IsNaN(length) == true || length == 0) {
				result.x = 1;
				result.y = 0;
				result.z = 0;
			}
			else result.Normalize();
			return result;
		}
		protected ComplexVector3D ComplexVectorFunction(Complex z) {
			Complex zplus, h1;
			// With the domain view on, the integrand is the constant (1,1,2), so the integrals
			// return the path displacement itself.
			if (this.wantsToSeeDomain == true) {
				zplus = new Complex(ONE_C);
				h1 = new Complex(ONE_C);
			}
			else {
				return new ComplexVector3D(GaussTimesHPrime(z), GaussInverseTimesHPrime(z), component3(z));
			}
			return new ComplexVector3D(h1 * zplus, h1 / zplus, h1 * 2);//order is +, -, 0 which is alphabetical anyhow
		}
		public ComplexVector3D ComplexVectorOneStepIntegrator(Complex zInitial, Complex zFinal) {
			ComplexVector3D result = new ComplexVector3D();
			Complex zStep = zFinal - zInitial;
			// Steps whose |re|+|im| is at most almost0 return the zero vector.
			if (System.Math.Abs(zStep.re) + System.Math.Abs(zStep.im) > almost0) {
				Complex zMid = zInitial + zFinal;				//5 point Gauss-Lobatto integration
				zMid *= 0.5;
				Complex zMidPlusOffset = zStep * SqrtOf3Over28;	//(3/28)^(1/2)
				Complex zMidMinusOffset = zMid - zMidPlusOffset;
				zMidPlusOffset += zMid;
				result = ComplexVectorFunction(zMid);
				result *= midpointWeight;
				ComplexVector3D pairSum = ComplexVectorFunction(zInitial);
				pairSum += ComplexVectorFunction(zFinal);
				pairSum *= endpointWeight;
				result += pairSum;
				pairSum = ComplexVectorFunction(zMidMinusOffset);
				pairSum += ComplexVectorFunction(zMidPlusOffset);
				pairSum *= innerWeight;
				result += pairSum;
				result *= zStep;
			}
			return result;
		}
		public ComplexVector3D ComplexVectorIntegrator(Complex zInitial, Complex zFinal, int numSteps) {
			ComplexVector3D result = new ComplexVector3D();
			Complex zStep = zFinal - zInitial;
			if (System.Math.Abs(zStep.re) + System.Math.Abs(zStep.im) > almost0) {
				// The step count grows with path length: numSteps 4 and zStep.r() 2.5 give
				// floor(3.5·4) = 14 substeps.
				int inumSteps = (int)(System.Math.Floor((1.0 + zStep.r()) * numSteps));//(1 + zStep.r()) * numSteps
				zStep *= 1.0 / inumSteps;
				for (int i = 0; i < inumSteps; ++i) {
					// This linearly interpolates the start of substep i, so i=0 gives zInitial.
					Complex subStepStart = new Complex((zInitial * 1.0 * (inumSteps - i) + zFinal * 1.0 * i) * 1.0 / inumSteps);
					result += ComplexVectorOneStepIntegrator(subStepStart, subStepStart + zStep);
				}
			}
			return result;
		}
		//returns Vector3D data structure
		protected override Vector3D SurfacePoint(double u, double v) {
			// Adding 0.25 before Floor keeps a ratio like 2.9999999 on node 3. The integral then
			// runs only from that helper node to (u,v).
			int uIndex = (int)(System.Math.Floor((u - Umin) / du + 0.25));
			int vIndex = (int)(System.Math.Floor((v - Vmin) / dv + 0.25));
			ComplexVector3D integrateValue = new ComplexVector3D(HelperArray[uIndex, vIndex] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + uIndex * du, Vmin + vIndex * dv), DomainGrid(u, v)));
			ComplexVector3D result = HelperToMinimal(integrateValue);
			if (this.wantsToSeeDomain == true) return new Vector3D(result.z.re, result.z.im, 0);
			// AFP mixes the real and imaginary parts as cos·Re + sin·Im; AFP 0 keeps only the real
			// part.
			if (this.AFP == 0f) return (result.re());
			return (result.re() * System.Math.Cos(this.AFP) + result.im() * System.Math.Sin(this.AFP));
		}
		public ComplexVector3D HelperToMinimal(ComplexVector3D hp) {
			// Maps helper components (x,y,z) to (y−x, i(y+x), z). MinimalToHelper is its inverse:
			// for input (a,b), x = −(a+ib)/2 and y = (a−ib)/2, so y−x = a and i(y+x) = b.
			return (new ComplexVector3D(hp.y - hp.x, (hp.y + hp.x) * MinimalSurface.I_C, hp.z));
		}
		public ComplexVector3D MinimalToHelper(ComplexVector3D mn) {
			return (new ComplexVector3D((mn.x + mn.y * MinimalSurface.I_C) * (-.5), (mn.x - mn.y * MinimalSurface.I_C) * (.5), mn.z));
		}
		protected virtual void ComputeHalfPeriod() {
		}
	}
}
