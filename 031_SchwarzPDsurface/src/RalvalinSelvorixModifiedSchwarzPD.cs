/*
 * Builds a periodic minimal surface from Weierstrass data and exposes one of its computed points
 * as a vector. The Controller subclass reads scalar inputs, builds a SchwarzPDsurface_Minimal on
 * each Update and indexes its Result. The surface class maps a (u,v) grid into a disk through
 * DomainGrid, supplies Gauss and HPrime from constants derived from aa and bb, and then assembles
 * further copies of the patch. It takes rim points of the computed patch for period widths and
 * chains reflections and translations of the patch into a cell.
 */
using System;
using WeierstrassMinimalSurface;
using ValrilixMath;
using ValrilixCSharp;

namespace SchwarzPDsurface
{
	public partial class SchwarzPDsurface : Controller
	{
		/// <summary>
		/// Index1 to Index3 choose the output point; the other inputs configure the surface built
		/// in Update.
		/// </summary>
		Input Index1, Index2, Index3, Ucount, Vcount, Copies, AFP, AA, BB;
		SchwarzPDsurface_Minimal MS;
		protected override void ManageInputs()
		{
			Index1 = AddInput("Index1", ValriLixTypes.Scalar, UpdateMethod.Always);
			Index2 = AddInput("Index2", ValriLixTypes.Scalar, UpdateMethod.Always);
			Index3 = AddInput("Index3", ValriLixTypes.Scalar, UpdateMethod.Always);
			Ucount = AddInput("UCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
			Vcount = AddInput("VCount", ValriLixTypes.Scalar, UpdateMethod.ByController);
			Copies = AddInput("Copies", ValriLixTypes.Scalar, UpdateMethod.ByController);
			AFP = AddInput("AFP", ValriLixTypes.Scalar, UpdateMethod.ByController);
			AA = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
			BB = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
		}

		protected override void ManageOutputs()
		{
			AddOutput(ValriLixTypes.Vector);
		}

		public override void Update()
		{
			// Counts are point counts, so patch counts are one less: UCount 31 gives 30 patches.
			int uPatchCount = (int)Ucount.GetValueAsDouble() - 1;
			int vPatchCount = (int)Vcount.GetValueAsDouble() - 1;

			// A fresh surface is built on every Update, so VectorOutput depends on Update having
			// run first.
			MS = new SchwarzPDsurface_Minimal(uPatchCount, vPatchCount);
			MS.Copies = (int)Copies.GetValueAsDouble();
			MS.aa = AA.GetValueAsDouble();
			MS.bb = BB.GetValueAsDouble();
			MS.AFP = AFP.GetValueAsDouble();
			MS.Run();
		}

		public override Vector3D VectorOutput()
		{
			// The three indices are 1-based on input and converted to 0-based before calling
			// Result.
			return MS.Result((int)Index1.GetValueAsDouble() - 1, (int)Index2.GetValueAsDouble() - 1, (int)Index3.GetValueAsDouble() - 1);
		}
	}

	internal partial class SchwarzPDsurface_Minimal : MinimalSurface
	{
		internal double aa, bb;
		double Phi1, Phi2, rp1, RP2, r1_, R2_, scale, um, vm;
		Complex xWidth, yWidth, zWidth;
		Vector3D centerRE, centerRE_, centerIM, trans;
		public SchwarzPDsurface_Minimal(int uPatchCount, int vPatchCount)
			: base(uPatchCount, vPatchCount)
		{
			// Keeping u inside 0.005 to 0.995 keeps the DomainGrid radius sin(pi/2·u) strictly
			// between 0 and 1.
			Umin = 0.005;
			Umax = 0.995;
			Vmin = 0.0;
			Vmax = 1.0;
			canShowConjugateSurface = true;
			iFirstInHelper = false;
			wantsToSeeDomain = false;
		}

		protected override void CreateData()
		{
			base.CreateData();

			// Period widths are taken after base.CreateData, since computePeriodData reads
			// HelperArray; old grid transforms are then discarded before the new set is added.
			computePeriodData();
			DiscardGridTransforms();

			// 64 slots cover both layouts: the flag0 branch fills up to index 47 with Copies 2,
			// and flag05 fills up to 31.
			var gt = new TransformMatrix[64];
			gt[0] = new TransformMatrix();
			var tm = new TransformMatrix();
			gt[1] = new TransformMatrix().Scale(-1, -1, -1).Reverse();

			int n;
			if (!wantsToSeeDomain)
			{
				AddGridTransform(gt[1]);
				// Look at entire surface

				if (flag0)
				{
					// Ambo

					// first octant of a quarter cell
					tm = new TransformMatrix().Scale(-1.0, -1.0, 1.0);
					// Scale(-1,-1,1) is a half-turn about z, and the translation moves the copy
					// onto the neighbouring patch.
					trans = new Vector3D(centerRE.x, centerRE.y, 0);
					gt[2] = new TransformMatrix(gt[0]).LeftMultiplyBy(tm).Translate(trans);
					gt[3] = new TransformMatrix(gt[1]).LeftMultiplyBy(tm).Translate(trans);
					AddGridTransform(gt[2]);
					AddGridTransform(gt[3]);

					// rotate about y to fill in half a period cell
					tm = new TransformMatrix().Scale(1.0, -1.0, -1.0);
					trans = new Vector3D(0, centerRE.y, centerRE.z);
					for (n = 0; n < 4; n++)
					{
						// Each new piece copies an earlier one, left-multiplies it by tm and then
						// translates it, so every stage doubles the pieces built so far.
						gt[4 + n] = new TransformMatrix(gt[n]).LeftMultiplyBy(tm).Translate(trans);
						AddGridTransform(gt[4 + n]);
					}

					// rotate about x and and z to fill in quarter cell
					tm = new TransformMatrix().Scale(-1.0, -1.0, -1.0);
					for (n = 0; n < 8; n++)
					{
						gt[8 + n] = new TransformMatrix(gt[n]).LeftMultiplyBy(tm).Translate(centerRE);
						AddGridTransform(gt[8 + n]);
					}

					// rotate about y and z to fill out cell
					trans = new Vector3D(centerRE.x, centerRE.y, -centerRE.z);
					for (n = 0; n < 4; n++)
					{
						gt[16 + n] = new TransformMatrix(gt[n]).LeftMultiplyBy(tm).Translate(trans);
						AddGridTransform(gt[16 + n]);
						gt[20 + n] = new TransformMatrix(gt[12 + n]).LeftMultiplyBy(tm).Translate(trans);
						AddGridTransform(gt[20 + n]);
					}

					//rotate about x to extend surface
					if (Copies == 2)
					{
						// After gt[1] through gt[23] plus the untransformed patch, 24 pieces
						// exist; Copies 2 shifts all of them by 4·xWidth.re, which is
						// -2·centerRE.x.
						trans = new Vector3D(4.0 * xWidth.re, 0.0, 0.0);
						for (n = 0; n < 24; n++)
						{
							gt[24 + n] = new TransformMatrix(gt[n]).Translate(trans);
							AddGridTransform(gt[24 + n]);
						}
					}
				}

				if (flag05)
				{
					// Diploid

					// first octant of a quarter cell
					tm = new TransformMatrix().Scale(-1, -1, 1).Reverse();
					trans = new Vector3D(centerIM.x, centerIM.y, 0);
					gt[2] = new TransformMatrix(gt[0]).LeftMultiplyBy(tm).Translate(trans);
					gt[3] = new TransformMatrix(gt[1]).LeftMultiplyBy(tm).Translate(trans);
					AddGridTransform(gt[2]);
					AddGridTransform(gt[3]);

					// rotate about z to fill in quarter cell
					tm = new TransformMatrix().Scale(1, -1, -1).Reverse();
					trans = new Vector3D(0, centerIM.y, centerIM.z);
					gt[4] = new TransformMatrix(gt[0]).LeftMultiplyBy(tm).Translate(trans);
					gt[5] = new TransformMatrix(gt[1]).LeftMultiplyBy(tm).Translate(trans);
					AddGridTransform(gt[4]);
					AddGridTransform(gt[5]);

					// rotate about y to fill in half a cell
					tm = new TransformMatrix().Scale(-1, 1, -1);
					trans = new Vector3D(centerIM.x, 0, centerIM.z);
					gt[6] = new TransformMatrix(gt[0]).LeftMultiplyBy(tm).Translate(trans);
					gt[7] = new TransformMatrix(gt[1]).LeftMultiplyBy(tm).Translate(trans);
					AddGridTransform(gt[6]);
					AddGridTransform(gt[7]);

					tm = new TransformMatrix().Scale(1, -1, -1).Reverse();
					trans = new Vector3D(0, -centerIM.y, -centerIM.z);
					gt[8] = new TransformMatrix(gt[0]).LeftMultiplyBy(tm).Translate(trans);
					gt[9] = new TransformMatrix(gt[1]).LeftMultiplyBy(tm).Translate(trans);
					AddGridTransform(gt[8]);
					AddGridTransform(gt[9]);

					// now rotate about x to extend along x;
					trans = new Vector3D(2 * centerIM.x, 0, 2 * centerIM.z);
					gt[10] = new TransformMatrix(gt[8]).Translate(trans);
					gt[11] = new TransformMatrix(gt[9]).Translate(trans);
					AddGridTransform(gt[10]);
					AddGridTransform(gt[11]);


					// now rotate about y to extend along y;
					tm = new TransformMatrix().Scale(-1, 1, -1).Reverse();
					trans = new Vector3D(centerIM.x, 0, -1 * centerIM.z);
					gt[12] = new TransformMatrix(gt[8]).LeftMultiplyBy(tm).Translate(trans);
					gt[13] = new TransformMatrix(gt[9]).LeftMultiplyBy(tm).Translate(trans);
					AddGridTransform(gt[12]);
					AddGridTransform(gt[13]);

					trans = new Vector3D(0, -2 * centerIM.y, 0);
					gt[14] = new TransformMatrix(gt[0]).Translate(trans);
					gt[15] = new TransformMatrix(gt[1]).Translate(trans);
					AddGridTransform(gt[14]);
					AddGridTransform(gt[15]);

					// Copies 2 turns the 16 pieces gt[0] to gt[15] a half-turn about z and shifts
					// them by -centerIM in x and y.
					if (Copies == 2)
					{
						// Final rotation about z, to extend along z
						tm = new TransformMatrix().Scale(-1, -1, 1).Reverse();
						trans = new Vector3D(-centerIM.x, -centerIM.y, 0);
						for (n = 0; n < 16; n++)
						{
							gt[16 + n] = new TransformMatrix(gt[n]).LeftMultiplyBy(tm).Translate(trans);
							AddGridTransform(gt[16 + n]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps 0 to 0 and 1 to 1 with zero slope at both ends, so grid lines bunch near the angle
		/// breakpoints; paramRescale(0.5) is 0.5.
		/// </summary>
		public static double paramRescale(double x)
		{
			double a = Math.Sin(Math.PI / 2.0 * x);
			return (a * a);
		}

		protected override Complex DomainGrid(double u, double v)
		{
			var Phi = 0.0;
			var rho = Math.Sin(Math.PI / 2.0 * u);
			// The three thirds of v sweep the angle from -pi to -pi+Phi1, then to -pi+Phi2, then
			// to 0. Adjacent branches agree at v = 1/3 and 2/3. At v = 0.5 the angle is -pi + Phi1
			// + 0.5·(Phi2-Phi1).
			if (v <= 1.0 / 3.0)
			{
				Phi = -Math.PI + Phi1 * paramRescale(3.0 * v);
			}
			else if (v > 1.0 / 3.0 && v <= 2.0 / 3.0)
			{
				Phi = -Math.PI + Phi1 + (Phi2 - Phi1) * paramRescale(3.0 * v - 1.0);
			}
			else if (v > 2.0 / 3.0)
			{
				Phi = -Math.PI + Phi2 + (Math.PI - Phi2) * paramRescale(3.0 * v - 2.0);
			}
			return new Complex(rho * Math.Cos(Phi), rho * Math.Sin(Phi));
		}

		protected override Complex Gauss(Complex z)
		{
			// First forms w = (1+z²)/(1-z²).
			Complex g, t = z * z;
			Complex h = new Complex(1 - t.re, -t.im);
			t.re = 1 + t.re;
			g = h.inverse() * t;

			// Replaces w by 2i·w − r1_.
			h.re = -2.0 * g.im - r1_;
			h.im = 2.0 * g.re;
			g.re = h.re;
			g.im = h.im;

			// Scaling by -2/(R2_−r1_) and then negating gives 2(2i·w − r1_)/(R2_−r1_) − 1.
			g = g * (-2.0 / (R2_ - r1_));
			g.re = -g.re - 1;
			g.im = -g.im;
			t = g * g;
			t.re = t.re - 1;
			// The result is a square root of sqrt(g²−1) − g. The inner root uses g as
			// squareRootNearer's reference, and the outer one uses MinimalSurface.I1_C.
			h = t.squareRootNearer(g) - g;
			h = h.squareRootNearer(MinimalSurface.I1_C);
			return h;
		}

		protected override Complex HPrime(Complex z)
		{
			Complex h;
			// Returns scale·G²/((G⁴−1)(z²−1)) with G = Gauss(z), so it has poles at z = ±1 and
			// wherever G⁴ = 1.
			var g = z * z;
			g.re = g.re - 1;
			h = Gauss(z);
			var g1 = h * h;
			var g2 = g1 * g1;
			g2.re = g2.re - 1;
			g2 *= g;
			h = g2.inverse() * g1;
			h *= scale;
			return h;
		}

		protected override void RedoConstants()
		{
			base.RedoConstants();
			// aa and bb are fractions of pi. For example aa = 0.25 gives Phi1 = pi/4, rp1 =
			// tan(pi/8) ≈ 0.4142 and r1_ ≈ 0.4142 − 2.4142 = −2.
			Phi1 = Math.PI * aa;
			Phi2 = Math.PI * bb;
			rp1 = Math.Tan(Phi1 / 2.0);
			RP2 = Math.Tan(Phi2 / 2.0);
			r1_ = rp1 - 1.0 / rp1;
			R2_ = RP2 - 1.0 / RP2;
			// The result is real only while bb > aa and (0.1+aa)(1.1−bb) is non-negative.
			scale = Math.Sqrt(Math.Sqrt((0.1 + aa) * (1.1 - bb)) / (bb - aa));
			um = 1; vm = 1;
		}

		protected override ComplexVector3D GetCenter()
		{
			// The center is the mean of HelperArray[0,0] and HelperArray[0,Vcount−1].
			var center = new ComplexVector3D(HelperArray[0, 0]);
			center = (center + HelperArray[0, Vcount - 1]) * 0.5;
			return center;
		}

		public void computePeriodData()
		{
			ComplexVector3D rimPoint;
			if (flag0)
			{
				// Rim points come from the last u row at columns floor(Vcount·5/6),
				// floor(Vcount/2) and floor(Vcount/6), near the middles of the three v-thirds. For
				// Vcount 31 these are columns 25, 15 and 5.
				rimPoint = new ComplexVector3D(HelperToMinimal(HelperArray[Ucount - 1, (int)Math.Floor(Vcount * 5 / 6.0)]));
				xWidth = rimPoint.x;
				rimPoint = new ComplexVector3D(HelperToMinimal(HelperArray[Ucount - 1, (int)Math.Floor(Vcount / 2.0)]));
				zWidth = rimPoint.z;
				rimPoint = new ComplexVector3D(HelperToMinimal(HelperArray[Ucount - 1, (int)Math.Floor(Vcount / 6.0)]));
				yWidth = rimPoint.y;
				// For flag0, centerRE is minus twice the real widths and positions the pieces
				// built in CreateData.
				centerRE = new Vector3D(-2.0 * xWidth.re, -2.0 * yWidth.re, -2.0 * zWidth.re);
				centerRE_ = new Vector3D(2.0 * xWidth.re, 2.0 * yWidth.re, 2.0 * zWidth.re);
			}
			if (flag05)
			{
				// For flag05, the roles swap: the 5/6 column gives z and the 1/6 column gives x.
				// centerIM is built from twice the imaginary parts instead.
				rimPoint = new ComplexVector3D(HelperToMinimal(HelperArray[Ucount - 1, (int)Math.Floor(Vcount * 5 / 6.0)]));
				zWidth = rimPoint.z;
				rimPoint = new ComplexVector3D(HelperToMinimal(HelperArray[Ucount - 1, (int)Math.Floor(Vcount / 2.0)]));
				yWidth = rimPoint.y;
				rimPoint = new ComplexVector3D(HelperToMinimal(HelperArray[Ucount - 1, (int)Math.Floor(Vcount / 6.0)]));
				xWidth = rimPoint.x;
				centerIM = new Vector3D(2.0 * xWidth.im, 2.0 * yWidth.im, 2.0 * zWidth.im);
			}
		}
	}
}
