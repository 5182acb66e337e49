using System;
using System.Linq;
using Xunit;

namespace Tests
{
    public class WeierstrassControllers2Tests
    {
        const string HalfPi = "1.5707963267948966";

        // Largest distance from a point (i, j) of copy k, over the given points, to the grid edges of the other copies.
        static double GapToOtherCopies(Func<int, int, int, double[]> at, int nu, int nv, int copies, int k, params int[][] ij)
        {
            var edges = Enumerable.Range(0, copies).Where(c => c != k).SelectMany(c => Enumerable.Range(0, nu)
                .SelectMany(i => Enumerable.Range(0, nv).Where(j => i == 0 || j == 0 || i == nu - 1 || j == nv - 1)
                .Select(j => at(i, j, c)))).ToArray();
            return ij.Max(q => edges.Min(e => Drive.Dist(at(q[0], q[1], k), e)));
        }

        static int[][] Row(int i, int nv) { return Enumerable.Range(0, nv).Select(j => new[] { i, j }).ToArray(); }
        static int[][] Column(int j, int nu) { return Enumerable.Range(0, nu).Select(i => new[] { i, j }).ToArray(); }

        [Fact]
        public void LidinoidTilesMeetAlongTheEdgesOfTheSector()
        {
            // 30 copies; the last is the patch itself. Its radial edges and its rim lie on edges of other tiles.
            var at = Drive.Grid(new LidinoidHfamily.LidinoidHfamily(), 13, 13, 30, "UCount=13", "VCount=13", "Copies=2", "AFP=0", "AA=0.5353");
            Assert.True(GapToOtherCopies(at, 13, 13, 30, 29, Column(0, 13).Concat(Column(12, 13)).Concat(Row(12, 13)).ToArray()) < 0.03);
        }

        [Fact]
        public void LopezRosSeamClosesAndTheCopyTurnsAboutTheStraightEdge()
        {
            // u = -1.5 .. 1.5. The edges v = -1 and v = 1 are one curve for u < 0 and the straight line x = z = 0 for
            // u > 0, about which copy 0 (a half-turn about the y axis) meets the patch (copy 1).
            var at = Drive.Grid(new LopezRosNoGo.LopezRosNoGo(), 7, 7, 2, "Umin=-1.5", "Umax=1.5", "UCount=7", "VCount=7", "AFP=0", "LRP=0", "Pos=10");
            for (int i = 0; i < 7; i++)
            {
                if (i < 3) Assert.True(Drive.Dist(at(i, 0, 1), at(i, 6, 1)) < 1e-6);
                if (i > 3) Assert.True(Drive.Dist(at(i, 0, 1), at(i, 0, 0)) < 1e-6 && Drive.Dist(at(i, 6, 1), at(i, 6, 0)) < 1e-6);
            }
        }

        [Fact]
        public void PlanarEnneperIsItsWeierstrassIntegral()
        {
            // g = z^3, dh = dz on z = e^(u + iv): x3 = Re 2z and x1 + i x2 = conj(-1/(2 z^2)) - z^4 / 4, up to a translation.
            var at = Drive.Grid(new PlanarEnneper.PlanarEnneper(), 3, 9, 1, "Umin=-0.5", "Umax=0.5", "Vmin=0", "Vmax=6.283185307179586",
                "UCount=3", "VCount=9", "Only3=3", "Exponent=2", "AFP=0");
            Func<int, int, double[]> expected = (i, j) =>
            {
                double r = Math.Exp(-0.5 + 0.5 * i), t = j * Math.PI / 4, r2 = -0.5 / (r * r), r4 = -0.25 * Math.Pow(r, 4);
                return new[] { r2 * Math.Cos(2 * t) + r4 * Math.Cos(4 * t), r2 * Math.Sin(2 * t) + r4 * Math.Sin(4 * t), 2 * r * Math.Cos(t) };
            };
            double[] shift = at(0, 0, 0).Zip(expected(0, 0), (a, b) => a - b).ToArray();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 9; j++)
                    for (int d = 0; d < 3; d++)
                        Assert.Equal(expected(i, j)[d] + shift[d], at(i, j, 0)[d], 6);
        }

        [Fact]
        public void RiemannTurnsHalfAboutTheAxisThroughItsMiddle()
        {
            // z -> -1/z maps (u, v) to (pi - u, -v): a half-turn about the line through the middle point parallel to y,
            // the line the translated copies are built on.
            var at = Drive.Grid(new Riemann.Riemann(), 7, 13, 4, "Vmax=3", "UCount=7", "VCount=13", "Copies=1", "AFP=0", "AA=1");
            double[] m = at(3, 6, 3);
            for (int i = 0; i < 7; i++)
                for (int j = 0; j < 13; j++)
                {
                    double[] p = at(i, j, 3), q = at(6 - i, 12 - j, 3);
                    Assert.True(Drive.Dist(new[] { 2 * m[0] - p[0], p[1], 2 * m[2] - p[2] }, q) < 1e-3);
                }
        }

        [Theory]
        [InlineData("0")]
        [InlineData(HalfPi)]
        public void ScherkCopiesMeetAlongTheEdges(string afp)
        {
            // 16 copies, the last the patch itself; its edges on the unit circle and at v = -pi/2 lie on other copies.
            var at = Drive.Grid(new Scherk_Weierstrass.Scherk_Weierstrass(), 5, 7, 16, "Umin=-3", "UCount=5", "VCount=7", "Copies=2",
                "AFP=" + afp, "AA=0.25", "Exponent=2");
            Assert.True(GapToOtherCopies(at, 5, 7, 16, 15, Row(4, 7).Concat(Column(0, 5)).ToArray()) < 1e-6);
        }

        [Theory]
        [InlineData("0")]
        [InlineData(HalfPi)]
        public void SchoenCLPCopiesMeetAlongTheEdges(string afp)
        {
            // 24 copies, the last the patch itself; its edges v = -1 and v = 1 lie on other copies.
            var at = Drive.Grid(new SchoenCLPsurface.SchoenCLPsurface(), 7, 12, 24, "UCount=7", "VCount=12", "Copies=2", "AFP=" + afp,
                "AA=0.75", "BB=0.25");
            Assert.True(GapToOtherCopies(at, 7, 12, 24, 23, Column(0, 7).Concat(Column(11, 7)).ToArray()) < 1e-4);
        }
    }
}
