/*
 * Builds a Chen–Gackstatter-style minimal surface from scalar inputs and outputs one of its points
 * as a vector. Update creates a fresh ChenGackstatter_Minimal from the count, Umax, Exponent, LRP
 * and AFP inputs and runs it; VectorOutput then reads a point chosen by three 1-based index
 * inputs. Update must run before VectorOutput, because MS is only assigned there. Inside the
 * surface, RedoConstants derives the working constants. DoClosingJob rescales the Gauss map until
 * the period closes. CreateData adds mirrored, rotated copies, and SurfacePoint integrates from
 * the nearest precomputed helper node.
 */
using System;
using ValrilixCSharp;
using ValrilixMath;
using WeierstrassMinimalSurface;


namespace ChenGackstatter {
	//All controllers must extend from the Controller class.
	public class ChenGackstatter : Controller {
		Input Index1, Index2, Index3, UCount, VCount, Umax, Exponent, LRP, AFP;
		ChenGackstatter_Minimal MS;

		protected override void ManageInputs() {
			Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
			Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
			Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
			UCount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
			VCount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
			Umax = AddInput("Umax", ValriLixTypes.Scalar, UpdateMethod.ByController);
			Exponent = AddInput("Exponent", ValriLixTypes.Scalar, UpdateMethod.ByController);
			LRP = AddInput("LRP", ValriLixTypes.Scalar, UpdateMethod.ByController);
			AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
		}

		protected override void ManageOutputs() {
			AddOutput(ValriLixTypes.Vector);
		}

		/// <summary>
		/// Each call discards the previous surface and builds a new one. Counts become patch counts
		/// by subtracting one, so UCount 61 gives 60 patches; the casts truncate fractional inputs.
		/// </summary>
		public override void Update() {
			var uPatch = (int)UCount.GetValueAsDouble() - 1;
			var vPatch = (int)VCount.GetValueAsDouble() - 1;

			MS = new ChenGackstatter_Minimal(uPatch, vPatch) {
				Umax = Umax.GetValueAsDouble(),
				AFP = AFP.GetValueAsDouble(),
				Exponent = (int)Exponent.GetValueAsDouble(),
				lrp = LRP.GetValueAsDouble()
			};

			MS.Run();
		}

		/// <summary>
		/// Index inputs are 1-based, so an input of 1 selects the first point.
		/// </summary>
		public override Vector3D VectorOutput() {
			return MS.Result(
				(int)Index1.GetValueAsDouble() - 1,
				(int)Index2.GetValueAsDouble() - 1,
				(int)Index3.GetValueAsDouble() - 1
			);
		}
	}

	public class ChenGackstatter_Minimal : MinimalSurface {
		public int Exponent;
		public double lrp;
		/// <summary>
		/// LRP is the working scale applied in Gauss; public lrp is a user multiplier applied on
		/// top of it. Ex is copied from Exponent in RedoConstants.
		/// </summary>
		double LRP, amp, r1;
		int Ex, iP, um, vm;
		public ChenGackstatter_Minimal(int _uPatch, int _vPatch) : base(_uPatch, _vPatch) {
			Exponent = 3; //default value
			lrp = 1;
			//default values:
			Vmin = -0.9995;
			Vmax = 0.9995;
			Umin = -0.9;
			iFirstInHelper = false;
			iBeginMiddleInHelper = true;
			needsPeriodClosed = true;
			wantsToSeeDomain = false;
			canShowConjugateSurface = false;
		}

		private double closingLopezRos() {
			// g is chosen so that iP + g always equals Ucount - 1, the last row.
			int g = Ucount - 1 - iP;
			// Ucount must be at least 6 for h to be a valid row index.
			int h = Math.Min(40, Ucount - 6);
			double candidate, candidate2, myProduct, myOtherProduct;
			double a = HelperArray[h, vm].y.re;
			double b = -HelperArray[h, vm].x.re;
			double c = -HelperArray[h, vm].y.im;
			double d = -HelperArray[h, vm].x.im;
			// e and f are cotangents; for Ex = 3, e = cot 60° ≈ 0.577 and f = cot 30° ≈ 1.732.
			double e = Math.Cos(Math.PI / (1.0 * Ex)) / Math.Sin(Math.PI / (1.0 * Ex));
			double p = HelperArray[iP + g, Vcount - 1].y.re;
			double q = -HelperArray[iP + g, Vcount - 1].x.re;
			double r = -HelperArray[iP + g, Vcount - 1].y.im;
			double s = -HelperArray[iP + g, Vcount - 1].x.im;
			double f = Math.Cos(Math.PI / (2.0 * Ex)) / Math.Sin(Math.PI / (2.0 * Ex));
			myProduct = c * e - a - r * f + p;
			myOtherProduct = s * f - q - d * e + b;
			candidate = Math.Min(Math.Sqrt(myProduct / myOtherProduct), Math.Sqrt((r * f - p) / (q - s * f)));

			p = HelperArray[iP + g, 0].y.re;
			q = -HelperArray[iP + g, 0].x.re;
			r = -HelperArray[iP + g, 0].y.im;
			s = -HelperArray[iP + g, 0].x.im;
			f = Math.Cos(3.0 * Math.PI / (2.0 * Ex)) / Math.Sin(3.0 * Math.PI / (2.0 * Ex));
			myProduct = c * e - a - r * f + p;
			myOtherProduct = s * f - q - d * e + b;
			candidate2 = Math.Min(Math.Sqrt(myProduct / myOtherProduct), Math.Sqrt((r * f - p) / (q - s * f)));

			// Keeps the smaller of the estimates taken at the top and bottom v edges.
			candidate = Math.Min(candidate, candidate2);

			// Runs twice: each pass rebuilds the helper array with the current scale, then
			// corrects it by the square-root ratio read at the bottom edge.
			for (int i = 1; i < 3; i++) {
				LRP = candidate;
				createHelperArray();

				p = HelperArray[iP + g, 0].y.re;
				q = -HelperArray[iP + g, 0].x.re;
				r = -HelperArray[iP + g, 0].y.im;
				s = -HelperArray[iP + g, 0].x.im;
				f = Math.Cos(3.0 * Math.PI / (2.0 * Ex)) / Math.Sin(3.0 * Math.PI / (2.0 * Ex));
				candidate *= Math.Sqrt((r * f - p) / (q - s * f));
			}
			// Returns the value without lrp, because RedoConstants multiplies LRPclosed by lrp
			// again.
			LRP = candidate * lrp;
			return candidate;
		}

		protected override void DoClosingJob() {
			LRPclosed = closingLopezRos(); //closing LopezRos-fi
			createHelperArray();
		}


		/// <summary>
		/// Scans every sixth row along v = Vmin and keeps the last row whose domain point lies on
		/// the positive real axis. If nothing matches, iP keeps its previous value. The shift is
		/// floor((Ex-3)(Ex-2)/2), which gives 0 for Ex = 3, 1 for Ex = 4 and 3 for Ex = 5.
		/// </summary>
		private void p_Index() {
			Complex candidate;

			int i = 0;
			while (i < Ucount) {
				candidate = DomainGrid(Umin + i * du, Vmin);
				if (candidate.re > 0.0001 && Math.Abs(candidate.im) < 0.0001) iP = i;
				i += 6;
			}
			iP += (int)(Math.Floor((Ex - 3) * (Ex - 2) / 2.0));
		}

		//auxiliary routines for data creation
		protected static double myRad(double u, int e) {
			// The radius is 0 at u = -1 and 1 at u = 0. For u > 0, with e = 3 and u = 0.5, it is 1
			// + 0.125·3/2 = 1.1875.
			if (u <= -1) return 0;
			if (u <= 0) return 1 + MonotonPow(-1 + MonotonPow(u + 1, (int)Math.Floor(2 + e / 2.0)), e);
			return 1 + MonotonPow(u, e) * e / (e - 1);
		}

		protected override void CreateData() {
			base.CreateData();
			DiscardGridTransforms(); //discards all transforms other than the standards given in adjustGridTransforms.
									 //Each one of them will produce a congruent copy of the surface. Surfaces will match along edges. (should be isometric) Set by AddGridTransforms

			TransformMatrix[] flower = new TransformMatrix[2 * Ex];
			// flower[0] is the identity and is not added. Each further copy is the previous one
			// mirrored in z and rotated by 180/Ex degrees, so Ex = 3 adds five copies in 60°
			// steps.
			flower[0] = new TransformMatrix();
			for (int i = 1; i < 2 * Ex; i++) {
				flower[i] = new TransformMatrix(flower[i - 1]).Scale(1.0, 1.0, -1.0).RotateZ(180.0 / Ex);
				AddGridTransform(flower[i]);
			}
		}

		protected override Complex DomainGrid(double u, double v)
		//Domain Grid defining the amplitude and the posiiton of the vertical planes  in Lopez Ros's Theorem 2
		{
			Complex z1, z;
			double rad = myRad(u, Ex);
			// psi = π·sin(vπ/2), so v near ±1 maps to angles near ±π, and v = 0 gives the real
			// point z1 = rad + 1.
			double psi = Math.PI * Math.Sin(v * Math.PI / 2.0);
			z1 = new Complex(rad * Math.Cos(psi) + 1, rad * Math.Sin(psi));
			z = z1.squareRootNearer(ONE_C);
			double r = z.r();
			// Points closer to the origin than amp are pushed outward by the factor (amp - r)/r
			// when that factor exceeds 1.
			if (r < amp) {
				z *= Math.Max(1, (amp - r) / r);
			}
			return z;
		}

		protected override Complex Gauss(Complex z) //the most important function, given w, returns G(w)
		{
			Complex comp;
			double d = z.re * z.re + z.im * z.im;
			// z1 equals 1/z - z, with d = |z|².
			Complex z1 = new Complex(z.re / d - z.re, -z.im * (1 / d + 1));
			//finds w such that we have Im(Gw)>Im(G(conj(w))), that why Im(Gw)>0 for w in I.
			if (z.im > 0) comp = z1.logNearer(ZERO_C) * (1.0 - 1.0 / Ex); else comp = z1.logNearer(IP__C) * (1.0 - 1.0 / Ex);//Lopez Ros's Theore 2
			// The result is LRP·(1/z - z)^((Ex-1)/Ex), which for Ex = 3 is an exponent of 2/3. The
			// log branch is chosen by the sign of Im z.
			z1 = comp.Exponential();
			z1 *= LRP;
			return z1;
		}

		protected override Complex HPrime(Complex z) //returns H'
		{
			// Constant (2/Ex)^(1/4), about 0.904 for Ex = 3.
			return new Complex(r1, 0);
		}

		protected override ComplexVector3D GetCenter() {
			// Fixed rows 18, 30 and 12 require Ucount above 30.
			ComplexVector3D TNU = HelperToMinimal(HelperArray[2 * 9, 0]);
			ComplexVector3D C1 = HelperToMinimal(HelperArray[2 * 15, 0]);
			ComplexVector3D A1 = HelperToMinimal(HelperArray[2 * 6, vm]);
			ComplexVector3D N1 = HelperToMinimal(HelperArray[um, vm]);
			ComplexVector3D C2 = HelperToMinimal(HelperArray[Ucount - 1, 0]);
			Complex N = new Complex(A1.x.re, A1.y.re);
			Complex N1c = new Complex(N1.x.re, N1.y.re);
			Complex C1c = new Complex(C1.x.re, C1.y.re);
			Complex T = new Complex(TNU.x.re, TNU.y.re);
			// The xy centre is where the line through A1 and N1 meets the line through C1 and TNU.
			Complex planar = IntersectLines(N, N1c, C1c, T);
			return MinimalToHelper(new ComplexVector3D(planar, planar * I__C, C2.z));
		}

		protected override void RedoConstants() {
			base.RedoConstants();
			// LRP stays 1 until the period has been closed.
			if (needsPeriodClosed) LRP = 1.0; else LRP = LRPclosed * lrp;
			Ex = Exponent;
			r1 = 1.0*Math.Sqrt(Math.Sqrt(2.0/Ex));
			// For Ex = 3, amp = 3^-10 ≈ 1.69e-5.
			amp = 1.0/(Ex*Ex*Ex*Ex*Ex*Ex*Ex*Ex*Ex*Ex); //need this to keep results in bounds on right boundary of domain 


			// This call must follow the Ex and amp assignments, because DomainGrid depends on
			// both.
			p_Index();
			// These are midpoint indices; Ucount 61 gives um = 30.
			um = (int)Math.Floor((Ucount - 1) / 2.0);
			vm = (int)Math.Floor((Vcount - 1) / 2.0);
		}

		protected override Vector3D SurfacePoint(double u, double v) {
			ComplexVector3D p;

			// The 0.25 offset rounds up within a quarter step, so a ratio of 2.8 maps to node 3.
			int i = (int)Math.Floor(0.25 + (u - Umin) / du); int j = (int)Math.Floor(0.25 + (v - Vmin) / dv);
			// With lrp at 1, points on the v edges within 1.5·Ex rows of iP are set to the origin.
			if (lrp == 1.0 && !wantsToSeeDomain && i > iP - 1.5 * Ex && i < iP + 1.5 * Ex && (j == Vcount - 1 || j == 0)) p = new ComplexVector3D(ComplexVector3D.ORIGIN);
			else {
				var integrate = HelperArray[i, j] + ComplexVectorOneStepIntegrator(DomainGrid(Umin + i * du, Vmin + j * dv), DomainGrid(u, v));

				p = HelperToMinimal(integrate);
				if (lrp == 1.0 && !wantsToSeeDomain && i == 0) p.Assign(ZERO_C, ZERO_C, p.z);
			}

			if (wantsToSeeDomain) return new Vector3D(p.z.re, p.z.im, 0);
			// AFP is treated as an angle: the result blends the real and imaginary parts as re·cos
			// + im·sin.
			return AFP == 0 ? p.re() : p.re() * Math.Cos(AFP) + p.im() * Math.Sin(AFP);
		}
	}
}
