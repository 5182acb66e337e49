/*
 * Tests that Grid3D keeps one copy per grid transform plus the untransformed patch, even after
 * repeated runs. Also drives Helicoid_Weierstrass over a 5 by 9 grid and checks the shape at AFP 0
 * (a helicoid) and AFP pi/2 (a catenoid). Circumcentre recovers the vertical axis of the
 * catenoid's circles from three points.
 */
using System;
using Xunit;

namespace Tests
{
    public class HelicoidWeierstrassTests
    {
        const int NU = 5, NV = 9;

        // u = -1 .. 1 (the waist u = 0 is the middle row), v = -2 .. 2.5.
        static Func<int, int, double[]> Run(string afp)
        {
            double[][] p = Drive.Run(new Helicoid_Weierstrass.Helicoid_Weierstrass(), "Umin=-1", "Umax=1", "Vmin=-2",
                "Vmax=2.5", "UCount=5", "VCount=9", "AFP=" + afp, "Index1=1:5:5", "Index2=1:9:9");
            // Points come with the u index outer, so node (i, j) sits at i * NV + j.
            return (i, j) => p[i * NV + j];
        }

        static double[] Circumcentre(double[] a, double[] b, double[] c)
        {
            // Only x and y are used, giving a centre in the horizontal plane; d is zero when the
            // three points are collinear.
            double d = 2 * (a[0] * (b[1] - c[1]) + b[0] * (c[1] - a[1]) + c[0] * (a[1] - b[1]));
            Func<double[], double> n = q => q[0] * q[0] + q[1] * q[1];
            return new[] { (n(a) * (b[1] - c[1]) + n(b) * (c[1] - a[1]) + n(c) * (a[1] - b[1])) / d,
                           (n(a) * (c[0] - b[0]) + n(b) * (a[0] - c[0]) + n(c) * (b[0] - a[0])) / d };
        }

        class Square : WeierstrassMinimalSurface.Grid3D
        {
            public Square() : base(2, 2) { Umax = Vmax = 1; }
            /// <summary>
            /// The patch is the flat parameter square itself, so a mirror in x is easy to read off.
            /// </summary>
            protected override ValrilixMath.Vector3D SurfacePoint(double u, double v) { return new ValrilixMath.Vector3D(u, v, 0); }
        }

        [Fact]
        public void Grid3DRunTwiceKeepsOneCopyPerTransformAndTheIdentity()
        {
            var g = new Square();
            g.AddGridTransform(new ValrilixMath.TransformMatrix().Scale(-1, 1, 1));
            g.Run();
            g.Run();
            // Running twice must not pile up copies: the count stays at one mirrored copy plus the
            // identity.
            Assert.Equal(2, g.Copies);
            Assert.Equal(-1, g.Result(2, 2, 0).x);
            Assert.Equal(1, g.Result(2, 2, 1).x);
        }

        [Fact]
        public void AtAfpZeroTheHelperArrayGivesAHelicoid()
        {
            var at = Run("0");
            // Each v-column is a horizontal line; all meet one vertical axis; the line turns evenly with height.
            Func<int, double> angle = j => Math.Atan2(at(NU - 1, j)[1] - at(0, j)[1], at(NU - 1, j)[0] - at(0, j)[0]);
            // The waist point of the first column supplies the axis position, and every column's
            // line is checked to pass through it.
            double[] axis = at(NU / 2, 0);
            // IEEERemainder by pi folds the turn into [-pi/2, pi/2], because a line's direction is
            // defined only up to a half turn; for example, a raw difference of 3 becomes about
            // -0.14.
            double turnPerHeight = (Math.IEEERemainder(angle(1) - angle(0), Math.PI)) / (at(0, 1)[2] - at(0, 0)[2]);
            // A nonzero twist rules out a plane of parallel lines passing the checks below.
            Assert.True(Math.Abs(turnPerHeight) > 0.1);
            for (int j = 0; j < NV; j++)
            {
                double[] a = at(0, j), b = at(NU - 1, j);
                for (int i = 0; i < NU; i++)
                {
                    double[] c = at(i, j);
                    Assert.Equal(a[2], c[2], 9);
                    // A zero 2D cross product puts c on the line through a and b.
                    Assert.Equal(0, (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]), 6);
                }
                Assert.Equal(0, (b[0] - a[0]) * (axis[1] - a[1]) - (b[1] - a[1]) * (axis[0] - a[0]), 6);
                if (j > 0)
                    Assert.Equal(turnPerHeight, Math.IEEERemainder(angle(j) - angle(j - 1), Math.PI) / (a[2] - at(0, j - 1)[2]), 6);
            }
        }

        [Fact]
        public void AtAfpHalfPiTheHelperArrayGivesTheConjugateCatenoid()
        {
            var at = Run((Math.PI / 2).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            // Each u-row is a horizontal circle about one vertical axis; radius r = s cosh((z - c) / s),
            // s and c read off the waist row.
            double[] axis = Circumcentre(at(0, 0), at(0, 3), at(0, 7));
            Func<double[], double> radius = q => Math.Sqrt((q[0] - axis[0]) * (q[0] - axis[0]) + (q[1] - axis[1]) * (q[1] - axis[1]));
            // At the waist z = c, the formula gives r = s cosh 0 = s.
            double s = radius(at(NU / 2, 0)), c = at(NU / 2, 0)[2];
            for (int i = 0; i < NU; i++)
                for (int j = 0; j < NV; j++)
                {
                    double[] q = at(i, j);
                    Assert.Equal(at(i, 0)[2], q[2], 9);
                    Assert.Equal(s * Math.Cosh((q[2] - c) / s), radius(q), 6);
                }
        }
    }
}
