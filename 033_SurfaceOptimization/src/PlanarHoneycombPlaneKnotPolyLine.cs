namespace SurfaceOptimization
{
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    ///A regular hexagonal grid aligned on a plane
    /// </summary>
    public class PlanarHoneycomb : PolyGonMesh
    {
        
        public PolyGonMesh _tri;
        
        private int[,] _2dArrayOfVerts;
        
        private int Ucount;
        
        private int Vcount;
        
        private bool _offset;

        public double epsilon = 0.001;
        
        /// <summary>
        /// Regular hexagonal grid aligned on a plane
        /// </summary>
        /// <param name="u_count">how many hexagon along X axis </param>
        /// <param name="v_count">how many hexagon long Y axis </param>
        /// <param name="offset">if true add an offset along X and Y axis</param>
        public PlanarHoneycomb(int u_count, int v_count, bool offset)
        {
            Reset(u_count, v_count, offset);
        }
        
        /// <summary>
        /// True if the grid point is left out of the triangulation
        /// </summary>
        /// <param name="index1">point index among a 2d grid  U index</param>
        /// <param name="index2">point index among a 2d grid  V index</param>
        /// <returns></returns>
        protected bool EscapePoint(int index1, int index2)
        {
            // Grid points on the first and last U column are always kept. Otherwise a point is
            // kept when index1+index2 is odd with offset, or even without it. The skipped half of
            // the points leaves room for the hexagon centres.
            if ((((index1 == 0) 
                        || (index1 == (Ucount - 1))) 
                        || (_offset && (((index1 + index2) % 2) != 0))) 
                        || ((_offset == false) 
                        && (((index1 + index2) % 2) != 1)))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// Build the triangles that end on the given grid point
        /// </summary>
        /// <param name="index1">point index among a 2d grid  U index</param>
        /// <param name="index2">point index among a 2d grid  V index</param>
        protected void BuildFace(int index1, int index2)
        {
            // The row V=0 has no previous row to connect to, so it only supplies vertices.
            if ((index2 > 0))
            {
                // first triangle
                Face1 tri1 = new Face1(index1, index2, _2dArrayOfVerts);
                List<int> lt = tri1.ToList();
                if ((lt != null))
                {
                    _tri.SetFace(lt);
                }
                // second triangle
                Face2 tri2 = new Face2(index1, index2, _2dArrayOfVerts);
                lt = tri2.ToList();
                if ((lt != null))
                {
                    _tri.SetFace(lt);
                }
            }
        }
        
        /// <summary>
        /// Add a point in the grid
        /// </summary>
        /// <param name="x">x point in 3d space</param>
        /// <param name="y">y point in 3d space</param>
        /// <param name="z">z point in 3d space</param>
        /// <param name="index1">point index among a 2d grid  U index</param>
        /// <param name="index2">point index among a 2d grid  V index</param>
        public void AddPoint(double x, double y, double z, int index1, int index2)
        {
            if ((this.EscapePoint(index1, index2) == false))
            {
                bool exist;
                Point3 p = new Point3(x, y, z);
                // A position that is already in the mesh is not stored again and builds no faces.
                // Only points seen for the first time get triangles.
                int index = _tri.SetVertex(p, out exist);
                if ((exist == false))
                {
                    // The stored index is shifted by one so that 0 in the grid means "no vertex
                    // here". FaceFinder.ToList subtracts the 1 again and rejects any triangle that
                    // touches a 0 cell.
                    _2dArrayOfVerts[index1, index2] = (index + 1);
                    // Faces are built only back towards V-1 and U±1. That works only if points are
                    // added in order of rising V, so the neighbours below are already filled in.
                    this.BuildFace(index1, index2);
                }
            }
        }
        
        /// <summary>
        /// Reset the grid
        /// </summary>
        public void Reset(int u_count, int v_count, bool offset)
        {
            // Each added point builds at most two triangles, and the face count sizes QuadVertices;
            // the edge and vertex counts are only size hints. For a 10x10 grid that is 200 faces.
            this._tri = new PolyGonMesh((2 * (u_count * v_count)), (u_count * v_count), (u_count * v_count));
            this.Ucount = u_count;
            this.Vcount = v_count;
            this._2dArrayOfVerts = new int[u_count, v_count];
            this._offset = offset;
            this.numEdges = 0;
            this.numFaces = 0;
            this.numVerts = 0;
            this.vertList = new System.Collections.Generic.List<SubObject>(numVerts);
            this.polyList = new System.Collections.Generic.List<SubObject>(numFaces);
            this.edgeList = new System.Collections.Generic.List<SubObject>(numEdges);
            // Six slots are reserved per grid point, one for each possible hexagon side.
            this.QuadVertices = new int[(u_count * v_count * 6)][];
            this.ClearNormals();
        }
        
        public int[] GetNumberOfTriangles()
        {
            _tri.UpdatePolyGonMesh();
            int[] arr = new int[2];
            arr[0] = _tri.numVerts;
            arr[1] = _tri.numFaces;
            return arr;
        }        
        
        public Point3 GetTriangleVertex(int faceIndex, int vertIndex)
        {
            // Callers pass 1-based face and vertex indices; the mesh is 0-based.
            return _tri.GetFaceVertex((faceIndex - 1), (vertIndex - 1));
        }
        
        /// <summary>
        /// Calculate the vertex position of the hexagon corners 
        /// </summary>
        /// <param name="p0">Plane of the hexagon</param>
        /// <param name="i1">Index of first vertex</param>
        /// <param name="i2">Index of second vertex</param>
        /// <returns></returns>
        protected Point3 HexagonCorner(Plane p0, int i1, int i2)
        {
            Point3 origin = p0.Origin;
            Point3 v1Pos = _tri.GetVertPos(i1);
            Point3 v2Pos = _tri.GetVertPos(i2);
            
            Plane P1 = new Plane(v1Pos, _tri.GetVertNormal(i1));
            Plane P2 = new Plane(v2Pos, _tri.GetVertNormal(i2));
            
            // The corner is the point shared by the centre's tangent plane and the tangent planes
            // of two neighbouring vertices. This is null when the three normals are nearly
            // dependent, meaning the determinant is below epsilon.
            Point3 sol = Plane.Intersect(p0, P1, P2, this.epsilon);
            if ((sol != null))
            {
                return sol;
            }
            else
            {
                // if the hexagon is not planar the intersection of three planes will not work
                // if the hexagon is not planar will be calculated the bisector plane 
                // and projected onto the hex plane
                Plane pb1 = Plane.Bisector(origin, v1Pos);
                // Fallback: the points equidistant from the centre and both neighbours form a
                // line. That line is cut with the centre plane, so the corner sits at the
                // circumcentre projected onto the plane. The result is null if that line is
                // parallel to the plane.
                Plane pb2 = Plane.Bisector(origin, v2Pos);
                
                Line intersectBisectorPlane = Plane.Intersect(pb1, pb2);
                // If the bisector planes are parallel, Plane.Intersect returns null, and so does the
                // corner.
                return (intersectBisectorPlane == null) ? null : p0.Intersect(intersectBisectorPlane, this.epsilon);
            }
        }
        
        /// <summary>
        /// This closes an open fan on a boundary vertex. It adds one triangle from centre to a
        /// corner to firstVert, taking the corner on the line where the centre and neighbour
        /// tangent planes meet.
        /// </summary>
        private void AddCornerVertex(int v0, int v1, Plane P0, int centerVert, int firstVert)
        {
            bool exist;
            Point3 v1Pos = _tri.GetVertPos(v1);
            Plane P1 = new Plane(v1Pos, _tri.GetVertNormal(v1));
            Line line = Plane.Intersect(P0, P1);
            if ((line != null))
            {
                int[] facesWithV0 = _tri.getFacesUsingVert(v0);
                int[] facesWithV1 = _tri.getFacesUsingVert(v1);
                List<int> listSharedFace = facesWithV0.Intersect(facesWithV1);
                // The plane P2 is only defined when exactly one triangle holds both vertices,
                // which is the boundary edge case. Otherwise no face is added.
                if ((listSharedFace.Count == 1))
                {
                    Point3 normalSharedTri = _tri.GetFaceNormal(listSharedFace[0]);
                    // P2 passes through the midpoint of the centre and the neighbour and contains
                    // the shared triangle's normal. Its normal therefore lies in that triangle,
                    // across the edge.
                    Plane P2 = new Plane(P0.Origin, v1Pos, normalSharedTri);
                    Point3 cornerPos = P2.Intersect(line, this.epsilon);
                    if ((cornerPos != null))
                    {
                        int idCorner = this.SetVertex(cornerPos, out exist);
                        // Triangles with repeated vertices are skipped. SetVertex can return an
                        // existing index when two corners coincide.
                        if (centerVert != idCorner && idCorner != firstVert && centerVert != firstVert)
                            this.SetFace(new List<int>(new int[] { centerVert, idCorner, firstVert }));
                    }
                }
            } 
            else
            {
                // When the tangent planes are parallel, the midpoint of the edge is used as the
                // corner.
                Point3 cornerPos = 0.5 * (P0.Origin + v1Pos);
                int idCorner = this.SetVertex(cornerPos, out exist);
                if (centerVert != idCorner && idCorner != firstVert && centerVert != firstVert)
                    this.SetFace(new List<int>(new int[] { centerVert, idCorner, firstVert }));
            }
        }
        
        /// <summary>
        /// This builds a fan: tmpVerts holds the centre at [0] and the previous corner at [1]. Each
        /// new corner completes a triangle. Removing [1] then keeps the centre and the newest
        /// corner for the next step.
        /// </summary>
        private void SetHexagonVertex(int j, Point3 pos, ref List<int> tmpVerts, ref int firstVert)
        {
           bool exist;
           // A null corner adds nothing, and the fan goes on from the last corner that did exist.
           if ((pos != null))
           {
               // calculate the vertex associated at the hexagon corner
               int idVert = this.SetVertex(pos, out exist);
                                    
               // The first corner that exists is recorded, which is needed later to close the fan
               // back to its start.
               if ((firstVert == -1))
               {
                   firstVert =idVert;
               }

               // AddIfUnique keeps a corner that coincides with the previous one from making a
               // zero-area face. In that case no triangle is emitted this step.
               tmpVerts.AddIfUnique(idVert);
               if ((tmpVerts.Count == 3))
               {
                   this.SetFace(tmpVerts);
                   tmpVerts.RemoveAt(1);
               }
           }
        }

        public void GenerateHexagon()
        {
            // Adjacency and normals of the triangle mesh must be current before petals and vertex
            // normals are read.
            this._tri.UpdatePolyGonMesh();
            bool exist;
            // loop among all the vertex to generate corners
            for (int i = 0; (i < this._tri.numVerts); i = (i + 1))
            {
                List<int> petals = _tri.GetPetalVerts(i);
                int petalsnum = petals.Count;
                Plane P0 = new Plane(_tri.GetVertPos(i), _tri.GetVertNormal(i));
                int firstVert = -1;
                List<int> tmpVerts = new List<int>();

                // create the first triangle 
                int ind_center = SetVertex(P0.Origin, out exist);
                tmpVerts.Add(ind_center);

                // Only petalsnum-1 corners come from consecutive petal pairs. The wrap-around pair
                // is handled below, and only for full interior vertices.
                for (int j = 0; (j < (petalsnum - 1)); j = (j + 1))
                {
                    Point3 pos = HexagonCorner(P0, petals[j], petals[(j + 1)]);
                    this.SetHexagonVertex(j, pos, ref tmpVerts, ref firstVert);
                }

                // closing the hexagon
                if ((petalsnum == 6) )
                {                   
                    Point3 pos = HexagonCorner(P0, petals[5], petals[0]);
                    this.SetHexagonVertex(5, pos, ref tmpVerts, ref firstVert);
                    
                    // After the sixth corner, tmpVerts holds centre and last corner. Adding the
                    // first corner closes the last triangle of the fan.
                    tmpVerts.AddIfUnique(firstVert);                   
                    SetFace(tmpVerts);
                }
                else
                {
                    if (firstVert != -1) this.AddCornerVertex(i,petals[0], P0, ind_center, firstVert);
                    // The second cap uses the last corner still held in tmpVerts and goes back to
                    // the centre.
                    this.AddCornerVertex(i, petals[(petalsnum - 1)], P0, tmpVerts[(tmpVerts.Count - 1)], ind_center);
                }
            }
            // This mesh, not _tri, receives the hexagon faces, so its own adjacency is rebuilt at
            // the end.
            UpdatePolyGonMesh();
        }
        
        protected class FaceFinder
        {
            
            protected int v0;
            
            protected int v1;
            
            protected int v2;
            
            public FaceFinder(int index1, int index2, int[,] allverts)
            {
                v0 = allverts[index1, index2];
            }
            
            public List<int> ToList()
            {
                // A product of zero means at least one corner cell was never filled. Equal corners
                // would give a degenerate triangle. In both cases the face is dropped.
                if ((((v0 == v1) 
                            || (v1 == v2)) 
                            || (v2 == v0)) 
                            || ((((v0 * v1) * v2) == 0)))
                {
                    return null;
                }
                else
                {
                    int[] arr = new int[3];
                    arr[0] = (v0 - 1);
                    arr[1] = (v1 - 1);
                    arr[2] = (v2 - 1);
                    return new List<int>(arr);
                }
            }
        }
        
        protected class Face1 : FaceFinder
        {
            
            public Face1(int index1, int index2, int[,] allverts) : 
                    base(index1, index2, allverts)
            {
                if (((index2 > 0) 
                            && (index1 > 0)))
                {
                    // The first choice is the diagonal neighbour (U-1, V-1). If that cell was
                    // skipped by EscapePoint, the point straight below (U, V-1) is used.
                    this.v1 = allverts[(index1 - 1), (index2 - 1)];
                    if ((v1 == 0))
                    {
                        this.v1 = allverts[index1, (index2 - 1)];
                    }
                    // Column 0 is always kept, so for U=1 the left neighbour on the same row is
                    // taken with no fallback.
                    if ((index1 == 1))
                    {
                        this.v2 = allverts[0, index2];
                    }
                    else
                    {
                        this.v2 = allverts[(index1 - 1), index2];
                        if ((v2 == 0))
                        {
                            // When U-1 on this row is empty, the point two columns left is used,
                            // because alternate points are skipped.
                            this.v2 = allverts[(index1 - 2), index2];
                        }
                    }
                }
            }
        }
        
        protected class Face2 : FaceFinder
        {
            
            public Face2(int index1, int index2, int[,] allverts) : 
                    base(index1, index2, allverts)
            {
                if ((index2 > 0))
                {
                    // On the last column there is no U+1, so the point straight below is the only
                    // choice.
                    if ((allverts.GetLength(0) == (index1 + 1)))
                    {
                        this.v1 = allverts[index1, (index2 - 1)];
                    }
                    else
                    {
                        this.v1 = allverts[(index1 + 1), (index2 - 1)];
                        if ((v1 == 0))
                        {
                            this.v1 = allverts[index1, (index2 - 1)];
                        }
                    }
                    if ((index1 > 0))
                    {
                        this.v2 = allverts[(index1 - 1), (index2 - 1)];
                        if ((v2 == 0))
                        {
                            this.v2 = allverts[index1, (index2 - 1)];
                        }
                    }
                    else
                    {
                        this.v2 = allverts[index1, (index2 - 1)];
                    }
                }
            }
        }
    }
    
    /// <summary>
    ///A plane
    /// </summary>
    public class Plane
    {
        
        /// <summary>
        ///Any point on the plane
        /// </summary>
        public Point3 Origin;
        
        /// <summary>
        ///Normal
        /// </summary>
        public Point3 Normal;
        
        /// <summary>
        ///Distance from Origin. This is used as a Scalar the so that the Normal is rescaled inorder to pass by A.
        /// 
        ///NOTE: It is assumed that H is the dot() between Origin and Normal. The value of the dot() product between A (a vector on the plane hence = A-0) with its normal, which should be 0 if things are working correctly
        /// </summary>
        public double H;
        
        /// <summary>
        ///<see cref="Plane"/> class constructor.
        /// </summary>
        /// <param name="origin">Any point on the plane</param>
        /// <param name="normal">Normal</param>
        public Plane(Point3 origin, Point3 normal)
        {
            this.Origin = origin;
            this.Normal = normal;
            this.H = Point3.Dot(Origin, Normal);
        }
        
        /// <summary>
        ///<see cref="Plane"/> class constructor.
        /// </summary>
        /// <param name="normalVec">Normalized vector of the plane</param>
        /// <param name="dist">Distance from origin</param>
        public Plane(Point3 normalVec, double dist)
        {
            this.Normal = normalVec.Normalize();
            this.H = dist;
            this.Origin = (H * Normal);
        }

        /// <summary>
        ///<see cref="Plane"/> class constructor.
        /// </summary>
        /// <param name="t">Traingle that lies on the plane</param>
        public Plane(Triangle t)
        {
            this.Normal = t.Normal();
            // H is the signed distance from the world origin to the triangle's plane along the
            // normal, so that Origin lies on the plane on either side of the origin.
            this.H = Point3.Dot(t.ProjectPoint(new Point3(0,0,0)), Normal);
            this.Origin = (H * Normal);
        }
        
        /// <summary>
        ///<see cref="Plane"/> class constructor.
        /// </summary>
        /// <param name="p1">First point on the plane</param>
        /// <param name="p2">Second point of the plane</param>
        /// <param name="ParallelNormal">A normal to normal offset on which the plane's normal will lie in their cross product</param>
        public Plane(Point3 p1, Point3 p2, Point3 ParallelNormal)
        {
            Point3 N1 = (p2 - p1).Normalize();
            // The normal is perpendicular to both the p1→p2 direction and ParallelNormal. The
            // plane therefore contains both directions and passes through the midpoint.
            this.Normal = Point3.Cross(N1, ParallelNormal).Normalize();
            this.Origin = (0.5 * (p1 + p2));
            this.H = Point3.Dot(Origin, Normal);
        }
        
        /// <summary>
        ///Normal distance between a point and a plane
        /// </summary>
        public double DistanceFromPoint(Point3 p)
        {
            // This is the true distance only when Normal has unit length.
            return System.Math.Abs((Point3.Dot(p, Normal) - H));
        }
        
        /// <summary>
        ///Find the intersection line between two virtual planes
        /// </summary>
        public static Line Intersect(Plane A, Plane B)
        {
            // dir is the direction of the intersection line. Normals parallel to within 1e-6 (the
            // sine of their angle) count as parallel, since 1 - c² below then nearly vanishes.
            Point3 dir = (Point3.Cross(A.Normal, B.Normal)).Normalize();
            double cosine = Point3.Dot(A.Normal, B.Normal);
            if (Point3.AreParallel(A.Normal, B.Normal))
            {
                return null;
            }
            // This writes the line point as a·nA + b·nB and solves nA·p = hA and nB·p = hB for a
            // and b. With unit normals and c = nA·nB, a = (hA − hB·c)/(1−c²).
            double new_h_a = ((A.H - (B.H * cosine)) / (1 - (cosine * cosine)));
            double new_h_b = ((B.H - (A.H * cosine)) / (1 - (cosine * cosine)));
            Point3 vec1 = new_h_a * A.Normal;
            Point3 vec2 = new_h_b * B.Normal;
            return new Line((vec1 + vec2), dir);
        }
        
        
        /// <summary>
        ///Find the intersection point between three planes
        /// </summary>
        public static Point3 Intersect(Plane p1, Plane p2, Plane p3, double epsilon)
        {
            Matrix3 det = new Matrix3(p1.Normal, p2.Normal, p3.Normal);
            double d = det.Determinant3x3();
            // A near-zero determinant means two or more normals are parallel or all three are
            // coplanar, so there is no single point. Null is returned.
            if ((System.Math.Abs(d) < epsilon))
            {
                return null;
            }
            else
            {
                // This is the standard three-plane formula p = (h1(n2×n3) + h2(n3×n1) + h3(n1×n2))
                // / det[n1;n2;n3]. Each h is taken again from Origin·Normal rather than from H.
                return ((1 / d) * (((Point3.Dot(p1.Origin, p1.Normal) * Point3.Cross(p2.Normal, p3.Normal)) +
                                        (Point3.Dot(p2.Origin, p2.Normal) * Point3.Cross(p3.Normal, p1.Normal))) +
                                        (Point3.Dot(p3.Origin, p3.Normal) * Point3.Cross(p1.Normal, p2.Normal))));
            }
        }
        
        
        /// <summary>
        ///find the intersection between a line and the plane (three_dimensional_version)
        /// </summary>
        public Point3 Intersect(Line l, double epsilon)
        {
            double d = Point3.Dot(l.Direction, this.Normal);
            if ((System.Math.Abs(d) < epsilon))
            {
                return null;
            }
            else
            {
                // This solves n·(P + t·D − O) = 0 for t. A line nearly parallel to the plane, with
                // |D·n| < epsilon, gives null.
                double t = (Point3.Dot((this.Origin - l.Point), this.Normal) / d);
                return ((t * l.Direction) + l.Point);
            }
        }
        
        
        public static Plane Bisector(Point3 p1, Point3 p2)
        {
            // The plane through the midpoint with normal along p2−p1 holds every point the same
            // distance from p1 and p2.
            Plane P = new Plane((0.5 * (p1 + p2)), (p2 - p1).Normalize());
            return P;
        }
    }
    
    ///<summary>
    ///An object <c>Knot</c> that contain a pair x,y and in addition an index and a distance variable
    ///</summary>
    public class Knot
    {
        /// <summary>
        /// 3d Position
        /// </summary>
        public Point3 Pos;
        /// <summary>
        /// Location [0-1] in when the knot is component of a PolyLine object
        /// </summary>
        public Double Location;
        /// <summary>
        /// Index of the knot when is normally related to the vertex index in a polyGon mesh object
        /// </summary>
        public int Index;
        /// <summary>
        /// Length value in PolyLine
        /// </summary>
        public Double length = 0.0;
        /// <summary>
        /// Displacement value that is used to be applied onto a Mesh
        /// </summary>
        public Point3 displacement = new Point3(0,0,0);
        
        /// <summary>
        ///<see cref="Knot"/> class constructor.
        /// </summary>
        /// <param name="index">index of the knot</param>
        /// <param name="pos">3d position of the knot</param>
        public Knot(int index, Point3 pos)
        {
            this.Pos = pos;
            this.Index = index;
        }
        
        /// <summary>
        ///<see cref="Knot"/> class constructor.
        /// </summary>
        /// <param name="loc">location of the knot</param>
        /// <param name="pos">3d position of the knot</param>
        public Knot(double loc,Point3 pos)
        {
            this.Location = loc;
            this.Pos = pos;
        }
        
    }
    
    /// <summary>
    /// A <c>PolyLine</c> collects informations about a set of knots (defined by a Point3 and a x,y),
    /// is closed or not by testing if the pair x,y of the last knots is identical to the first one
    /// You can get operatores as the length, the normal displcacement of the knots.
    /// </summary>
    public class PolyLine
    {
        
        public List<Knot> knots;
        private bool _closed;
        private int _deg;
        
        public double Length
        {
            get
            {
                return _totalLength;
            }
        }
        private double _totalLength = 0.0;
        
        private double _epsilon = 1E-05;
        
        public PolyLine()
        {
            this._deg = 2;
            this._closed = false;
            knots = new List<Knot>();
        }
        
        public PolyLine(int deg)
        {
            this._deg = deg;
            this._closed = false;
            knots = new List<Knot>();
        }
        
        public PolyLine(PolyLine pl, double len, float origin)
        {
            this._deg = pl._deg;
            this._closed = pl._closed;
            knots = new List<Knot>();
            double n_index;
            
            
            // origin is a fraction 0–1 of the source length; 0.5 on a line of length 10 starts at
            // 5. Knots are laid out every len, walking back first and then forward.
            double start_loc = origin * pl._totalLength;
            if ((origin > 0))
            {
                // create line subtracting the lenght
                do
                {
                    // The last step can go below 0 before the loop stops. The final backward knot
                    // can therefore lie before the start of the source line.
                    start_loc = (start_loc - len);
                    n_index = pl.FindIndexForGivenLength(start_loc);
                    this.knots.Add(new Knot(n_index, pl.GetPoint(n_index)));
                }
                while ((start_loc > 0.0));
                // The backward knots were collected from the start point outward, so they are
                // reversed to run in line order.
                this.knots.Reverse();
            }
            
            start_loc = origin * pl._totalLength;
            if ((origin < 1))
            {
                // The start point is added again here, so with 0 < origin < 1 it appears twice:
                // once at the end of the backward walk and once here.
                n_index = pl.FindIndexForGivenLength(start_loc);
                knots.Add(new Knot(n_index, pl.GetPoint(n_index)));
                // create line extending the lenght
                do
                {
                    start_loc = (start_loc + len);
                    n_index = pl.FindIndexForGivenLength(start_loc);
                    knots.Add(new Knot(n_index, pl.GetPoint(n_index)));
                }
                while ((start_loc < pl._totalLength));
            }
            // The lengths of the new knots must be recomputed before this line can be sampled.
            this.UpdateLenght();
        }
        
        /// <summary>
        ///Closed if the last knots of this contain has a pair x,y identical to the first one
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return _closed;
            }
        }
        
        
        /// <summary>
        /// Add a point if the PolyLine is not closed or the pair is x,y is are not equal to the pair contained in the fisrst knot
        /// </summary>
        public bool AddPoint(Knot k)
        {
            if ((knots.Count > 0))
            {
                // A knot at the same position as the first one closes the line and is still
                // stored. After that, only knots equal to the first are accepted.
                if (knots[0].Pos.IsEqual(k.Pos))
                {
                    _closed = true;
                    knots.Add(k);
                    return true;
                }
                else
                {
                    if ((_closed == false))
                    {
                        knots.Add(k);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                knots.Add(k);
                return true;
            }
        }
        
        ///<summary>
        ///Finite difference method using elements of the lagrange polynomial
        ///</summary>
        private double Grad(double x)
        {
            double y1 = GetTotalLength(x);
            double y2 = GetTotalLength((x + this._epsilon));
            // This is a forward difference of the interpolated arc length, taken with respect to
            // the fractional knot index. The step is _epsilon (1e-5).
            return ((y2 - y1) / this._epsilon);
        }
        
        ///<summary>
        /// NewTon method iterative approximation for finding the roots of a multivariate function
        ///</summary>
        private double NewTonMethod(double initialValue, double l)
        {
            double X;
            double n_len;
            int n = 0;
            double X_n0 = initialValue;
            double X_best = X_n0;
            double dv = (this.Grad(X_n0));
            double min_dif = double.PositiveInfinity;
            do
            {
                n_len = this.GetTotalLength(X_n0);
                double diff_len = System.Math.Abs((n_len - l));
                // If the error grows, the previous, better estimate is kept and n is set past the
                // limit to leave the loop.
                if ((diff_len > min_dif))
                {
                    X = X_best;
                    n = 21;
                }
                else
                {
                    min_dif = diff_len;
                    X_best = X_n0;
                    // The step is divided by 2·dv, so each iteration moves half of a full Newton
                    // step. This trades speed for stability.
                    X = (X_n0 - (((n_len - l)
                                    / (2 * dv))));
                    X_n0 = X;
                    dv = (this.Grad(X_n0));
                    n = (n + 1);
                }
            }
            // The loop stops when arc length is within _epsilon of l, or after 20 updates.
            while (((System.Math.Abs((n_len - l)) > this._epsilon)
                            && (n < 20)));
            return X;
        }
        
        public double FindIndexForGivenLength(double l)
        {
            long size = (knots.Count - 1);
            // The first guess assumes evenly spaced knots. For 11 knots, total length 20 and l =
            // 5, the guess is 10·5/20 = 2.5. A zero total length divides by zero.
            double temp_x = ((size * l) / this._totalLength);
            return NewTonMethod(temp_x, l);
        }
        
        /// <summary>
        /// Find the first and last knot index used to interpolate around a knot position
        /// </summary>
        /// <param name="ratio">knot position</param>
        private Point2 FindStartAndEndIndexes(double ratio)
        {
            float first_index;
            float second_index;
            
            int knt_size = knots.Count;
            // The window is centred on the nearest knot index. Near either end it is shifted so
            // that it stays inside the knot list.
            int x = (int)System.Math.Round(ratio);
            // Lines with fewer than 2·deg+1 knots, or with deg 0, fall back to linear
            // interpolation between two neighbours. A degree-2 line needs at least 5 knots for the
            // wider window.
            if (((this._deg == 0) 
                        || (knt_size < ((2 * this._deg) + 1))))
            {
                if (ratio > x)
                {
                    first_index = x;
                    second_index = (first_index + 1.0f);
                }
                else
                {
                    second_index = x;
                    first_index = (second_index - 1.0f);
                }
                
                if ((first_index < 0f))
                {
                    first_index = 0;
                    second_index = 1;
                }
                if ((second_index >= knt_size))
                {
                    first_index = (knt_size - 2);
                    second_index = (knt_size - 1);
                }
            }
            else
            {
                // This uses 2·deg+1 knots. For deg 2 and ratio 7.3 that is knots 5 to 9.
                first_index = (x - this._deg);
                second_index = (x + this._deg);
                if ((first_index < 0f))
                {
                    first_index = 0;
                    second_index = 2 * this._deg;
                }
                if ((second_index >= knt_size))
                {
                    // Near the end, the window keeps its full width by moving back. For 10 knots
                    // and deg 2 it is knots 5 to 9.
                    first_index = (knt_size - 1 - (2 * this._deg));
                    second_index = (knt_size - 1);
                }
            }
            return new Point2(first_index, second_index);
        }
        
        private double GetTotalLength(double x)
        {
            Point2 sein = FindStartAndEndIndexes(x);
            int start = (int)sein.x;
            int end = (int)sein.y;
            
            int n = ((end - start) + 1);
            double[] ka = new double[n];
            double[] xa = new double[n];
            int j = 0;
            int i = start;
            while ((i <= end))
            {
                xa[j] = i;
                ka[j] = knots[i].length;
                j = (j + 1);
                i = (i + 1);
            }
            // Arc length is treated as a smooth function of knot index, fitted through the knots
            // in the window.
            double y1 = _Interpolation.lagrangePolynomialInterpolation(ka, xa, x);
            return y1;
        }
        
        /// <summary>
        /// Find a point for a gien knot index;
        /// </summary>
        public Point3 GetPoint(double x)
        {
            Point2 sein = FindStartAndEndIndexes(x);
            int start = (int)sein.x;
            int end = (int)sein.y;
            int n = ((end - start) + 1);
            Point3[] pb = new Point3[n];
            double[] xa = new double[n];
            int j = 0;
            int i = start;
            while ((i <= end))
            {
                xa[j] = i;
                pb[j] = knots[i].Pos;
                j = (j + 1);
                i = (i + 1);
            }
            return _Interpolation.lagrangePolynomialInterpolation(pb, xa, x);
        }
        
        /// <summary>
        /// Calculate the normal displacement of the point relative the knots
        /// </summary>
        public void CalculateDisplacments(ref Knot[] knotList)
        {
            double tempVal;
            int nt = knots.Count;
            double range = (nt - 1);
            // This is the spacing for evenly spaced knots. For 5 knots on a length of 8, target
            // lengths are 0, 2, 4, 6 and 8.
            double div_len = (_totalLength / (nt - 1));
            // Knot 0 is never visited, so the first knot never moves. The last one gets index
            // nt-1, which is its own position, and so a zero shift.
            for (int i = (nt - 1); (i > 0); i = (i - 1))
            {
                double l = (i * div_len);
                if ((l <= 0.0))
                {
                    tempVal = 0.0;
                }
                else
                {
                    if ((l >= _totalLength))
                    {
                        tempVal = (nt - 1);
                    }
                    else
                    {
                        tempVal = FindIndexForGivenLength(l);
                    }
                }
                // Newton can overshoot past the last knot, so the index is clamped before
                // sampling.
                if ((tempVal > range))
                {
                    tempVal = range;
                }
                Point3 p = GetPoint(tempVal);
                Point3 disp_p = (p - knots[i].Pos);
                // knotList is indexed by each knot's Index. Shifts from several lines crossing the
                // same vertex add up rather than replace one another.
                knotList[knots[i].Index].displacement += disp_p;
            }
        }
        
        /// <summary>
        /// Reverse the knots order
        /// </summary>
        public void Reverse()
        {
            knots.Reverse();
        }
        /// <summary>
        /// Join a PolyLine at this polyLine
        /// </summary>
        public void Join(PolyLine other)
        {
            knots.AddRange(other.knots);
            // Joining does not remove the shared end point. A line that ends where it began is
            // marked closed.
            if (knots[0].Pos.IsEqual(knots[(knots.Count - 1)].Pos))
            {
                _closed = true;
            }
        }

        /// <summary>
        /// refresh the position of the knots relative to the vertexs
        /// </summary>
        public void Refresh(PolyGonMesh poly)
        {
            foreach (Knot k in knots)
            {
                k.Pos = poly.GetVertPos(k.Index);
            }
            this.UpdateLenght();
        }
        
        /// <summary>
        /// refresh the position of the knots relative to the vertexs
        /// </summary>
        public void Refresh(Surface2D surf2d)
        {
            int indexU;
            int indexV;
            foreach (Knot k in knots)
            {
                // Index is taken as a row-major grid index. With USize 4, index 9 is U=1, V=2.
                indexU = k.Index % surf2d.USize;
                indexV = k.Index / surf2d.USize;
                k.Pos = surf2d.GetVertPos(indexU,indexV);
            }
            this.UpdateLenght();
        }
        
        /// <summary>
        /// Iteratively Calculate the length of the polyLine
        /// </summary>
        public void UpdateLenght()
        {
            _totalLength = 0.0;
            // Knot lengths are running sums from the first knot, so the last one equals the total.
            // An empty knot list throws here.
            knots[0].length = 0.0;
            Point3 last_pos = knots[0].Pos;
            int i = 1;
            while ((i < knots.Count))
            {
                Point3 pos = knots[i].Pos;
                _totalLength = (_totalLength + Point3.Distance(last_pos, pos));
                knots[i].length = _totalLength;
                last_pos = pos;
                i = (i + 1);
            }
        }
        
        /// <summary>
        /// return the length of a Knot identify the index of Knot
        /// </summary>
        public double GetLength(int x)
        {
            return knots[x].length;
        }
        
        public double GetLocation(double x)
        {
            Point2 sein = FindStartAndEndIndexes(x);
            int start = (int)sein.x;
            int end = (int)sein.y;
            int n = ((end - start) + 1);
            double[] ka = new double[n];
            double[] xa = new double[n];
            int j = 0;
            int i = start;
            while ((i <= end))
            {
                xa[j] = i;
                ka[j] = knots[i].Location;
                j = (j + 1);
                i = (i + 1);
            }
            return _Interpolation.lagrangePolynomialInterpolation(ka, xa, x);
        }
    }
}
