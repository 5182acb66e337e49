/*
 * Tests the SurfaceOptimization meshes on grids handed over as the host does: points sampled from
 * a function over [-1, 1]², turned into quads by Program.QuadMesh. Unplanarity sums
 * GetFaceBentAmount over all faces; planarity passes must lower this sum. Surface1D is read back
 * through poly with the source mesh's vertex and edge numbering. Surface2D is resampled as
 * SetSpacing and SetDivision direct and read back through Poly. Other tests cover per-element
 * outputs, the planar honeycomb, Point3 and Plane geometry, the SetValue list extension and the
 * quads around one vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using SurfaceOptimization;
using Xunit;

namespace Tests
{
    public class SurfaceOptimizationTests
    {
        /// <summary>An n x n grid of f(x, y) over [-1, 1]², handed over as the host does.</summary>
        static PolyGonMesh Grid(int n, Func<double, double, Point3> f, List<int[]> faces = null)
        {
            // Points are added with i (x) in the outer loop and j (y) in the inner one, so vertex
            // i * n + j is grid node (i, j). GridQuads(n, n) has to use the same order.
            var p = new List<Point3>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    p.Add(f(-1 + 2.0 * i / (n - 1), -1 + 2.0 * j / (n - 1)));
            // faces defaults to the full quad grid. A caller passes its own list, for example to
            // change the winding of some faces.
            return Program.QuadMesh(p, faces ?? Program.GridQuads(n, n));
        }

        static double Unplanarity(PolyGonMesh m)
        {
            return Enumerable.Range(0, m.numFaces).Sum(f => m.GetFaceBentAmount(f));
        }

        /// <summary>
        /// On the saddle z = x y the grid quads are not flat, so the planarity passes have
        /// something to reduce.
        /// </summary>
        static readonly Func<double, double, Point3> Saddle = (x, y) => new Point3(x, y, x * y);

        [Fact]
        public void PlanarityLowersTheSummedUnplanarityOfACurvedGrid()
        {
            PolyGonMesh m = Grid(6, Saddle);
            Surface1D s = m.CreateSurface1D(1, 1, 1, 1, 3);
            s.OptimizePlanarity(1e-4, 10, 1, 1, false);
            // The pass must at least halve the summed unplanarity of the source grid.
            Assert.True(Unplanarity(s.poly) < 0.5 * Unplanarity(m));

            // The grid job: resampled at the grid's own size, then planarised.
            Surface2D s2 = m.CreateSurface2D(1, 1, 1, 1, 1, 3, 3, 2);
            s2.SetSpacing(1, 1, 0.5f, 0.5f, false, false, true, true);
            s2.OptimizePlanarity(6, 6, 1e-4, 10, 1, 1, false);
            Assert.True(Unplanarity(s2.Poly) < 0.5 * Unplanarity(m));

            // Grids closed in V (a tube) and in both directions (a torus) share their seam points.
            Func<double, double> r = t => 2 + Math.Cos(Math.PI * t);
            // The keys are expected vertex counts. In the tube, y = -1 and y = 1 give the same
            // points, so 36 - 6 = 30. In the torus both directions close, so 36 - 6 - 6 + 1 = 25,
            // the 5 by 5 distinct points.
            var closed = new Dictionary<int, Func<double, double, Point3>>
            {
                { 30, (x, y) => new Point3(3 * x, Math.Cos(Math.PI * y), Math.Sin(Math.PI * y)) },
                { 25, (x, y) => new Point3(r(y) * Math.Cos(Math.PI * x), r(y) * Math.Sin(Math.PI * x), Math.Sin(Math.PI * y)) },
            };
            foreach (var c in closed)
            {
                Surface2D t = Grid(6, c.Value).CreateSurface2D(1, 1, 1, 1, 1, 3, 3, 2);
                t.SetSpacing(1, 1, 0.5f, 0.5f, false, false, true, true);
                t.OptimizePlanarity(6, 6, 1e-4, 10, 1, 1, false);
                // The vertex count must equal the number of distinct positions, so seam points are
                // merged rather than stored twice.
                Assert.Equal(c.Key, t.Poly.numVerts);
                Assert.All(Enumerable.Range(0, c.Key), i => Assert.NotNull(t.Poly.GetVertPos(i)));
            }
        }

        [Fact]
        public void EdgeLengthEvensLinesWithUnevenSpacing()
        {
            // Flat grid whose y spacing grows along every line x = const.
            PolyGonMesh m = Grid(6, (x, y) => new Point3(x, (y + 1) * (y + 1) / 2 - 1, 0));
            Surface1D s = m.CreateSurface1D(1, 1, 1, 1, 3);
            s.OptimizeEdgeLength(20);
            var lengths = Enumerable.Range(0, m.numEdges).Select(e => s.poly.GetEdgeLength(e)).ToList();
            // The x spacing is 0.4, and each line of length 2 split into 5 segments also gives
            // 0.4. So evened lines make all edges close to 0.4, within 5%.
            Assert.True(lengths.Max() < 1.05 * lengths.Min());
            for (int i = 0; i < m.numVerts; i++)
            {
                // Points slide along their lines; the ends stay.
                Assert.Equal(m.GetVertPos(i).x, s.poly.GetVertPos(i).x, 6);
                Assert.Equal(0, s.poly.GetVertPos(i).z, 9);
                // Points at y = ±1 are the line ends and must not move at all.
                if (Math.Abs(m.GetVertPos(i).y) == 1) Assert.True(m.GetVertPos(i).IsEqual(s.poly.GetVertPos(i)));
            }

            // The same grid built point by point after a point that no face uses, so vertex 0
            // lies on no edge; it stays and the lines still even out.
            var built = new PolyGonMesh();
            bool exist;
            // The stray point takes index 0 and shifts every grid vertex up by one, hence k + 1 in
            // the faces below.
            built.SetVertex(new Point3(5, 5, 5), out exist);
            for (int i = 0; i < m.numVerts; i++) built.SetVertex(m.GetVertPos(i), out exist);
            foreach (int[] f in Program.GridQuads(6, 6)) built.SetFace(f.Select(k => k + 1).ToList());
            Surface1D b = built.CreateSurface1D(1, 1, 1, 1, 3);
            b.OptimizeEdgeLength(20);
            // Vertex 0 lies on no edge, yet it must keep its position after the edge-length pass.
            Assert.True(b.poly.GetVertPos(0).IsEqual(new Point3(5, 5, 5)));
            lengths = Enumerable.Range(0, built.numEdges).Select(e => b.poly.GetEdgeLength(e)).ToList();
            Assert.True(lengths.Max() < 1.05 * lengths.Min());
        }

        [Fact]
        public void DirectionMakesAllFacesWindAlike()
        {
            List<int[]> faces = Program.GridQuads(5, 5);
            // Reversing the index order of every third face (0, 3, 6, …) flips its winding, so the
            // mesh starts mixed.
            for (int f = 0; f < faces.Count; f += 3) Array.Reverse(faces[f]);
            Surface1D s = Grid(5, Saddle, faces).CreateSurface1D(1, 1, 1, 1, 3);
            s.OptimizeDirection(0, 0);
            var directed = new List<Tuple<int, int>>();
            for (int f = 0; f < s.poly.numFaces; f++)
            {
                int[] v = s.poly.GetFace(f);
                Assert.Equal(4, v.Length);
                for (int k = 0; k < 4; k++) directed.Add(Tuple.Create(v[k], v[(k + 1) % 4]));
            }
            // Each inner edge is run once each way and no edge twice the same way.
            Assert.Equal(directed.Count, directed.Distinct().Count());
            // A 5 by 5 grid has 4 by 4 quads and 12 inner edges in each direction, 24 in all. Each
            // inner edge run once each way gives 48 directed edges whose reverse is also present.
            Assert.Equal(2 * 2 * 4 * 3, directed.Count(d => directed.Contains(Tuple.Create(d.Item2, d.Item1))));
        }

        [Fact]
        public void Surface2DResamplesAtNodesAndBetweenThem()
        {
            PolyGonMesh m = Grid(5, (x, y) => new Point3(x, y, x * x - y * y * y));
            Surface2D s = m.CreateSurface2D(1, 1, 1, 1, 1, 3, 3, 2);
            s.SetSpacing(1, 1, 0.5f, 0.5f, false, false, true, true);
            // 9 samples over 5 nodes per direction put every even sample on a node and every odd
            // sample between two nodes.
            s.SetDivision(9, 9);
            var p = new Point3[9, 9];
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 9; j++)
                    p[i, j] = s.VectorOutPut(i, 9, j, 9, 0, 0, 0);
            var nodes = Enumerable.Range(0, m.numVerts).Select(m.GetVertPos).ToList();
            for (int i = 0; i < 9; i += 2)
                for (int j = 0; j < 9; j += 2)
                {
                    // Each even-indexed sample must equal exactly one node of the source mesh.
                    Assert.Single(nodes, q => q.IsEqual(p[i, j]));
                    // Linear interpolation puts the samples between nodes halfway.
                    if (i > 0) Assert.True(p[i - 1, j].IsEqual(0.5 * (p[i - 2, j] + p[i, j])));
                    if (j > 0) Assert.True(p[i, j - 1].IsEqual(0.5 * (p[i, j - 2] + p[i, j])));
                }

            // Two rows (y = 0, 1) of three x nodes each, of f = x + 10 y.
            double[][] rows = { new double[] { 0, 1, 2 }, new double[] { 10, 11, 12 } };
            // The rows hold f = x + 10 y at x = 0, 1, 2 and y = 0, 1. At (1.5, 0.5) the value is
            // 1.5 + 5 = 6.5, which Lagrange interpolation reproduces exactly for a linear
            // function.
            Assert.Equal(6.5, _Interpolation.Interpolate_2D(rows, new double[] { 0, 1, 2 }, new double[] { 0, 1 }, 1.5, 0.5,
                _Interpolation.lagrangePolynomialInterpolation), 12);
        }

        [Fact]
        public void Surface1DGivesPerElementOutputs()
        {
            PolyGonMesh m = Grid(4, (x, y) => new Point3(x, y, 0));
            // The 4 by 4 flat grid has 9 faces over a 2 by 2 square. The summed ScalarOutPut of 4
            // is the square's area, 4/9 per face.
            Surface1D s = m.CreateSurface1D(3, 1, 1, 2, 3);
            Assert.Equal(9, s.GetCount());
            Assert.Equal(4, Enumerable.Range(0, 9).Sum(f => s.ScalarOutPut(f, 9, 0.5f, 0.5f, 0)), 5);
            for (int f = 0; f < 9; f++)
            {
                // The face centre is the mean of its four corners.
                Point3 centre = m.GetFace(f).Select(m.GetVertPos).Aggregate((a, b) => a + b) / 4;
                Assert.True(centre.IsEqual(s.VectorOutPut(f, 9, 0.5f, 0.5f, 0)));
            }
            // With subObject 2 and action_1 1, outputs are read per edge. Every grid edge is 2/3
            // long, and parameter 0.5 gives its midpoint.
            s.subObject = 2;
            s.action_1 = 1;
            for (int e = 0; e < s.GetCount(); e++)
            {
                Assert.Equal(2.0 / 3, s.ScalarOutPut(e, s.GetCount(), 0, 0, 0), 5);
                int[] ends = m.getVertsUsingEdge(e);
                Point3 middle = (m.GetVertPos(ends[0]) + m.GetVertPos(ends[1])) / 2;
                Assert.True(middle.IsEqual(s.VectorOutPut(e, s.GetCount(), 0.5f, 0, 0)));
            }
            // With subObject 1 and action_1 5, each vertex's ScalarOutPut is a one-based index of
            // a face that contains that vertex.
            s.subObject = 1;
            s.action_1 = 5;
            for (int v = 0; v < s.GetCount(); v++)
                Assert.Contains(v, m.GetFace((int)s.ScalarOutPut(v, 16, 0, 0, 0) - 1));
        }

        [Fact]
        public void FlatHoneycombHasRegularHexagons()
        {
            // A triangular lattice: kept points (i + j even) are 2 apart.
            var h = new PlanarHoneycomb(7, 7, false);
            for (int j = 0; j < 7; j++)
                for (int i = 0; i < 7; i++)
                    h.AddPoint(i, j * Math.Sqrt(3), 0, i, j);
            // Element 1 of GetNumberOfTriangles is the triangle count, as the narrow grid's loop
            // below also uses it.
            Assert.True(h.GetNumberOfTriangles()[1] > 0);
            h.GenerateHexagon();
            // The centroid of an equilateral triangle of side 2 lies 2/√3 from each corner. So the
            // six triangles around a kept node must be equilateral with this side.
            double side = 2 / Math.Sqrt(3);
            for (int i = 2; i <= 4; i++)
                for (int j = 1; j <= 5; j++)
                {
                    // Only nodes with i + j even are kept lattice points, so the others are
                    // skipped.
                    if ((i + j) % 2 != 0) continue;
                    int c = Enumerable.Range(0, h.numVerts).Single(k => h.GetVertPos(k).IsEqual(new Point3(i, j * Math.Sqrt(3), 0)));
                    // The fan is the set of triangles whose first vertex is the centre node.
                    var fan = Enumerable.Range(0, h.numFaces).Select(h.GetFace).Where(t => t[0] == c).ToList();
                    Assert.Equal(6, fan.Count);
                    foreach (int[] t in fan)
                        for (int k = 0; k < 3; k++)
                            Assert.Equal(side, Point3.Distance(h.GetVertPos(t[k]), h.GetVertPos(t[(k + 1) % 3])), 6);
                }

            // A narrow grid gives more triangles than points.
            var narrow = new PlanarHoneycomb(2, 10, false);
            for (int j = 0; j < 10; j++)
                for (int i = 0; i < 2; i++)
                    narrow.AddPoint(i, j, 0, i, j);
            int[] counts = narrow.GetNumberOfTriangles();
            Assert.True(counts[1] > counts[0]);
            for (int f = 1; f <= counts[1]; f++)
                Assert.NotNull(narrow.GetTriangleVertex(f, 3));
        }

        [Fact]
        public void SharedZeroIsNeverChangedAndParallelPlanesDoNotMeet()
        {
            // Each operation on the shared Point3.Zero must leave its coordinates at 0. Normalize
            // of the zero vector returns that same object rather than dividing by zero.
            Point3 a = new Point3(1, 2, 3), z = Point3.Zero;
            Point3[] results = { z + a, z - a, 2 * z, z / 2, a.Normalize(), z.Normalize() };
            Assert.Equal(new double[] { 0, 0, 0 }, new[] { z.x, z.y, z.z });
            Assert.Same(z, z.Normalize());
            Assert.Equal(1, a.Normalize().Length(), 12);
            // Normals Z and -Z are parallel, so these planes do not meet and Intersect returns
            // null.
            Assert.Null(Plane.Intersect(new Plane(a, Point3.Z_Axis), new Plane(z, -1 * Point3.Z_Axis)));
            // The plane z = 3 through a and the plane x = 0 meet in a line along y at x = 0, z =
            // 3.
            Line l = Plane.Intersect(new Plane(a, Point3.Z_Axis), new Plane(z, new Point3(1, 0, 0)));
            Assert.True(Point3.AreParallel(l.Direction, new Point3(0, 1, 0)));
            Assert.Equal(0, l.Point.x, 12);
            Assert.Equal(3, l.Point.z, 12);
            // Nearly parallel planes do not meet either.
            Assert.Null(Plane.Intersect(new Plane(a, Point3.Z_Axis), new Plane(z, new Point3(1e-7, 0, 1).Normalize())));

            // A triangle in z = -2 whose normal points up: the plane lies below the origin.
            var below = new Plane(new Triangle(new Point3(0, 0, -2), new Point3(1, 0, -2), new Point3(0, 1, -2)));
            Assert.Equal(-2, below.H, 12);
            Assert.Equal(0, below.DistanceFromPoint(new Point3(5, 7, -2)), 12);
        }

        [Fact]
        public void SetValueGrowsTheListWithDefaults()
        {
            var list = new List<Point3>();
            // Setting index 2 of an empty list pads indices 0 and 1 with null.
            list.SetValue(2, Point3.Z_Axis);
            Assert.Equal(new Point3[] { null, null, Point3.Z_Axis }, list);
            list.SetValue(0, Point3.Zero);
            Assert.Equal(3, list.Count);
            // The list stores the reference passed in, not a copy.
            Assert.Same(Point3.Zero, list[0]);

            // A mesh begun empty grows with each face added.
            var mesh = new PolyGonMesh();
            bool exist;
            var quad = new[] { new Point3(0, 0, 0), new Point3(1, 0, 0), new Point3(1, 1, 0), new Point3(0, 1, 0) }
                .Select(q => mesh.SetVertex(q, out exist)).ToList();
            mesh.SetFace(quad);
            // The square winds anticlockwise seen from above, so its normal is +Z.
            Assert.True(mesh.GetFaceNormal(0).IsEqual(Point3.Z_Axis));
        }

        [Fact]
        public void ASecondOptimisationRunsOnTheSameMesh()
        {
            PolyGonMesh m = Grid(6, Saddle);
            Surface1D s = m.CreateSurface1D(1, 1, 1, 1, 3);
            // An edge-length pass comes first, then planarity twice on the same Surface1D. The
            // second planarity pass must not raise the sum above the first.
            s.OptimizeEdgeLength(5);
            s.OptimizePlanarity(1e-4, 10, 1, 1, false);
            double once = Unplanarity(s.poly);
            Assert.True(once < Unplanarity(m));
            s.OptimizePlanarity(1e-4, 10, 1, 1, false);
            Assert.True(Unplanarity(s.poly) <= once);
        }

        [Fact]
        public void QuadsAroundAnInnerGridVertexTileItsNeighbourhood()
        {
            Surface2D s = Grid(5, (x, y) => new Point3(x, y, 0)).CreateSurface2D(1, 1, 1, 1, 1, 3, 3, 2);
            // GetVertex(2, 2) is the middle node of the 5 by 5 grid. With node spacing 0.5, its
            // four quads each have area 0.25 and lie flat in z = 0.
            List<QuadPoly> quads = s.GetQuadsUsingVert(s.GetVertex(2, 2));
            Assert.Equal(4, quads.Count);
            Assert.Equal(4 * 0.25, quads.Sum(q => q.GetArea()), 9);
            Assert.All(quads, q => Assert.True(Point3.AreParallel(q.Normal(), Point3.Z_Axis)));
        }
    }
}
