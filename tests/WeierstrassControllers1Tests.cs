using System;
using System.Linq;
using Xunit;
using C = System.Numerics.Complex;

namespace Tests
{
    public class WeierstrassControllers1Tests
    {
        const string Pi = "3.141592653589793", TwoPi = "6.283185307179586", HalfPi = "1.5707963267948966";

        static void Same(double[] a, double[] b, double tolerance)
        {
            for (int d = 0; d < 3; d++) Assert.Equal(a[d], b[d], tolerance);
        }

        static double[] Mirror(double[] a, double[] b) { return new[] { a[0] - b[0], a[1] - b[1], a[2] + b[2] }; }

        [Fact]
        public void CatenoidFenceHeightIsLogDistanceToTheEndAndItsCopiesMeetIt()
        {
            // AA = 0: P = 1, R = sqrt 2; the circle v = PL = log(P / R) runs through the branch point 0.
            var p = Drive.Grid(new Catenoid_fence.Catenoid_fence(), 5, 5, 4, "Umin=-" + Pi, "Umax=" + Pi, "Vmin=-0.9", "Vmax=0.3",
                "UCount=5", "VCount=5", "AA=0", "Copies=2", "AFP=0");
            double pl = Math.Log(1 / Math.Sqrt(2));
            for (int j = 0; j < 5; j++)
            {
                double v = -0.9 + 0.3 * j;
                // dh = r1 dz / (z - P), r1 = 1/2: the height is 2 r1 log|z - P| = v, zero on the middle row.
                for (int i = 0; i < 5; i++) Assert.Equal(v + 0.3, p(i, j, 3)[2], 1e-6);
                // Copies are [mirror in y, shift by the x period, both, the surface itself].
                if (v < pl) Same(p(0, j, 0), p(0, j, 3), 1e-6);
                else Same(p(4, j, 1), p(0, j, 3), 1e-6);
            }
            // AFP = pi/2: the u = -pi column below PL is a straight line; the flag05 copy turns about it.
            p = Drive.Grid(new Catenoid_fence.Catenoid_fence(), 5, 5, 2, "Umin=-" + Pi, "Umax=" + Pi, "Vmin=-0.9", "Vmax=0.3",
                "UCount=5", "VCount=5", "AA=0", "Copies=1", "AFP=" + HalfPi);
            for (int j = 0; j < 2; j++) Same(p(0, j, 0), p(0, j, 1), 1e-6);
        }

        [Fact]
        public void CatenoidEnneperIsItsWeierstrassIntegral()
        {
            var p = Drive.Grid(new CatenoidEnneper.CatenoidEnneper(), 5, 9, 1, "Umin=-1", "Umax=1", "Vmin=0", "Vmax=" + TwoPi,
                "UCount=5", "VCount=9", "AA=1", "Exponent=2", "AFP=0");
            // a = 1, ex = 2: g = r1 (z^2 - 2) / z, dh = r2 g dz; x = Re int r2 (1 - g^2), y = Re int i r2 (1 + g^2),
            // z = Re int 2 r2 g, from the centre z = -1 (u = 0, v = pi).
            double r1 = 1 / 4.0, r2 = 0.4 / 2;
            Func<C, double[]> f = z =>
            {
                C g2 = r1 * r1 * (z * z * z / 3 - 4 * z - 4 / z), g = r1 * (z * z / 2 - 2 * C.Log(z));
                return new[] { (r2 * (z - g2)).Real, (C.ImaginaryOne * r2 * (z + g2)).Real, (2 * r2 * g).Real };
            };
            double[] o = f(new C(-1, 0));
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 9; j++)
                {
                    double[] e = f(C.FromPolarCoordinates(Math.Exp(-1 + 0.5 * i), Math.PI / 4 * j));
                    Same(new[] { e[0] - o[0], e[1] - o[1], e[2] - o[2] }, p(i, j, 0), 1e-6);
                }
        }

        [Fact]
        public void ChenGackstatterCopiesMeetAlongItsSeamAndItsStraightLines()
        {
            // Umin = -0.9: u = -0.9 + 0.09 i; rad < 1 (the seam on the real axis) for u < 0, straight lines for u > 0.
            var p = Drive.Grid(new ChenGackstatter.ChenGackstatter(), 21, 9, 6, "Umax=0.9", "UCount=21", "VCount=9",
                "Exponent=3", "LRP=1", "AFP=0");
            // Copies: flower 1..5 (each a z mirror and a 60 degree turn of the last), then the surface itself.
            for (int i = 0; i <= 7; i++) Same(p(i, 0, 1), p(i, 8, 5), 1e-5);
            for (int i = 13; i < 21; i++) Same(p(i, 0, 0), p(i, 8, 5), 1e-2);
        }

        [Fact]
        public void CostaHoffmanMeeksClosesWithItsLrpAndOnlyThen()
        {
            Func<string, Func<int, int, int, double[]>> run = lrp => Drive.Grid(new CostaHoffmanMeeks.CostaHoffmanMeeks(), 9, 9, 4,
                "Umin=-1", "Umax=1", "UCount=9", "VCount=9", "Exponent=2", "LRP=" + lrp, "AFP=0");
            // Turn of the boundary row j about the z axis: zero when the row's straight part (u > 0) meets the axis.
            Func<Func<int, int, int, double[]>, int, double> miss = (q, j) =>
            {
                double[] a = q(6, j, 3), b = q(8, j, 3);
                return (a[0] * b[1] - a[1] * b[0]) / Math.Sqrt((b[0] - a[0]) * (b[0] - a[0]) + (b[1] - a[1]) * (b[1] - a[1]));
            };
            var p = run("1");
            for (int i = 0; i < 9; i++)
            {
                // Copies: turns by 90 degrees with a z mirror, 2 and 3 of them, then the surface itself.
                if (i < 4) Same(p(i, 0, 1), p(i, 8, 3), 1e-6);
                if (i > 4) { Same(p(i, 0, 2), p(i, 8, 3), 1e-6); Assert.Equal(0, p(i, 0, 3)[2], 1e-6); }
            }
            Assert.Equal(0, miss(p, 0), 1e-6);
            Assert.Equal(0, miss(p, 8), 1e-6);
            // LRP scales the closed Gauss map; 0.9 gives a finite surface that no longer closes.
            Assert.True(Math.Abs(miss(run("0.9"), 0)) > 0.01);
        }

        [Fact]
        public void DoubleEnneperIsClosedAndMirrorSymmetric()
        {
            var p = Drive.Grid(new DoubleEnneper.DoubleEnneper(), 5, 9, 1, "Umin=0", "Umax=0", "Vmin=0", "Vmax=" + TwoPi,
                "UCount=5", "VCount=9", "AA=1.5", "BB=0", "Exponent=2", "AFP=0");
            double[] s = Mirror(p(0, 0, 0), p(4, 0, 0));
            for (int i = 0; i < 5; i++)
            {
                Same(p(i, 0, 0), p(i, 8, 0), 1e-6);
                for (int j = 0; j < 9; j++)
                {
                    // z -> 1/z (u -> -u) mirrors the surface in a horizontal plane, z -> conj z in y = 0.
                    double[] a = p(i, j, 0), b = p(i, 8 - j, 0);
                    Same(s, Mirror(a, p(4 - i, j, 0)), 1e-6);
                    Same(a, new[] { b[0], -b[1], b[2] }, 1e-6);
                }
            }
        }

        [Fact]
        public void DoublyPeriodicJDHasStraightEdgesItsCopiesTurnAbout()
        {
            var p = Drive.Grid(new DoublyPeriodicJD.DoublyPeriodicJD(), 5, 5, 8, "Umin=-1.5", "UCount=5", "VCount=5", "Copies=1",
                "AA=0", "AFP=0");
            // v = -pi/2 and pi/2 map onto the imaginary axis: lines along x. Copy 3 turns about the line v = pi/2;
            // the surface's centre is integrated up to a branch point, hence the loose match.
            for (int i = 0; i < 4; i++)
                foreach (int j in new[] { 0, 4 })
                {
                    Assert.Equal(p(0, j, 7)[1], p(i, j, 7)[1], 1e-9);
                    Assert.Equal(p(0, j, 7)[2], p(i, j, 7)[2], 1e-9);
                }
            for (int i = 0; i < 5; i++) Same(p(i, 4, 3), p(i, 4, 7), 0.02);
            // AFP = pi/2: the row v = -pi/2 is a straight line; copy 3 turns about it.
            p = Drive.Grid(new DoublyPeriodicJD.DoublyPeriodicJD(), 5, 5, 8, "Umin=-1.5", "UCount=5", "VCount=5", "Copies=1",
                "AA=0", "AFP=" + HalfPi);
            for (int i = 0; i < 5; i++) Same(p(i, 0, 3), p(i, 0, 7), 1e-6);
        }

        [Fact]
        public void DoublyPeriodicJEIsFiniteThroughItsCentreAndItsMirrorCopyMeetsIt()
        {
            // AA = 0: PL = pi/4; Umin = 2 log tan(PL/2) puts the column of the branch point cP on a grid node.
            string umin = (2 * Math.Log(Math.Tan(Math.PI / 8))).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            var p = Drive.Grid(new DoublyPeriodicJE.DoublyPeriodicJE(), 5, 5, 4, "Umin=" + umin, "UCount=5", "VCount=5",
                "Copies=1", "AA=0", "AFP=0");
            double[] s = Mirror(p(0, 1, 3), p(4, 1, 3));
            for (int i = 0; i < 5; i++)
            {
                // Copy 0 mirrors in x = 0, where the edges between the branch points lie.
                if (i > 0 && i < 4) { Same(p(i, 0, 0), p(i, 0, 3), 1e-6); Same(p(i, 4, 0), p(i, 4, 3), 1e-6); }
                // u -> -u (z -> -z) mirrors the surface in a horizontal plane.
                for (int j = 1; j < 4; j++) Same(s, Mirror(p(i, j, 3), p(4 - i, j, 3)), 1e-6);
            }
            // AFP = pi/2: row 0 up to the branch point is a straight line; copy 1 turns about it. The centre is
            // integrated up to the branch point, hence the loose match.
            p = Drive.Grid(new DoublyPeriodicJE.DoublyPeriodicJE(), 5, 5, 4, "Umin=" + umin, "UCount=5", "VCount=5",
                "Copies=1", "AA=0", "AFP=" + HalfPi);
            for (int i = 0; i < 2; i++) Same(p(i, 0, 1), p(i, 0, 3), 0.01);
        }
    }
}
