/*
 * Exposes a Schwarz H-surface patch to the host as a controller with one vector output. Each
 * Update reads the scalar inputs, builds a fresh SchwarzHsurface_Minimal, copies the settings into
 * it and runs it. VectorOutput then reads points back from that object. The minimal-surface
 * subclass supplies the domain grid, the Gauss map and HPrime. Its CreateData computes the period
 * vectors first and then registers symmetry transforms that place copies of the base patch.
 */
using System;

using WeierstrassMinimalSurface;
using ValrilixCSharp;
using ValrilixMath;

namespace SchwarzHsurface
{
	/// <summary>
	/// Defines the external controller class.  It is more or less generic.
	/// </summary>
	public class SchwarzHsurface : Controller
	{
		Input Index1, Index2, Index3, Ucount, Vcount, Copies, AFP, AA;
		SchwarzHsurface_Minimal MS;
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
		}
		protected override void ManageOutputs()
		{
			AddOutput(ValriLixTypes.Vector);
		}

		public override void Update()
		{
			// UCount and VCount are point counts, so the patch counts are one fewer; for example,
			// UCount 11 gives 10 patch rows.
			int uPatchCount = ((int)Ucount.GetValueAsDouble()) - 1;
			int vPatchCount = ((int)Vcount.GetValueAsDouble()) - 1;
			MS = new SchwarzHsurface_Minimal(uPatchCount, vPatchCount);
			MS.Copies = (int)Copies.GetValueAsDouble();
			MS.aa = AA.GetValueAsDouble();
			MS.AFP= AFP.GetValueAsDouble();
			MS.Run();
		}

		/// <summary>
		/// Reads from the MS built by the latest Update, so Update must run before this.
		/// </summary>
		public override Vector3D VectorOutput()
		{
			// The index inputs are 1-based; subtracting 1 turns Index1 = 1 into row 0.
			return MS.Result((int)Index1.GetValueAsDouble() - 1,
				(int)Index2.GetValueAsDouble() - 1,
				(int)Index3.GetValueAsDouble() - 1);
		}
	}

	/// <summary>
	/// Defines the constrained, patched H-surface as a subclass of MinimalSurface.
	/// </summary>
	class SchwarzHsurface_Minimal : MinimalSurface
	{
		internal double aa;
		/// <summary>
		/// AFPold keeps the last value passed through the AFP setter.
		/// </summary>
		double AFPold, gbranch, a3, scale;
		// Only the surface and its conjugate have copies that join; any other associate angle
		// lays the patches out independently.
		bool independentPatches { get { return !flag0 && !flag05; } }
		Vector3D surf_1, surf_2, surf_3, norm_3, trans, transY, transZ;
		TransformMatrix Msym;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uPatchCount">The number of rows of minimal surface patches.</param>
		/// <param name="vPatchCount">The number of columns of minimal surface patches.</param>
		public SchwarzHsurface_Minimal(int uPatchCount, int vPatchCount) : base(uPatchCount, vPatchCount) 
		{
			AFPold = 0.0;
			// u runs over [0.005, 0.9995] and v over [0, 2]; DomainGrid splits u at 2/3 and maps v
			// onto an angle.
			Umin = 0.005;
			Umax = 0.9995;
			Vmin = 0.0;
			Vmax = 2.0;
			iFirstInHelper = false;
			iBeginMiddleInHelper = true;
			wantsToSeeDomain = false;
			canShowConjugateSurface = true;
		}

		public override double AFP
		{
			get
			{
				return (base.AFP);
			}
			set
			{
				// Every change of AFP marks the value array for recomputation, including the
				// temporary changes made in GetCenter.
				needsValueArray = true;
				base.AFP = AFPold = value;
			}
		}
		
		protected override void CreateData()
		{
			// Order matters: the period vectors need the base data and surface points, and the old
			// grid transforms must be cleared before new ones are added.
			base.CreateData();
			computePeriodData();
			DiscardGridTransforms();
			// Slot 0 is the identity for the base patch; each filled slot after it is registered
			// as one copy. The joined case fills slots 1–17, or 1–29 with Copies == 2, and the
			// independent case fills 1–17 or 1–23.
			TransformMatrix[] MarrH = new TransformMatrix[64];
			MarrH[0] = new TransformMatrix();
			TransformMatrix Mreflect = new TransformMatrix().Scale(1.0, 1.0, -1.0);  //mirror in z
			TransformMatrix Mhalfturn = new TransformMatrix().Scale(-1.0,1.0,-1.0).Reverse();
			TransformMatrix M120z = new TransformMatrix().RotateZ(120.0);
			for (int i = 0; !wantsToSeeDomain && !independentPatches && i < 2; i++)
			{
				MarrH[1 + i] = new TransformMatrix(MarrH[i]).LeftMultiplyBy(M120z);
				AddGridTransform(MarrH[1+i]);
			}
			for (int i = 0; !wantsToSeeDomain && !independentPatches && i < 3; i++)
			{
				// Scale(-1,-1,-1).Reverse() negates every coordinate, giving the point-inverted
				// partner of each of slots 0–2.
				MarrH[3 + i] = new TransformMatrix(MarrH[i]).Scale(-1.0, -1.0, -1.0).Reverse();
				AddGridTransform(MarrH[3+i]);
			}
			//Second row
			if (!wantsToSeeDomain && !independentPatches)
			{
				MarrH[6] = new TransformMatrix(MarrH[0]).Scale(-1.0, -1.0, -1.0).Reverse().Translate(surf_1);
				AddGridTransform(MarrH[6]);
				MarrH[7] = new TransformMatrix(MarrH[4]).Scale(-1.0, -1.0, -1.0).Reverse().Translate(surf_1);
				AddGridTransform(MarrH[7]);
			}
			for (int i = 0; !wantsToSeeDomain && !independentPatches && i < 4; i++)
			{
				// Slots 8 and 9 are written before they are read at i = 2 and 3, so 10 and 11 are
				// slots 6 and 7 turned twice by 120 degrees.
				MarrH[8 + i] = new TransformMatrix(MarrH[6 + i]).LeftMultiplyBy(M120z);
				AddGridTransform(MarrH[8 + i]);
			}
			for (int i = 0; !wantsToSeeDomain && !independentPatches && i < 6; i++)
			{
				MarrH[12 + i] = new TransformMatrix(MarrH[6 + i]).Scale(-1.0, -1.0, -1.0).Reverse();
				AddGridTransform(MarrH[12 + i]);
			}
			if (!wantsToSeeDomain && !independentPatches && Copies == 2)
			{
				//Third row.
				{
					// Msym places the third row; 20–23 chain the rotations the same way as 8–11.
					MarrH[18] = new TransformMatrix(MarrH[0]).LeftMultiplyBy(Msym);
					AddGridTransform(MarrH[18]);
					MarrH[19] = new TransformMatrix(MarrH[7]).LeftMultiplyBy(Msym);
					AddGridTransform(MarrH[19]);
				}
				for (int i = 0; i < 4; i++)
				{
					MarrH[20 + i] = new TransformMatrix(MarrH[18 + i]).LeftMultiplyBy(M120z); 
					AddGridTransform(MarrH[20 + i]); 
				}
				for (int i = 0; i < 6; i++)
				{
					MarrH[24 + i] = new TransformMatrix(MarrH[18 + i]).Scale(-1.0, -1.0, -1.0).Reverse(); 
					AddGridTransform(MarrH[24 + i]);
				}
			}
			else if (!wantsToSeeDomain && independentPatches)
			{
				MarrH[1] = new TransformMatrix(MarrH[0]).LeftMultiplyBy(M120z); 
				AddGridTransform(MarrH[1]);
				MarrH[2] = new TransformMatrix(MarrH[1]).LeftMultiplyBy(M120z); 
				AddGridTransform(MarrH[2]);
				for (int i = 0; i<3; i++)
				{
					// The independent layout reflects in z and shifts by transZ, then half-turns
					// and shifts by transY, then rotates about z.
					MarrH[3+i] = new TransformMatrix(MarrH[i]).LeftMultiplyBy(Mreflect).Translate(transZ);
					AddGridTransform(MarrH[3+i]);
				}
				for (int i = 0; i < 6; i++)
				{
					MarrH[6+i] = new TransformMatrix(MarrH[i]).LeftMultiplyBy(Mhalfturn).Translate(transY);
					AddGridTransform(MarrH[6+i]);
				}
				for (int i = 0; i < 6; i++)
				{
					MarrH[12 + i] = new TransformMatrix(MarrH[6 + i]).LeftMultiplyBy(M120z); 
					AddGridTransform(MarrH[12+i]);
				}
				if (Copies == 2)
				{
					for (int i = 0; i < 6; i++)
					{
						MarrH[18 + i] = new TransformMatrix(MarrH[12 + i]).LeftMultiplyBy(M120z); 
						AddGridTransform(MarrH[18+i]);
					}
				}
			}
		}

		public static double paramRescaleEnd(double x)
		{
			// Maps [0,1] onto [0,1] and flattens the end near x = 1; paramRescaleStart flattens
			// the start instead.
			return Math.Sin(Math.PI*0.5*x);
		}

		public static double paramRescaleStart(double x)
		{
			return 1.0 - Math.Cos(Math.PI * 0.5 * x);
		}

		public static double paramRescaleBoth(double x)
		{
			// Takes x in [0,2] to [0,1] and flattens both ends: Both(0) = 0, Both(1) = 0.5,
			// Both(2) = 1.
			return (1.0 - Math.Cos(Math.PI * 0.5 * x))/2.0;
		}

		protected override Complex DomainGrid(double u, double v)
		{
			double epsilon = 0.5 / 1024;
			double argz = 0.0; double r = 0.0;
			// Radius climbs from 0 to gbranch over u in [0, 2/3], then to 1; for example, u = 1/3
			// gives gbranch/2 and u = 1 gives 1.
			if (u <= 2.0 / 3.0) r = gbranch * paramRescaleBoth(3.0 * u);
			else if (u <= 1.0) r = gbranch + (1.0 - gbranch) * paramRescaleStart(3.0 * u - 2.0);
			argz = 2.0 * Math.PI / 3.0 * paramRescaleBoth(v);
			// On the circle r = gbranch, z = gbranch and z = gbranch·e^(2πi/3) make z³ + z⁻³ equal
			// a3, which zeroes mu's denominator. Within 2ε of either v end, v is pulled halfway
			// toward ε or 2 − ε, so v = 0 becomes ε/2 and the grid avoids those two points.
			if (Math.Abs(u - 2.0 / 3.0) < epsilon)
			{
				if (v <= 2.0 * epsilon) argz = 2.0 * Math.PI / 3.0 * paramRescaleBoth(epsilon - (epsilon - v) / 2.0);
				else if ((2.0 - v) <= 2.0 * epsilon) argz = 2.0 * Math.PI / 3.0 * paramRescaleBoth(2.0 - epsilon + (epsilon - (2.0 - v)) / 2.0);
			}
			return new Complex(r * Math.Cos(argz), r * Math.Sin(argz));
		}

		protected override Complex Gauss(Complex z)
		{
			return new Complex(z);
		}

		protected Complex mu(Complex z)
		{
			// Computes sqrt(1 / (a3 − z³ − z⁻³)), taking the root branch nearer ONE_C.
			Complex z3 = new Complex(z.integerPower(3));
			Complex z3i = z3.inverse();
			Complex z3s = z3 + z3i;
			z3s.re = a3 - z3s.re;
			z3s.im = -z3s.im;
			z3s.AssignInvert();
			Complex muroot = z3s.squareRootNearer(ONE_C);
			return (muroot);
		}

		protected override Complex HPrime(Complex z)
		{
			// HPrime = scale·mu(z)/z; for example, aa = 0.5 gives a3 = 0.125 + 8 = 8.125 and scale
			// = 1.
			Complex oneoverm = mu(z);
			oneoverm /= z;
			oneoverm *= scale;
			return oneoverm;
		}

		protected override void RedoConstants()
		{
			base.RedoConstants();
			gbranch = aa;
			// a3 is g³ + g⁻³, the value z³ + z⁻³ takes at z = gbranch.
			a3 = gbranch * gbranch * gbranch;
			a3 += 1.0 / a3;
			scale = Math.Sqrt(0.5 / gbranch);

		}

		protected override ComplexVector3D GetCenter()
		{
			// ee has modulus 0.5/sin 15° and argument 75°. Multiplying delta by it rotates and
			// scales the offset from helper point [0,0] toward the mid-column point, and the z
			// real part is then zeroed.
			double dd = 0.5 / Math.Sin(Math.PI / 12.0);
			Complex ee = new Complex(dd * Math.Cos(5.0 * Math.PI / 12.0), dd * Math.Sin(5.0 * Math.PI / 12.0));
			Vector3D v1;
			ComplexVector3D helpcentre = new ComplexVector3D(HelperToMinimal(HelperArray[0, 0]));
			ComplexVector3D helpfar = new ComplexVector3D(HelperToMinimal(HelperArray[0, (int)Math.Floor(Vcount/2.0)]));
			ComplexVector3D delta = helpfar - helpcentre;
			delta *= ee;
			delta += helpcentre;
			delta.z.re = 0.0;
			ComplexVector3D returnposition = new ComplexVector3D(MinimalToHelper(delta));
			if (independentPatches)
			{
				// AFP is switched to 0 and π/2 to sample the surface and its conjugate, then
				// restored. Two helper entries in row floor(2·Ucount/3) are overwritten, and the
				// returned centre is shifted by two thirds of surf_1 + surf_2.
				double oldAFP = AFP;
				helpcentre = new ComplexVector3D(HelperToMinimal(HelperArray[(int)Math.Floor(Ucount * 2.0 / 3.0), 0]));
				helpfar = new ComplexVector3D(HelperToMinimal(HelperArray[(int)Math.Floor(Ucount * 2.0 / 3.0), Vcount - 1]));
				AFP = 0.0;
				surf_1 = SurfacePoint(0.5, 0.0);
				v1 = SurfacePoint(0.75, 0.0);
				surf_1.y = v1.y;
				AFP = Math.PI / 2.0;
				v1 = SurfacePoint(0.75, 0.0);
				helpcentre.x.re = surf_1.x;
				helpcentre.y.re = surf_1.y;
				helpcentre.z.re = surf_1.z;
				helpcentre.z.im = v1.z;
				HelperArray[(int)Math.Floor(Ucount * 2.0 / 3.0), 0] = MinimalToHelper(helpcentre);
				surf_1 -= delta.re();
				surf_1.z = 0.0;
				// surf_2 has length |surf_1.y| and points at 30 degrees in the xy-plane.
				surf_2 = new Vector3D(0.5*Math.Sqrt(3.0)*surf_1.y, 0.5*surf_1.y,0.0);
				helpfar.x.re = surf_2.x + delta.x.re;
				helpfar.y.re = surf_2.y + delta.y.re;
				helpfar.z.re = surf_2.z;
				helpfar.z.im = -v1.z;
				HelperArray[(int)Math.Floor(Ucount * 2.0 / 3.0), Vcount - 1] = MinimalToHelper(helpfar);
				trans = (surf_1 + surf_2) * (2.0 / 3.0);
				delta.x.re = delta.x.re + trans.x;
				delta.y.re = delta.y.re + trans.y;
				delta.z.re = delta.z.re + trans.z;
				returnposition = MinimalToHelper(delta);
				AFP = oldAFP;
			}
			return (returnposition);
		}
		
		public void computePeriodData()
		{
			// surf_1 and surf_3 are first taken relative to the centre; transY doubles the x
			// offset at (0.5, 0), and transZ doubles the z offset at (1, 1).
			ComplexVector3D centrePoint = HelperToMinimal(GetCenter());
			surf_1 = SurfacePoint(0.5, 0.0);
			surf_1 -= centrePoint.re();
			transY = new Vector3D(2.0 * surf_1.x, 0.0, 0.0);
			surf_3 = SurfacePoint(1.0, 1.0);
			surf_3 -= centrePoint.re();
			transZ = new Vector3D(0.0, 0.0, 2.0 * surf_3.z);
			// surf_1 is overwritten here as twice the point at (2/3, 0); this is the translation
			// used for the second row.
			surf_1 = SurfacePoint(2.0 / 3.0, 0.0);
			surf_1 *= 2.0;
			norm_3 = surfaceNormal(1.0, 1.0);
			double dp2 = norm_3.Dot(surf_3);
			// trans is twice surf_3 minus its component along norm_3.
			trans = new Vector3D(surf_3.x - dp2*norm_3.x, surf_3.y - dp2*norm_3.y, surf_3.z - dp2*norm_3.z);
			trans *= 2.0;
			double x = Math.Cos(2.0 * Math.PI / 3.0);
			double y = Math.Sin(2.0 * Math.PI / 3.0);
			// The 3×3 part [x y 0; y −x 0; 0 0 −1] has determinant +1: a half-turn about the
			// horizontal line at 60 degrees, followed by translation by trans.
			Msym = TransformMatrix.SetTransformMatrix(x, y, 0.0, trans.x, y, -x, 0.0, trans.y, 0.0, 0.0, -1.0, trans.z, true);
		
		}

	}
}
