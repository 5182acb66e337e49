/*
 * Stores two vectors that describe a vertex's fairness; the subtraction operator and GetValue
 * together give a squared deviation from a reference.
 */
namespace SurfaceOptimization
{
    public class VertexFairness
    {
        public Point3 V1;
        public Point3 V2;

        public double GetValue()
        {
            // Sums the squared lengths, so (a − b).GetValue() is the squared change in each of the
            // two vectors.
            return Point3.Dot(V1, V1) + Point3.Dot(V2, V2);
        }

        public VertexFairness(Point3 v1, Point3 v2)
        {
            V1 = v1;
            V2 = v2;
        }

        public static VertexFairness operator -(VertexFairness a, VertexFairness b)
        {
            return new VertexFairness(a.V1 - b.V1, a.V2 - b.V2);
        }
    }
}
