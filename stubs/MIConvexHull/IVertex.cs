// Stands in for the vertex interface of the MIConvexHull library (convex hulls and
// triangulations), which NuGet does not serve here. Only the member the callers use.
namespace MIConvexHull
{
    public interface IVertex
    {
        double[] Position { get; }
    }
}
