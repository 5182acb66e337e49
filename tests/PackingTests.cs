/*
 * Checks the packing library in two parts. Circles pulled around a centre or towards weighted
 * force points must end apart by at least their radii plus a gap. Rectangles must land inside bins
 * laid along a strip, with MinDistance between them. Each packer is loaded, initialised, run for a
 * fixed number of steps and then read back through one-based getters. The last test calls three
 * rectangle engines directly through RectanglePackerBase to see which sizes each one accepts in a
 * 10 by 8 space.
 */
using System;
using System.Linq;
using packing;
using Xunit;

namespace Tests
{
    public class PackingTests
    {
        /// <summary>
        /// Distance between two centres, taken as the length of their Point3 difference.
        /// </summary>
        static double Dist(Point3 a, Point3 b) { return (a - b).Length(); }

        /// <summary>Asserts no two circles come closer than their radii plus the gap.</summary>
        static Point3[] Separate(CirclePacker p, double[] r, double gap)
        {
            // The getters are one-based, hence Range(1, n). Circles come back in load order, so
            // c[i] pairs with r[i].
            Point3[] c = Enumerable.Range(1, r.Length).Select(p.GetCircle).ToArray();
            for (int i = 0; i < r.Length; i++)
                for (int j = i + 1; j < r.Length; j++)
                    Assert.True(Dist(c[i], c[j]) >= r[i] + r[j] + gap - 1e-9, "circles " + i + " and " + j + " overlap");
            return c;
        }

        [Fact]
        public void CirclesAroundACentreKeepTheGapAndCluster()
        {
            double[] r = { 1, 1, 1, 2, 1.5, 1, 0.5 };
            // MinDistance 0.5 is the gap that Separate and the clearance check below expect.
            var p = new CirclePackingAroundCenter { AutoDamp = true, MinDistance = 0.5f };
            p.SetCenter(1, 2, 0);
            for (int i = 0; i < r.Length; i++)
                p.LoadCircle((float)(1 + 10 * Math.Cos(i)), (float)(2 + 10 * Math.Sin(i)), 0, (float)r[i]);
            p.Initialize();
            p.Run(300);
            Point3[] c = Separate(p, r, 0.5);
            var centre = new Point3(1, 2, 0);
            // Each circle rests against another, and all lie within twice the radius of one disc
            // of their total area (they started 10 away).
            double disc = Math.Sqrt(r.Sum(x => (x + 0.25) * (x + 0.25)));
            for (int i = 0; i < r.Length; i++)
            {
                // The smallest clearance to any other circle, beyond the gap, must be between 0
                // and 0.01. So each circle touches some neighbour instead of stopping short.
                Assert.InRange(Enumerable.Range(0, r.Length).Where(j => j != i).Min(j => Dist(c[i], c[j]) - r[i] - r[j] - 0.5), -1e-9, 0.01);
                Assert.True(Dist(c[i], centre) + r[i] <= 2 * disc);
            }
        }

        [Fact]
        public void ARowOfCirclesGathersAtTheForcePoint()
        {
            var p = new CirclePackingByGravity { AutoDamp = true };
            for (int i = 0; i < 5; i++)
                p.LoadCircle(3 * i, 0, 0, 1);
            // The circles start in a row at x = 0, 3, 6, 9 and 12. The single force point sits 10
            // above the middle circle.
            p.LoadForce(6, 10, 0, 5);
            p.Initialize();
            p.Run(300);
            Point3[] c = Separate(p, new double[] { 1, 1, 1, 1, 1 }, 0);
            var force = new Point3(6, 10, 0);
            // One circle sits on the force point and the others touch it.
            Assert.InRange(c.Min(x => Dist(x, force)), 0, 0.01);
            // All circles have radius 1, so a circle touching the one on the force point has its
            // centre 2 away. The bound 2.01 allows that ring plus rounding.
            Assert.All(c, x => Assert.InRange(Dist(x, force), 0, 2.01));
        }

        [Fact]
        public void LargeCirclesGoToTheStrongForceAndSmallOnesToTheWeak()
        {
            // Circle 1 has radius 2 and starts above; circle 2 has radius 1 and starts below. The
            // force at x = -10 carries 10 and the force at x = 10 carries 2, so the test expects
            // circle 1 to go left and circle 2 to go right.
            var p = new CirclePackingByGravity { AdjacentCircles = 1, Damping = 0.2 };
            p.LoadCircle(0, 5, 0, 2);
            p.LoadCircle(0, -5, 0, 1);
            p.LoadForce(-10, 0, 0, 10);
            p.LoadForce(10, 0, 0, 2);
            p.Initialize();
            p.Run(300);
            Assert.True(p.GetCircle(1).X < 0 && p.GetCircle(2).X > 0);
        }

        [Fact]
        public void GravityRunsOnlyWithMoreCirclesThanNeighbours()
        {
            var p = new CirclePackingByGravity { AdjacentCircles = 2 };
            p.LoadCircle(0, 5, 0, 1);
            p.LoadCircle(0, -5, 0, 1);
            p.Initialize();
            p.Run(3);
            // With AdjacentCircles 2 and only two circles, circle 1 stays exactly at its loaded y
            // of 5. The same setup with AdjacentCircles 1 below does move it.
            Assert.Equal(5, p.GetCircle(1).Y);
            p = new CirclePackingByGravity { AdjacentCircles = 1 };
            p.LoadCircle(0, 5, 0, 1);
            p.LoadCircle(0, -5, 0, 1);
            p.Initialize();
            p.Run(3);
            Assert.True(p.GetCircle(1).Y < 5);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void RectanglesStayInsideTheirBinsAtLeastMinDistanceApart(int algorithm)
        {
            float[,] s = { { 4, 3 }, { 6, 2 }, { 3, 5 }, { 5, 5 }, { 2, 2 }, { 7, 1 }, { 2, 6 }, { 4, 4 }, { 1, 1 }, { 11, 1 } };
            int n = s.GetLength(0);
            var p = new RectanglePacker { Algorithm = algorithm, BinDistance = 2, MinDistance = 1 };
            for (int i = 0; i < n; i++)
                p.LoadRectangle(s[i, 0], s[i, 1]);
            // Bins are 10 by 8 and start at (100, 50). The checks below place the bins along x
            // every 12 units: a width of 10 plus BinDistance 2.
            p.StartPacking(10, 8, 100, 50, 0);
            var c = Enumerable.Range(1, n).Select(p.GetRectangle).ToArray();
            // Wider than the bin: placed nowhere.
            Assert.Equal(new Point3(), c[n - 1]);
            var bins = new int[n - 1];
            for (int i = 0; i < n - 1; i++)
            {
                // Bin index from the x offset. For example, x = 113 gives floor(13 / 12) = 1 and a
                // local x of 1, which must leave room for the width inside 10.
                bins[i] = (int)Math.Floor((c[i].X - 100) / 12);
                Assert.InRange(c[i].X - 100 - 12 * bins[i], 0, 10 - s[i, 0]);
                Assert.InRange(c[i].Y - 50, 0, 8 - s[i, 1]);
                // At least MinDistance apart.
                for (int j = 0; j < i; j++)
                    Assert.False(c[i].X < c[j].X + s[j, 0] + 1 && c[j].X < c[i].X + s[i, 0] + 1 && c[i].Y < c[j].Y + s[j, 1] + 1 && c[j].Y < c[i].Y + s[i, 1] + 1);
            }
            // 104 units of area do not fit one 80-unit bin.
            Assert.True(bins.Max() >= 1);
        }

        [Fact]
        public void EachEngineRefusesWhatDoesNotFit()
        {
            RectanglePackerBase[] engines = { new SimpleRectanglePacker(10, 8), new CygonRectanglePacker(10, 8), new ArevaloRectanglePacker(10, 8) };
            // Only ArevaloRectanglePacker is given Initialize(2, 2) before use.
            engines[2].Initialize(2, 2);
            foreach (RectanglePackerBase e in engines)
            {
                Point3 at;
                // In the 10 by 8 space, sizes 11 wide or 9 high are refused. A 10 by 7 rectangle
                // leaves a strip of height 1, where 1 by 2 no longer fits. A 10 by 1 rectangle
                // fills that strip at y = 7, after which even 1 by 1 is refused.
                Assert.False(e.TryPack(11, 1, out at));
                Assert.False(e.TryPack(1, 9, out at));
                Assert.True(e.TryPack(10, 7, out at));
                Assert.False(e.TryPack(1, 2, out at));
                Assert.True(e.TryPack(10, 1, out at));
                Assert.Equal(7, at.Y);
                Assert.False(e.TryPack(1, 1, out at));
            }
        }
    }
}
