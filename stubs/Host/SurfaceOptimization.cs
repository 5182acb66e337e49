// The host's part for the SurfaceOptimization library: it hands its mesh over face by face
// (SetVertex, setFaceNormal), runs one job and reads the result back.
using System;
using System.Collections.Generic;
using System.Linq;
using SurfaceOptimization;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// quads job rows cols [Name=value ...] &lt; mesh.obj: reads OBJ vertices (a rows x cols grid
        /// as `surface` prints it, U outer) and "f" lines, or else takes the grid's quads; runs the
        /// job and prints OBJ or values. Options: planarity Error Penalty Wdist Wfair Keep;
        /// edgelength Iter; direction Face Edge; surface1d Sub Action Normal Global u v w, or Scalar
        /// for values; surface2d U V Action Global Interp Center w; honeycomb Offset.
        /// </summary>
        static void Quads(string[] args)
        {
            var opt = args.Skip(3).Select(a => a.Split('=')).ToDictionary(a => a[0], a => Num(a[1]));
            Func<string, double, double> get = (n, d) => opt.ContainsKey(n) ? opt[n] : d;
            int rows = int.Parse(args[1], Inv), cols = int.Parse(args[2], Inv);
            var p = new List<Point3>();
            var faces = new List<int[]>();
            for (string line; (line = Console.ReadLine()) != null;)
            {
                string[] t = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length > 3 && t[0] == "v") p.Add(new Point3(Num(t[1]), Num(t[2]), Num(t[3])));
                if (t.Length > 3 && t[0] == "f") faces.Add(t.Skip(1).Select(s => int.Parse(s.Split('/')[0], Inv) - 1).ToArray());
            }
            PolyGonMesh mesh = QuadMesh(p, faces.Count > 0 ? faces : GridQuads(rows, cols));
            Surface1D s1 = mesh.CreateSurface1D((int)get("Scalar", 1), (int)get("Action", 1), (int)get("Normal", 1), (int)get("Global", 1), (int)get("Sub", 3));
            float u = (float)get("u", 0.5), v = (float)get("v", 0.5), w = (float)get("w", 0);
            string before = QuadReport(mesh);
            switch (args[0])
            {
                case "planarity":
                    s1.OptimizePlanarity(get("Error", 1e-4), get("Penalty", 10), get("Wdist", 1), get("Wfair", 1), get("Keep", 0) != 0);
                    break;
                case "edgelength":
                    s1.OptimizeEdgeLength((int)get("Iter", 10));
                    break;
                case "direction":
                    s1.OptimizeDirection((int)get("Face", 0), (int)get("Edge", 0));
                    break;
                case "surface1d":
                    for (int i = 0; i < s1.GetCount(); i++)
                        Console.WriteLine(opt.ContainsKey("Scalar") ? s1.ScalarOutPut(i, s1.GetCount(), u, v, w).ToString("R", Inv) : Obj(s1.VectorOutPut(i, s1.GetCount(), u, v, w)));
                    return;
                case "surface2d":
                    Surface2D s2 = mesh.CreateSurface2D(1, (int)get("Action", 1), (int)get("Global", 1), (int)get("Interp", 1), (int)get("Interp", 1), 3, 3, (int)get("Center", 2));
                    s2.SetSpacing(1, 1, 0.5f, 0.5f, false, false, true, true);
                    Point2 c = s2.GetCounts();
                    int c1 = (int)get("U", c.x), c2 = (int)get("V", c.y);
                    s2.SetDivision(c1, c2);
                    for (int i = 0; i < c1; i++)
                        for (int j = 0; j < c2; j++)
                            Console.WriteLine(Obj(s2.VectorOutPut(i, c1, j, c2, 0, 0, w)));
                    return;
                case "honeycomb":
                    var h = new PlanarHoneycomb(rows, cols, get("Offset", 0) != 0);
                    for (int j = 0; j < cols; j++)
                        for (int i = 0; i < rows; i++)
                            h.AddPoint(p[i * cols + j].x, p[i * cols + j].y, p[i * cols + j].z, i, j);
                    Console.WriteLine("# triangles " + h.GetNumberOfTriangles()[1]);
                    h.GenerateHexagon();
                    WriteQuads(h);
                    return;
                default:
                    throw new ArgumentException("no job " + args[0]);
            }
            if (s1.Message != "") Console.WriteLine("# " + s1.Message.Trim().Replace("\n", " "));
            Console.WriteLine("# before: " + before + "; after: " + QuadReport(s1.poly));
            WriteQuads(s1.poly);
        }

        /// <summary>Summed unplanarity of the faces and the shortest and longest edge.</summary>
        static string QuadReport(PolyGonMesh m)
        {
            var lengths = Enumerable.Range(0, m.numEdges).Select(e => m.GetEdgeLength(e)).ToList();
            return string.Format(Inv, "unplanarity {0:R}, edge length {1:R} to {2:R}",
                Enumerable.Range(0, m.numFaces).Sum(f => m.GetFaceBentAmount(f)), lengths.Min(), lengths.Max());
        }

        static string Obj(Point3 p) { return Obj(p.x, p.y, p.z); }

        static void WriteQuads(PolyGonMesh m)
        {
            for (int i = 0; i < m.numVerts; i++)
                Console.WriteLine(Obj(m.GetVertPos(i)));
            for (int f = 0; f < m.numFaces; f++)
                Console.WriteLine("f " + string.Join(" ", m.GetFace(f).Select(i => i + 1)));
        }

        /// <summary>The quads of a rows x cols grid numbered row by row, each wound the same way.</summary>
        public static List<int[]> GridQuads(int rows, int cols)
        {
            var faces = new List<int[]>();
            for (int i = 0; i + 1 < rows; i++)
                for (int j = 0; j + 1 < cols; j++)
                    faces.Add(new[] { i * cols + j, (i + 1) * cols + j, (i + 1) * cols + j + 1, i * cols + j + 1 });
            return faces;
        }

        /// <summary>
        /// Hands the mesh over as the host does: for each face, each of its edges in turn with both
        /// ends, then the face normal.
        /// </summary>
        public static PolyGonMesh QuadMesh(List<Point3> p, List<int[]> faces)
        {
            var edges = new Dictionary<Tuple<int, int>, int>();
            Func<int, int, int> edge = (a, b) =>
            {
                var key = Tuple.Create(Math.Min(a, b), Math.Max(a, b));
                if (!edges.ContainsKey(key)) edges[key] = edges.Count;
                return edges[key];
            };
            foreach (int[] f in faces)
                for (int k = 0; k < f.Length; k++) edge(f[k], f[(k + 1) % f.Length]);
            var mesh = new PolyGonMesh(faces.Count, edges.Count, p.Count);
            for (int n = 0; n < faces.Count; n++)
            {
                int[] f = faces[n];
                for (int k = 0; k < f.Length; k++)
                    foreach (int i in new[] { f[k], f[(k + 1) % f.Length] })
                        mesh.SetVertex(n, edge(f[k], f[(k + 1) % f.Length]), i, (float)p[i].x, (float)p[i].y, (float)p[i].z);
                mesh.setFaceNormal(n, Point3.Cross(p[f[2]] - p[f[0]], p[f[3 % f.Length]] - p[f[1]]).Normalize());
            }
            return mesh;
        }
    }
}
