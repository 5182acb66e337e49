/*
 * Checks that Vertex2D arithmetic round-trips and that Length is Euclidean. It also checks that
 * equality allows a one-millionth error and handles null, that Distance gives the squared
 * distance, and that the implicit conversions to and from double[] share one array.
 */
using MIConvexHull.MaxScriptConnection;
using Xunit;

namespace Tests
{
    public class Vertex2DTests
    {
        [Fact]
        public void ArithmeticUndoesItselfAndLengthIsEuclidean()
        {
            Vertex2D a = new Vertex2D(3, 4), b = new Vertex2D(1.5, -2.25);
            // Multiplying by 2.5 and then dividing by 2.5 should give back a's coordinates.
            Vertex2D sum = a + b, back = sum - b, scaled = 2.5 * a / 2.5;
            Assert.Equal(a.X, back.X, 12);
            Assert.Equal(a.Y, back.Y, 12);
            Assert.Equal(a.X + b.X, sum.X, 12);
            Assert.Equal(a.Y, scaled.Y, 12);
            // (3, 4) is a 3-4-5 right triangle, so its length is exactly 5.
            Assert.Equal(5, a.Length(), 12);
        }

        [Fact]
        public void EqualityToleratesOneMillionthAndNull()
        {
            var a = new Vertex2D(1, 2);
            // An error of 0.9e-6 in each coordinate still counts as equal, while 2e-6 in one
            // coordinate does not, so the tolerance lies between them.
            Assert.True(a == new Vertex2D(1 + 0.9e-6, 2 - 0.9e-6));
            Assert.True(a.Equals(new Vertex2D(1 - 0.9e-6, 2)));
            Assert.False(a == new Vertex2D(1 + 2e-6, 2));
            Assert.True(a != new Vertex2D(1, 2 - 2e-6));
            Assert.False(a.Equals(new Vertex2D(1, 2 + 2e-6)));

            // A null on either side of == gives false rather than throwing, and null == null is
            // true.
            Vertex2D none = null;
            Assert.False(a == none);
            Assert.False(none == a);
            Assert.True(none == null);
            Assert.False(a.Equals(none));
        }

        [Fact]
        public void DistanceIsSquared()
        {
            Vertex2D a = new Vertex2D(-1, 0.5), b = new Vertex2D(2, 4.5);
            double d = (a - b).Length();
            // Here a - b = (-3, -4), whose length is 5, so Distance should return 25, not 5.
            Assert.Equal(d * d, a.Distance(b), 12);
            Assert.Equal(a.Distance(b), b.Distance(a), 12);
        }

        [Fact]
        public void ArrayCastsShareTheArray()
        {
            double[] p = { 1, 2 };
            Vertex2D v = p;
            // Writing to p after the conversion shows up in v, so v wraps p and does not copy it.
            p[0] = 5;
            Assert.Equal(5, v.X);
            double[] q = v;
            q[1] = 7;
            Assert.Equal(7, v.Y);
            Assert.Same(p, q);
        }
    }
}
