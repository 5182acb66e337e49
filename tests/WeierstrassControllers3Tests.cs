using System;
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Surfaces 030, 031, 032, 034, 035 driven as the host drives them. Points come Index1 outer,
    /// Index2, Index3 inner; the copy the grid transforms end with is the untransformed patch.
    /// </summary>
    public class WeierstrassControllers3Tests
    {
        // Some point of a copy other than `copy` lies within tol of q.
        static bool Shared(double[][] p, int copies, int copy, double[] q, double tol)
        {
            return p.Where((r, k) => k % copies != copy).Any(r => Drive.Dist(r, q) < tol);
        }

        [Fact]
        public void SchwarzHStraightEdgeRunsThroughTheVertexAndIsShared()
        {
            const int N = 13, C = 30;
            // AFP 0 with Copies 2: the connected layout, 30 copies, the triangle vertex (domain
            // centre) at the origin; copy 31 does not exist.
            var p = Drive.Run(new SchwarzHsurface.SchwarzHsurface(), "UCount=13", "VCount=13", "Copies=2", "AFP=0",
                "AA=0.5", "Index1=1:13:13", "Index2=1:13:13", "Index3=1:31:31");
            Func<int, int, int, double[]> at = (i, j, c) => p[(i * N + j) * (C + 1) + c];
            Assert.True(p.All(q => q.All(x => !double.IsNaN(x) && !double.IsInfinity(x))));
            Assert.True(Enumerable.Range(0, C).All(c => at(N - 1, 0, c).Any(x => x != 0)));
            Assert.Equal(new double[3], at(N - 1, 0, C));
            // The edge v = 0 from the vertex to the branch circle (u <= 2/3) is a horizontal straight
            // line through the origin, and the copy on its other side runs along it.
            double[] far = at(6, 0, C - 1);
            for (int i = 0; i <= 6; i++)
            {
                double[] q = at(i, 0, C - 1);
                Assert.Equal(0, q[2], 3);
                Assert.Equal(0, q[0] * far[1] - q[1] * far[0], 3);
                Assert.True(Shared(p, C + 1, C - 1, q, 1e-3));
            }
        }

        [Fact]
        public void SchwarzPDCopiesShareTheEdgesOfThePatch()
        {
            const int NU = 5, NV = 13, C = 24;
            var p = Drive.Run(new SchwarzPDsurface.SchwarzPDsurface(), "UCount=5", "VCount=13", "Copies=1", "AFP=0",
                "AA=0.25", "BB=0.75", "Index1=1:5:5", "Index2=1:13:13", "Index3=1:24:24");
            Assert.True(p.All(q => q.All(x => !double.IsNaN(x) && !double.IsInfinity(x))));
            // The point-reflected patch (copy 1): its cut edges v = 0, 1 and its rim (|z| near 1,
            // three planar arcs meeting at the branch points v = 1/3, 2/3) are each shared with
            // another copy. The inner end u = Umin is a small hole.
            for (int i = 1; i < NU; i++)
                for (int j = 0; j < NV; j++)
                    if ((j == 0 || j == NV - 1 || i == NU - 1) && j != 4 && j != 8)
                        Assert.True(Shared(p, C, 0, p[(i * NV + j) * C], 1e-3), "point " + i + "," + j);
        }

        [Fact]
        public void SkewKnoidCopiesCloseUpAroundThePatch()
        {
            const int NU = 5, NV = 13, C = 12;
            // Exponent 3, AFP 0: the patch, its mirror, three turns and the z-mirror: 4k copies.
            var p = Drive.Run(new Skew_K_noid.Skew_K_noid(), "UCount=5", "VCount=13", "Umin=-2", "AFP=0", "AA=0.25",
                "Exponent=3", "Index1=1:5:5", "Index2=1:13:13", "Index3=1:13:13");
            Assert.True(p.All(q => q.All(x => !double.IsNaN(x) && !double.IsInfinity(x))));
            Assert.Equal(new double[3], p[C]);
            // Every edge point but the open end u = Umin is shared with another copy.
            for (int i = 1; i < NU; i++)
                for (int j = 0; j < NV; j++)
                    if (j == 0 || j == NV - 1 || i == NU - 1)
                        Assert.True(Shared(p, C + 1, C - 1, p[(i * NV + j) * (C + 1) + C - 1], 1e-4), "point " + i + "," + j);
        }

        [Fact]
        public void SymmetricKNoidIsSymmetricAndItsConjugateCopiesMeet()
        {
            // Exponent 3 (odd: Jorge-Meeks data), u from end to end: 2k copies.
            var p = Drive.Run(new Symmetric_K_Noid.Symmetric_K_Noid(), "UCount=7", "VCount=7", "Umin=-2", "Umax=2",
                "AFP=0", "AA=0.5", "Exponent=3", "Index1=1:7:7", "Index2=1:7:7", "Index3=1:6:6");
            Assert.True(p.All(q => q.All(x => !double.IsNaN(x) && !double.IsInfinity(x))));
            // The union of the copies goes over into itself when turned by 120 degrees about z.
            double s = Math.Sin(2 * Math.PI / 3), co = Math.Cos(2 * Math.PI / 3);
            foreach (double[] q in p)
            {
                double[] r = { co * q[0] - s * q[1], s * q[0] + co * q[1], q[2] };
                Assert.Contains(p, t => Drive.Dist(t, r) < 1e-6);
            }
            // Exponent 4 at AFP = pi/2: each half of the edge v = Vmax is a straight line another copy turns about.
            p = Drive.Run(new Symmetric_K_Noid.Symmetric_K_Noid(), "UCount=7", "VCount=7", "Umin=-2", "Umax=2",
                "AFP=1.5707963267948966", "AA=0.5", "Exponent=4", "Index1=1:7:7", "Index2=1:7:7", "Index3=1:4:4");
            for (int i = 0; i < 7; i++) Assert.True(Shared(p, 4, 3, p[(i * 7 + 6) * 4 + 3], 1e-6), "node " + i);
        }

        [Fact]
        public void WavyEnneperMatchesItsClosedForm()
        {
            // g = z + b z^5, h' = g on z = e^(u + iv): X = int g^2, the point is
            // (Re(z - X), -Im(z + X), Re int 2g) up to the centring offset.
            const int NU = 5, NV = 9;
            var p = Drive.Run(new WavyEnneper_Weierstrass.WavyEnneper_Weierstrass(), "Umin=-1", "Umax=0.3", "Vmin=0",
                "Vmax=6.283185307179586", "UCount=5", "VCount=9", "BB=0.3", "CC=0.4", "Exponent=1", "HigherExponent=5",
                "AFP=0", "Index1=1:5:5", "Index2=1:9:9");
            Complex b = Complex.FromPolarCoordinates(0.3, 0.4);
            Func<Complex, double[]> f = z =>
            {
                Complex x = z * z * z / 3 + 2 * b * Complex.Pow(z, 7) / 7 + b * b * Complex.Pow(z, 11) / 11;
                return new[] { (z - x).Real, -(z + x).Imaginary, (z * z + b * Complex.Pow(z, 6) / 3).Real };
            };
            Func<int, double[]> exact = k => f(Complex.FromPolarCoordinates(Math.Exp(-1 + 1.3 * (k / NV) / (NU - 1)), 2 * Math.PI * (k % NV) / (NV - 1)));
            for (int k = 0; k < NU * NV; k++)
                for (int m = 0; m < 3; m++)
                    Assert.Equal(exact(k)[m] - exact(0)[m], p[k][m] - p[0][m], 8);
        }
    }
}
