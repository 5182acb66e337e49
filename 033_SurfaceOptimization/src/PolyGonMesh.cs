/*
 * Stores a polygon mesh as three cross-referenced lists of SubObject records, one each for
 * vertices, edges and faces, where each record keeps the indices of the other two kinds that touch
 * it. It answers topological and geometric queries from these lists. A mesh is built in one of two
 * ways: incrementally, by merging points with SetVertex(Point3) and joining them with SetFace, or
 * in one pass from a Surface2D grid whose numbering is computed by formula. Face, edge and vertex
 * normals, edge and face centres and each face's corner order are computed on first use and
 * cached, so positions must be in place before the first query. Many lookups range-check against
 * numVerts, numEdges and numFaces rather than the list lengths, so these counters must agree with
 * the lists. A further group of methods walks the quad topology along straight vertex lines to
 * turn the mesh back into a column-by-row vertex grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SurfaceOptimization
{
    public class PolyGonMesh
    {
        /// <summary>
        /// Counts that many lookups check indices against instead of the list lengths.
        /// SetVertex(Point3), SetFace and UpdatePolyGonMesh keep them in step; the index-based
        /// SetVertex and SetFace overloads do not change them.
        /// </summary>
        public int numFaces;

        public int numVerts;
        public int numEdges;

        /// <summary>
        /// Contains a Point3
        /// Use  v.getElement2(0) To get edges indexies using of each vertex
        /// Use v.getElement1(0) To get Faces indexies using of each vertex
        /// </summary>
        public List<SubObject> vertList;

        /// <summary>
        /// Contains a Point3
        /// Use e.getElement2(0) To get vertices indexies using of each edge
        /// Use e.getElement1(0) To get Faces indexies using of each edge
        /// </summary>
        public List<SubObject> edgeList;

        /// <summary>
        /// Contains a Point3
        /// Use p.getElement2(0) To get vertices indexies using of each face
        /// Use p.getElement1(0) To get edges indexies using of each face
        /// </summary>
        public List<SubObject> polyList;
        /// <summary>
        /// Cached normals indexed like the face, vertex and edge lists. A null entry or a missing
        /// index means not yet computed, and the matching Get...Normal method fills it on first
        /// use.
        /// </summary>
        public List<Point3> faceNormals;
        public List<Point3> vertexNormals;
        public List<Point3> edgeNormals;

        
        /// <summary>
        /// QuadVertices[i][j] = use these to call j th Vertex of i th Quad
        /// </summary>
        public  int [][] QuadVertices;

        /// <summary>
        /// Text notes left by GenerateSurfaceVertArray about meshes it cannot turn into a grid.
        /// </summary>
        public string Message;

        public List<int> tempfaces;


        public delegate void ChangingHandler(object sender);

        private delegate T Myoperation<T>(int vertIndex);

        /// <summary>
        /// Handlers added through Change are kept here; the event's accessors only combine
        /// delegates into this field and remove them from it.
        /// </summary>
        private ChangingHandler changing;

        public event ChangingHandler Change
        {
            add => changing += value;
            remove => changing -= value;
        }

        /// <summary>
        /// Returns a rotated copy that starts at position index, or at the first occurrence of
        /// member when index is -1, wrapping past the end; for [a,b,c,d] and index 2 the result is
        /// [c,d,a,b]. When member is not found, the input array itself is returned rather than a
        /// copy.
        /// </summary>
        private T [] ShiftArray<T>(T [] theArray , T member , int index)
        {
            if (index ==-1)
            index = Array.IndexOf(theArray, member);
            if (index == -1)
                return theArray;

            T[] ret = new T[theArray.Length];
           for(int i  = 0, j  = theArray.Length ; i < j; i++)
            {
                // An index at or past the end restarts from position 0. This handles the wrap
                // during the copy, and a starting index that is too large, which yields the
                // original order.
                if (index >= j)
                    index = 0;
                ret[i] = (theArray[index]);
                ++index;
            }

            return ret;
            
        }


        /// <summary>
        /// Set Vertex for a given indices
        /// </summary>
        public void SetVertex(int faceIndex, int edgeIndex, int vertIndex)
        {
            // Records one face–edge–vertex incidence in all three records: the face gets the edge
            // and vertex, the edge gets the face and vertex, and the vertex gets the face and
            // edge. A null slot gets a new SubObject, and an index outside the current list goes
            // through the SetValue extension. None of the count fields change here.
            SubObject tempSO;


            //  Polyfaces
            if (faceIndex >= 0 && faceIndex < polyList.Count)
            {
                tempSO = polyList[faceIndex];
                if (tempSO == null)
                    polyList[faceIndex] = new SubObject(faceIndex, edgeIndex, vertIndex);
                else
                    tempSO.setElements(edgeIndex, vertIndex);
            }
            else
            {
                polyList.SetValue( faceIndex, new SubObject(faceIndex,edgeIndex,vertIndex));
            }


            // Edges

            if (edgeIndex >= 0 && edgeIndex < edgeList.Count)
            {
                tempSO = edgeList[edgeIndex];
                if (edgeIndex < edgeList.Count)
                    if (tempSO == null)
                        edgeList[edgeIndex] = new SubObject(edgeIndex, faceIndex, vertIndex);
                    else
                        tempSO.setElements(faceIndex, vertIndex);
            }
            else
            {
                edgeList.SetValue(edgeIndex,new SubObject(edgeIndex,faceIndex,vertIndex));
            }



            // Vertices

            if (vertIndex >= 0 && vertIndex < vertList.Count)
            {
                tempSO = vertList[vertIndex];
                if (tempSO == null)
                    vertList[vertIndex] = new SubObject(vertIndex, faceIndex, edgeIndex);
                else
                    vertList[vertIndex].setElements(faceIndex, edgeIndex);
            }
            else
            {
             vertList.SetValue(vertIndex,   new SubObject(vertIndex, faceIndex, edgeIndex));
            }

 


        }

        /// <summary>
        /// Returns the index of an existing vertex that Point3.IsClose places within 0.000001 of p,
        /// or appends a new vertex and returns its index; existing tells the caller which case
        /// happened. Each call scans the whole list, so adding n points costs on the order of n
        /// squared comparisons.
        /// </summary>
        public int SetVertex(Point3 p, out bool existing)
        {
           

            SubObject so = vertList.Find(item => Point3.IsClose(item.pos, p, 0.000001));
            if(so == null)
            {
                existing = false;
                int index = vertList.Count;
                so = new SubObject(index,p);
                vertList.Add(so);
                // numVerts moves with the list here because getEdgesUsingVert and the other
                // range-checked getters used by SetFace ignore indices at or beyond it.
                numVerts = (index+1);
                return index;
            }
            else
            {
                existing = true;
                return so.index;
            }
        }
        /// <summary>
        /// Adds a face whose corners are the given vertex indices in order, with one edge per
        /// consecutive pair and the last pair closing back to the first; for [4,7,9] the pairs are
        /// (4,7), (7,9) and (9,4). Lists with fewer than three entries are ignored. The vertices
        /// must already be in vertList, because their records are read directly, and their
        /// positions must be set, because the normal is computed at the end.
        /// </summary>
        public void SetFace(List<int> vert_list)
        {
            if (vert_list.Count > 2)
            {
                int faceIndex = polyList.Count;
                SubObject polyobject = new SubObject(faceIndex);
                for (int ii = 0; ii < vert_list.Count; ii++)
                {
                    int edgeIndex;
                    int vertIndex = vert_list[ii];
                    int nextVert = (ii == vert_list.Count - 1) ? vert_list[0] : vert_list[(ii + 1)];

                    int[] currentEdges = getEdgesUsingVert(vertIndex);
                    int[] nextEdges = getEdgesUsingVert(nextVert);

                    // Edges touching both vertices. Exactly one means an earlier face already
                    // joined the pair, so that edge is shared; none, or more than one, leads to a
                    // new edge.
                    List<int> li = currentEdges.Intersect(nextEdges);

                    SubObject currentEdge;
                    if (li.Count == 1)
                    {
                        edgeIndex = li[0];
                        currentEdge = edgeList[edgeIndex];

                    }
                    else
                    {
                        edgeIndex = edgeList.Count;
                        currentEdge = new SubObject(edgeIndex);
                        edgeList.Add(currentEdge);
                        numEdges = edgeIndex + 1;

                    }


                    // Both ends of the edge are linked to the face, to the edge and to each
                    // other's records, so every corner is passed to the face twice, as the end of
                    // two consecutive edges.
                    polyobject.setElements(edgeIndex, vertIndex);
                    polyobject.setElements(edgeIndex, nextVert);
                    currentEdge.setElements(faceIndex, vertIndex);
                    currentEdge.setElements(faceIndex, nextVert);
                    vertList[vertIndex].setElements(faceIndex, edgeIndex);
                    vertList[nextVert].setElements(faceIndex, edgeIndex);

                }
                polyList.Add(polyobject);
                // numFaces is raised before the normal is computed because getEdgesUsingFace,
                // which GetQuadVerts relies on, returns nothing for indices at or beyond numFaces.
                numFaces = faceIndex + 1;
                // The normal is computed straight away, so the vertex positions must already be
                // set. QuadVertices grows when a face goes past the size the mesh was built with.
                if (faceIndex >= QuadVertices.Length) Array.Resize(ref QuadVertices, 2 * numFaces);
                // The normal is appended, so it lands at faceIndex only when faceNormals already
                // holds one entry for each earlier face.
                faceNormals.Add(CalculateFaceNormal(faceIndex));
            }
        }


        /// <summary>
        /// Same three-way linking as SetVertex(int,int,int), except that the face record also
        /// receives the positions indexOfEdgeInFace and indexOfVertInFace along with the edge and
        /// vertex indices. The edge and vertex records are updated exactly as there.
        /// </summary>
        public void SetFace(int faceIndex, int edgeIndex, int vertIndex, int indexOfEdgeInFace, int indexOfVertInFace)
        {
            SubObject tempSO;

            // Polyfaces

            if (faceIndex >= 0 && faceIndex < polyList.Count)
            {
                tempSO = polyList[faceIndex];
                if (tempSO != null)
                {
                    tempSO.setElements(indexOfEdgeInFace, edgeIndex, indexOfVertInFace, vertIndex);
                }
                else
                {
                    polyList[faceIndex] = new SubObject(faceIndex, indexOfEdgeInFace, edgeIndex, indexOfVertInFace, vertIndex);
                }
            }
            else
            {
                tempSO = new SubObject(faceIndex, indexOfEdgeInFace, edgeIndex, indexOfVertInFace, vertIndex);


                polyList.SetValue(faceIndex, tempSO );
                
            }

            // Edges

            if (edgeIndex >= 0 && edgeIndex < edgeList.Count)
            {
                tempSO = edgeList[edgeIndex];
                if (tempSO != null)
                {
                    tempSO.setElements(faceIndex, vertIndex);
                }
                else
                {
                    edgeList[edgeIndex] = new SubObject(edgeIndex, faceIndex, vertIndex);
                }
            }
            else
            {
                tempSO = new SubObject(edgeIndex, faceIndex, vertIndex);


                edgeList.SetValue(edgeIndex,tempSO);
            }

            // Vertices

            if (vertIndex >= 0 && vertIndex < vertList.Count)
            {
                tempSO = vertList[vertIndex];
                if (tempSO != null)
                {
                    tempSO.setElements(faceIndex, edgeIndex);
                }
                else
                {
                    vertList[vertIndex] = new SubObject(vertIndex, faceIndex, edgeIndex);
                }
            }
            else
            {
                tempSO = new SubObject(vertIndex, faceIndex, edgeIndex);
                vertList.SetValue(vertIndex,tempSO);
               
            }

 


        }

        /// <summary>
        /// Links the incidence first and then writes the position, but only for indices below
        /// numVerts. A vertex whose index is at or past that count keeps its links but gets no
        /// position here.
        /// </summary>
        public void SetVertex(int faceIndex, int edgeIndex, int vertIndex, float x, float y, float z)
        {
            SetVertex(faceIndex, edgeIndex, vertIndex);
            if (vertIndex >= 0 && vertIndex < numVerts)
            {
                SetPoint(vertIndex, new Point3(x, y, z));
            }
        }

        public void SetVertex(int faceIndex, int edgeIndex, int vertIndex, Point3 point)
        {
            SetVertex(faceIndex, edgeIndex, vertIndex);
            if (vertIndex >= 0 && vertIndex < numVerts)
            {
                SetPoint(vertIndex, point);
            }
        }

        public void SetPoint(int vertIndex, float x, float y, float z)
        {
            if (vertIndex >= 0 && vertIndex < numVerts)
            {
                SetPoint(vertIndex, new Point3(x, y, z));
            }
        }

        /// <summary>
        /// No range check here: vertIndex must already have a record in vertList. The Point3
        /// reference is stored as given.
        /// </summary>
        public void SetPoint(int vertIndex, Point3 pos)
        {
            vertList[vertIndex].pos = pos;
        }

        /// <summary>
        /// Writes through the SetValue extension; the Surface2D constructor calls this for each
        /// face in order while faceNormals is still empty.
        /// </summary>
        public void setFaceNormal(int faceIndex, float x, float y, float z)
        {
           faceNormals.SetValue(faceIndex, new Point3(x, y, z));
        }

        public void setFaceNormal(int faceIndex, Point3 p)
        {
          faceNormals.SetValue(faceIndex,p);
        }

        /// <summary>
        /// Area-weighted average of the normals of every face using the vertex. Each normal is
        /// scaled by GetFaceArea, and the sum is normalised, so larger faces pull harder. With
        /// areas 2 and 1 and normals (0,0,1) and (1,0,0), the sum is (1,0,2), which gives about
        /// (0.447,0,0.894).
        /// </summary>
        private Point3 CalculateVertNormal(int vertIndex)
        {
            int[] faces = getFacesUsingVert(vertIndex);
            Point3 sum = new Point3(0, 0, 0);
            foreach (int face in faces)
            {
                Point3 n = GetFaceArea(face) * GetFaceNormal(face);
                sum = sum + n;
            }
            return sum.Normalize();
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside vertList, so callers that do
        /// arithmetic on the result must check for it.
        /// </summary>
        public Point3 GetVertPos(int vertIndex)
        {
            if (vertIndex >= 0 && vertIndex < vertList.Count)
            {
                return vertList[vertIndex].pos;
            }
            else
            {
                return null;
            }
        }

        public Point3 GetVertNormal(int vertIndex)
        {

            // If normal for vertex are calculated save it in vertexNormals or us it
            // Note : Faces must have normals and old faces with null nomrals must be deleted
            // else will cause error in CalculateVertNormal function
         

            if (vertIndex >= 0 && vertIndex < vertexNormals.Count)
            {
                // A stored normal is returned as is. Moving vertices does not recompute it, so
                // ClearNormals is the way to force fresh values.
                Point3 x = vertexNormals[vertIndex];
                if (x != null) {return x;}
                else { 
                     x = CalculateVertNormal(vertIndex); vertexNormals[vertIndex] = x; return x;
                }

            }
            else
            {
                // For an index beyond the cached list, the normal is computed and stored through
                // SetValue.
                Point3 x = CalculateVertNormal(vertIndex);
                vertexNormals.SetValue(vertIndex, x);
                return x;
            }

            
        }

     
        /// <summary>
        /// Splits the edge neighbours of a vertex into its two grid directions and caches the split
        /// in the vertex record. The first neighbour found, current, serves as reference:
        /// neighbours that share a face with it form list 0, and the rest form list 1, with current
        /// added at its end. At a regular vertex with neighbours N, E, S and W and current N, the
        /// faces around N contain E and W, so list 0 holds E and W and list 1 holds S then N.
        /// </summary>
        public List<List<int>> AdjacentVerts(int vertIndex)
        {
            //Memory
            List<List<int>> ret = vertList[vertIndex].adjacenteElements;
            //New way
            if (ret.Count == 0)
            {
                //Direct
                int[] edgeSetA = getEdgesUsingVert(vertIndex);
                // A vertex must have at least one edge, since the first neighbour is read right
                // away.
                List<int> vertSetB = getVertsUsingEdge(edgeSetA).Except(vertIndex);
                int current = vertSetB[0];
                //Indirect
                int[] faceSetC = getFacesUsingVert(current);
                List<int> vertSetD = getVertsUsingFace(faceSetC);
                //Remaining
                IEnumerable<int> remainingIndices = vertSetB.Except(vertSetD);
                List<int> vertSetE = vertSetB.Intersect(vertSetD).Except(current);
                ret.Add(vertSetE);
                List<int> tempList = remainingIndices.ToList();
                tempList.Add(current);
                ret.Add(tempList);
                // ret is the stored list itself, so the Adds above already filled the cache.
                // Callers receive that same list, and changing it changes the cache.
                vertList[vertIndex].adjacenteElements = ret;
            }
         
            return ret;
        }

        /// <summary>
        /// Every vertex joined to vertIndex by an edge, with vertIndex itself removed.
        /// </summary>
        public List<int> GetAdjacentVerts(int vertIndex)
        {
            int[] edgeSetA = getEdgesUsingVert(vertIndex);
            List<int> vertSetB = getVertsUsingEdge(edgeSetA).Except(vertIndex);
            return vertSetB;
        }

        /// <summary>
        /// Orders the edge neighbours of a vertex into a chain in which consecutive entries are
        /// joined by an edge. It starts from the first neighbour and grows forwards from the
        /// neighbour of it picked first. When that end has no unvisited neighbour left, it switches
        /// to prepending and restarts from the second neighbour found next to the first one.
        /// Returns null for a vertex without edges, and only the first neighbour when none of the
        /// others touch it.
        /// </summary>
        public List<int> GetPetalVerts(int vertIndex)
        {
            List<int> remaining = GetAdjacentVerts(vertIndex);
            if(remaining.Count == 0) return null;
            bool forward = true;//Generation Direction
            int current = remaining[0];
            remaining.Remove(current);

            List<int> ret = new List<int>() { current };
            List<int> parallel = GetAdjacentVerts(current).Intersect(remaining);
            int selected = -1;
            int alternative = -1;
            if (parallel.Count > 0)//First ring found
            {
                selected = parallel[0];
                alternative = (parallel.Count >1 ) ? parallel[1] : -1;
                ret.Add(selected);
                remaining.Remove(selected);
                while (remaining.Count > 0)
                {
                    parallel = remaining.Intersect(GetAdjacentVerts(selected));
                    if (parallel.Count > 0)
                    {
                        selected = parallel[0];
                        if (forward) ret.Add(selected); else ret.Insert(0, selected);//Fast way
                        remaining.Remove(selected);
                    }
                    else
                    {
                        // No more next ring Vert : Change Direction
                        forward = false;
                        if (parallel.Count == 1)//Only left edge
                        {
                            
                            ret.Insert(0, parallel[0]);//Fast way
                            remaining.Remove(parallel[0]);
                        }
                        else//Only right edge
                        {
                            // The second neighbour found next to the first entry becomes the
                            // chain's front, and the walk continues from it; each further match
                            // goes to the front.
                            selected = alternative;
                            ret.Insert(0, alternative);//Fast way
                            remaining.Remove(alternative);

                        }
                    }

                }
            }


            return ret;

        }


        /// <summary>
        /// Checks Verts list length to be maximum 4
        /// </summary>
        private List<Point3> GetQuadVerts (List<Point3> verts)
        {
            // Keeps at most the first four points; a triangle repeats its first point as the fourth.
            if (verts.Count > 4)
            {
                verts.RemoveRange(4, verts.Count - 4);
            }
            else if (verts.Count == 3)
            {
                verts.Add(verts[0]);
            }
            // The caller's list itself is modified and returned, not a copy; five points lose the
            // fifth, and [a,b,c] becomes [a,b,c,a].
            return verts;
        }

        /// <summary>
        /// True when the two vertices share at least one edge index, that is, when an edge joins
        /// them directly.
        /// </summary>
        private bool IsFromSameEdge(int v1,int v2)
        {
            int[] edgesV1 = getEdgesUsingVert(v1);
            int[] edgesV2 = getEdgesUsingVert(v2);
            List<int> intersect = edgesV1.Intersect(edgesV2);
            return (intersect.Count >0 ); 
        }

       /// <summary>
       /// Measures, for each grid direction from AdjacentVerts, how far the vertex sits off the
       /// straight line through its two opposite neighbours, as pA + pB − 2·p. With neighbours at
       /// (1,0,0) and (−1,0,0) and the vertex at (0,0,0.1), the term is (0,0,−0.2). A direction
       /// with fewer than two neighbours, as on a border, contributes Point3.Zero, and only the
       /// first two entries of a direction are used.
       /// </summary>
       public VertexFairness GetFairness (int vert)
        {
            Point3 fairness1 = Point3.Zero;
            Point3 fairness2 = Point3.Zero;
            List<List<int>> verts = AdjacentVerts(vert);
            Point3 thisV = GetVertPos(vert);
            if (verts[0].Count > 1)
            {
                Point3 pA = GetVertPos(verts[0][0]);
                Point3 pB = GetVertPos(verts[0][1]);
                fairness1 = pB + pA - 2 * thisV;
            }
            if (verts[1].Count > 1)
            {
                Point3 pA = GetVertPos(verts[1][0]);
                Point3 pB = GetVertPos(verts[1][1]);
                fairness2 = pB + pA - 2 * thisV;
            }

            return new VertexFairness(fairness1, fairness2);
        }

        /// <summary>
        /// Average of the two adjacent face normals, renormalised. Any other face count uses the
        /// first face's normal alone, so the edge must have at least one face.
        /// </summary>
        private Point3 CalculateEdgeNormal(int edgeIndex)
        {
            int[] faces = getFacesUsingEdge(edgeIndex);
            if (faces.Length == 2)
            {
                return (GetFaceNormal(faces[0]) + GetFaceNormal(faces[1])).Normalize();
            }
            else
            {
                return GetFaceNormal(faces[0]);
            }

        }

        /// <summary>
        /// Midpoint of the edge's first two vertices.
        /// </summary>
        private Point3 CalculateEdgeCenter(int edgeIndex)
        {
            int[] Points = getVertsUsingEdge(edgeIndex);
            return (GetVertPos(Points[0]) + GetVertPos(Points[1])) / 2;
        }

        /// <summary>
        /// Midpoint of the edge, cached in the edge record's pos on first use; returns null outside
        /// 0..numEdges−1. The cached midpoint is not refreshed when the end vertices move.
        /// </summary>
        public Point3 GetEdgePos(int edgeIndex)
        {
            if (edgeIndex >= 0 && edgeIndex < numEdges)
            {
                Point3 temp = edgeList[edgeIndex].pos;
                if (temp != null)
                {
                    return temp;
                }
                else
                {
                    temp = CalculateEdgeCenter(edgeIndex);
                    edgeList[edgeIndex].pos = temp;
                    return temp;
                }
            }
            else
            {
                return null;
            }
        }
        public Point3 GetEdgePos(int edgeIndex, float u)
        {
            int[] Points = getVertsUsingEdge(edgeIndex);
            Point3 p0 = GetVertPos(Points[0]);
            Point3 p1 = GetVertPos(Points[1]);
            // u runs from p0 (u=0) through the midpoint (u=0.5) to p1 (u=1).
            return p0 + u * (p1 - p0);
        }

        public double GetEdgeLength(int edgeIndex)
        {
            return GetEdgeVector(edgeIndex).Length();
        }

        /// <summary>
        /// Points from the edge's first stored vertex to its second, so its sign follows the order
        /// in the edge record. Returns null when the index or either position is missing.
        /// </summary>
        public Point3 GetEdgeVector(int edgeIndex)
        {
            if (edgeIndex >= 0 && edgeIndex < edgeList.Count)
            {
                int a = edgeList[edgeIndex].getElement2(0);
                int b = edgeList[edgeIndex].getElement2(1);
                Point3 A = GetVertPos(a);
                Point3 B = GetVertPos(b);
                if (A != null && B != null)
                {
                    return B - A;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same caching pattern as GetFaceNormal: a null slot is computed and stored, and an index
        /// past the list goes through SetValue.
        /// </summary>
        public Point3 GetEdgeNormal(int edgeIndex)
        {
            if (edgeIndex >= 0 && edgeIndex < edgeNormals.Count)
            {
                Point3 ret = edgeNormals[edgeIndex];
                if(ret != null)
                {
                    return ret;
                }
                else
                {
                    ret = CalculateEdgeNormal(edgeIndex);
                    edgeNormals[edgeIndex] = ret;
                    return ret;
                }
            }
            else
            {
                Point3 ret = CalculateEdgeNormal(edgeIndex);
                edgeNormals.SetValue( edgeIndex , ret);
                return ret;
            }
        }

        /// <summary>
        /// Unit vector perpendicular to both the edge and its averaged normal, so it lies across
        /// the edge in the local tangent plane. Its sign flips with the edge's vertex order.
        /// </summary>
        public Point3 GetEdgeTangent_V(int edgeIndex)
        {
            return Point3.Cross(GetEdgeVector(edgeIndex), GetEdgeNormal(edgeIndex)).Normalize();
        }

        /// <summary>
        /// Plain average of the face's vertex positions; for (0,0,0), (2,0,0), (2,2,0) and (0,2,0)
        /// it gives (1,1,0).
        /// </summary>
        private Point3 CalculateFaceCenter(int faceIndex)
        {
            int[] faceVerts = getVertsUsingFace(faceIndex);

            Point3 sumOfPoints = new Point3(0, 0, 0);
            foreach (int v in faceVerts)
            {
                sumOfPoints += GetVertPos(v);
            }
            return sumOfPoints / faceVerts.Length;
        }

        /// <summary>
        /// Corner order of a face, built once and cached in QuadVertices. It takes both ends of the
        /// face's first edge, then twice asks GetNextVertexInFace for the corner after the last
        /// two, so the result walks around the face. For a triangle a, b, c, the last step wraps
        /// back and gives [a,b,c,a], which is how CalculateFaceNormal recognises triangles.
        /// QuadVertices must be long enough to hold faceIndex.
        /// </summary>
        public int[] GetQuadVerts(int faceIndex)
        {
            if(QuadVertices[faceIndex] == null)
            {
                int ii = 2;
                int[] verts = new int[4];
                int[] edges = getEdgesUsingFace(faceIndex);
                int[] vertsOfE0 = getVertsUsingEdge(edges[0]);
                verts[0] = vertsOfE0[0];
                verts[1] = vertsOfE0[1];
                while (ii < 4)
                {
                    verts[ii] = GetNextVertexInFace(verts[ii - 2], verts[ii - 1], faceIndex);
                    ii++;
                }
                QuadVertices[faceIndex] = verts;
                return verts;
            }
            else
            {
                return QuadVertices[faceIndex];
            }


           
        }

      
        
        /// <summary>
        /// Vertex indices in the order the face record holds them; GetQuadVerts derives a walking
        /// order from the edges instead.
        /// </summary>
        public int[] GetFace(int faceIndex)
        {
            return polyList[faceIndex].Elements2.ToArray();
        }

        /// <summary>
        /// Unit normal from the corner order given by GetQuadVerts. A triangle, detected by corner
        /// 3 repeating corner 0, uses cross(v1−v0, v2−v0). A quad averages that with the normal of
        /// triangle v0, v2, v3, splitting it along the diagonal v0–v2. For the unit square (0,0,0),
        /// (1,0,0), (1,1,0), (0,1,0), both parts are (0,0,1). The sign follows the corner walking
        /// order.
        /// </summary>
        public Point3 CalculateFaceNormal(int faceIndex)
        {
            int[] verts = GetQuadVerts(faceIndex);

            Point3 U, V;
            if  ((verts[0] == verts[3]))
            {
                U = vertList[verts[1]].pos - vertList[verts[0]].pos; 
                V = vertList[verts[2]].pos - vertList[verts[0]].pos; 
                return  Point3.Cross(U, V).Normalize();
            }
            else
            {
                U = vertList[verts[1]].pos - vertList[verts[0]].pos;
                V = vertList[verts[2]].pos - vertList[verts[0]].pos;
                Point3 Normal1 = Point3.Cross(U, V).Normalize();
                Point3 LastEdge = vertList[verts[3]].pos - vertList[verts[0]].pos;
                Point3 Normal2 = Point3.Cross(V, LastEdge).Normalize();
                return (Normal1 + Normal2).Normalize();
            }


        }

        /// <summary>
        /// Cached face normal: a null slot is filled from CalculateFaceNormal, and an index beyond
        /// faceNormals is computed and written through SetValue. Values set with setFaceNormal are
        /// returned unchanged.
        /// </summary>
        public Point3 GetFaceNormal(int faceIndex)
        {
            if (faceIndex >= 0 && faceIndex < faceNormals.Count)
            {
                Point3 p = faceNormals[faceIndex];

                if ( p== null)
                {
                    p = CalculateFaceNormal(faceIndex);
                    faceNormals[faceIndex] = p;
                }
                return p;
            }
            else
            {
                Point3 p = CalculateFaceNormal(faceIndex);
                faceNormals.SetValue(faceIndex,  p);
                return p;
            }

        }

        /// <summary>
        /// Each face goes through GetFaceNormal, so missing normals are computed and cached along
        /// the way.
        /// </summary>
        public Point3[] GetFaceNormal(int[] faceIndexies)
        {
            Point3 [] p = new Point3 [faceIndexies.Length];
            int i = 0;
            foreach(int faceIndex in faceIndexies)
            {
                p[i] = GetFaceNormal(faceIndex);
                i++;
            }

            return p;
        }

        /// <summary>
        /// Centroid of the face's vertices, cached in the face record's pos; null for an index
        /// outside polyList or for an empty slot.
        /// </summary>
        public Point3 GetFaceCenter(int faceIndex)
        {
            if (faceIndex >= 0 && faceIndex < polyList.Count)
            {
                 SubObject fv = polyList[faceIndex];
                if (fv != null)
                {
                    if (fv.pos == null)
                        fv.pos = CalculateFaceCenter(faceIndex);
                    return fv.pos;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Point on the face at parameters u and v, from Point3.FourPointsInterpolate over the
        /// corners in GetQuadVerts order; on a triangle the first corner appears twice.
        /// </summary>
        public Point3 GetFacePos(int faceIndex, float u, float v)
        {
            int[] verts = GetQuadVerts(faceIndex);
            return Point3.FourPointsInterpolate(new Point3[] { GetVertPos(verts[0]), GetVertPos(verts[1]), GetVertPos(verts[2]), GetVertPos(verts[3]) }, u, v);
        }

        /// <summary>
        /// Size of the face across the V direction, taken from its ordered border edges. For a
        /// quad, this is the distance between the midpoints of borders 1 and 3. For a triangle, it
        /// is the distance from the corner where borders 0 and 2 meet to the midpoint of border 1.
        /// </summary>
        public float GetFaceLength_V(int faceIndex)
        {
            List<int> borders = GetBorder(faceIndex);
            if (borders.Count == 3)
            {
                Point3 point1 = GetVertPos(getVertsUsingEdge(borders[0]).Intersect(getVertsUsingEdge(borders[2]))[0]);
                Point3 point2 = GetEdgePos(borders[1]);
                return (float)Point3.Distance(point1, point2);
            }
            else
                return (float)Point3.Distance(GetEdgePos(borders[3]), GetEdgePos(borders[1]));
        }

        /// <summary>
        /// Distance between the midpoints of borders 0 and 2, which face each other on a quad; on a
        /// triangle these two borders meet at a corner.
        /// </summary>
        public double GetFaceLength_U(int faceIndex)
        {
            List<int> borders = GetBorder(faceIndex);
                return Point3.Distance(GetEdgePos(borders[2]),  GetEdgePos(borders[0]));
        }

        /// <summary>
        /// Blends the four corner vertex normals at u and v and renormalises, since interpolating
        /// unit vectors gives a shorter vector between them.
        /// </summary>
        public Point3 GetFaceNormalAtVertex(int faceIndex, float u, float v)
        {
            int[] verts = GetQuadVerts(faceIndex);
            Point3 p = Point3.FourPointsInterpolate(new Point3[] { GetVertNormal(verts[0]), GetVertNormal(verts[1]), GetVertNormal(verts[2]), GetVertNormal(verts[3]) }, u, v);
            return p.Normalize();
        }

        /// <summary>
        /// For each of the four corners, finds a point offset by w from the distinct face planes
        /// that meet there, giving the corners of the face offset along its surroundings. It
        /// collects the normals of all faces at the corner and drops any that Point3.AreParallel
        /// finds parallel to one already kept. With one normal, the corner moves by w along it.
        /// With two, the line from the corner along nA + nB is cut by the plane offset by w along
        /// nA. With three or more, offset planes A and B are cut into a line, which offset plane C
        /// then cuts; further normals are ignored.
        /// </summary>
        Point3[] GetFaceNormalAtEdge(int faceIndex, float w)
        {
            int[] faceVerts = GetQuadVerts(faceIndex);

            Point3[] ret = new Point3[faceVerts.Length];

            Point3 candidateVert = new Point3(0, 0, 0);


            int index = 0;

            foreach (int faceV in faceVerts)
            {
                candidateVert = GetVertPos(faceV);
                int[] vertFaces = getFacesUsingVert(faceV);
                List<Point3> normals = GetFaceNormal(vertFaces).ToList();

                //Single list of non parallel(non-convenient) normals
                List<Point3> nonParallelNormals = new List<Point3>() { normals[0] };
                normals.RemoveAt(0);
                while (normals.Count > 0)
                {
                    Point3 normal = normals[0];
                    bool isParallel = false;
                    int index2 = 0;
                    while (!isParallel && index2 < nonParallelNormals.Count)
                    {
                        isParallel = Point3.AreParallel(nonParallelNormals[index2], normal);
                        index2++;
                    }
                    if (!isParallel)
                    {
                        nonParallelNormals.Add(normal);
                    }
                    normals.RemoveAt(0);
                }
                //Generate offset planes , cut planes , and everything to find nicely sampled(ready to use) face normal at edge
                if (nonParallelNormals.Count == 1)
                {
                    ret[index] = candidateVert + (w * nonParallelNormals[0]);
                }
                else if (nonParallelNormals.Count == 2) // if we have 2 face normals
                {
                    // With nA = (0,0,1), nB = (1,0,0), the corner at the origin and w = 1, the
                    // line runs along (1,0,1) and the offset plane is z = 1, so the point is
                    // (1,0,1), one unit off both faces.
                    Point3 Normal_A = nonParallelNormals[0];
                    Point3 Normal_B = nonParallelNormals[1];
                    Point3 cutDir = Normal_A + Normal_B;
                    Point3 FirstPointInNormal = (w * Normal_A) + candidateVert;
                    ret[index] = _Intersections.Line_and_Plane(candidateVert, cutDir, FirstPointInNormal, Normal_A);
                }
                else//3 vert case
                {
                    Point3 Normal_A = nonParallelNormals[0];
                    Point3 Normal_B = nonParallelNormals[1];
                    Point3 offsetOfA1 = candidateVert + (w * Normal_A);
                    Point3 offsetOfB1 = candidateVert + (w * Normal_B);
                    Point3[] cutLinesA = _Intersections.TwoPlanes(offsetOfA1, Normal_A, offsetOfB1, Normal_B);
                    Point3 Normal_C = nonParallelNormals[2];
                    Point3 offsetOfC1 = candidateVert + (w * Normal_C);
                    ret[index] = _Intersections.Line_and_Plane(cutLinesA[0], cutLinesA[1], offsetOfC1, Normal_C);
                }
                index++;
            }

            return ret;
        }

        /// <summary>
        /// Interpolates the four offset corners at u and v; the result is a point on the offset
        /// face, not a direction.
        /// </summary>
        public Point3 GetFaceNormalAtEdge(int faceIndex, float u, float v, float w)
        {
            List<Point3> points = GetFaceNormalAtEdge(faceIndex, w).ToList();
            return Point3.FourPointsInterpolate(points.ToArray(), u, v);
        }

        /// <summary>
        /// Unit vector from the midpoint of border 0 to the midpoint of border 2, the direction
        /// measured by GetFaceLength_U.
        /// </summary>
        public Point3 GetFaceTangent_U(int faceIndex)
        {
            List<int> borders = GetBorder(faceIndex);
            return (GetEdgePos(borders[2]) - GetEdgePos(borders[0])).Normalize();
        }

        /// <summary>
        /// Unit direction matching GetFaceLength_V. For a triangle, it runs from the corner where
        /// borders 0 and 2 meet towards the midpoint of border 1; for a quad, it runs from the
        /// midpoint of border 1 to that of border 3.
        /// </summary>
        public Point3 GetFaceTangent_V(int faceIndex)
        {
            List<int> borders = GetBorder(faceIndex);
            if (borders.Count == 3)
            {
                Point3 point1 = GetVertPos( getVertsUsingEdge(borders[0]).Intersect(getVertsUsingEdge(borders[2]))[0]);
                Point3 point2 = GetEdgePos(borders[1]);
                return (point2 - point1).Normalize();
            }else
                return (GetEdgePos(borders[3]) - GetEdgePos(borders[1])).Normalize();
        }

        /// <summary>
        /// A new QuadPoly is built and filled with current positions on every call, so the area is
        /// never cached; CalculateVertNormal pays this cost once for each adjacent face.
        /// </summary>
        public double GetFaceArea(int faceIndex)
        {
           QuadPoly thisPoly = new QuadPoly(this, faceIndex);
           thisPoly.UpdatePoints(this);
           return thisPoly.GetArea();
        }

        /// <summary>
        /// Builds a fresh QuadPoly in the same way and reports its Unplanarity.
        /// </summary>
        public double GetFaceBentAmount(int faceIndex)
        {
           QuadPoly thisPoly = new QuadPoly(this, faceIndex);
           thisPoly.UpdatePoints(this);
            return thisPoly.Unplanarity();
        }

        /// <summary>
        /// vertIndex is a position within the face's vertex list, not a mesh vertex index.
        /// Out-of-range positions give null, while faceIndex itself is not checked.
        /// </summary>
        public Point3 GetFaceVertex(int faceIndex, int vertIndex)
        {
            var face = polyList[faceIndex];
            if (vertIndex >= 0 && vertIndex < face.Elements2.Count)
                return GetVertPos(face.Elements2[vertIndex]);
            else
                return  null;
        }

        /// <summary>
        /// Drops every cached face, edge and vertex normal by replacing the lists, so later queries
        /// recompute them from current positions. Cached edge and face centres, QuadVertices and
        /// the AdjacentVerts split are left as they are.
        /// </summary>
        public  void ClearNormals()
        {
            faceNormals = new List<Point3>(numFaces);
            edgeNormals = new List<Point3>(numEdges);
            vertexNormals = new List<Point3>(numVerts);
        }

        /// <summary>
        /// Sets the three counts and empty lists sized for them. QuadVertices gets one null slot
        /// per face, so GetQuadVerts fills it on demand.
        /// </summary>
        protected void initializeArrays(int faceNumber, int edgeNumber, int vertNumber)
        {
            numEdges = edgeNumber;
            numFaces = faceNumber;
            numVerts = vertNumber;
            vertList = new List<SubObject>(numVerts);
            polyList = new List<SubObject>(numFaces);
            edgeList = new List<SubObject>(numEdges);
            QuadVertices = new int[faceNumber][];
            ClearNormals();
        }

        public PolyGonMesh(int faceNumber, int edgeNumber, int vertNumber)
        {
            initializeArrays(faceNumber, edgeNumber, vertNumber);
        }

        /// <summary>
        /// Deep copy of the first numVerts, numEdges and numFaces records, each made through the
        /// SubObject copy constructor, with face normals copied into new Point3 objects. Vertex and
        /// edge normals and QuadVertices start empty and are recomputed on demand. The lists must
        /// hold at least as many records as the counts say.
        /// </summary>
        public PolyGonMesh Clone()
        {
            PolyGonMesh result = new PolyGonMesh(numFaces, numEdges, numVerts);

            for (var index = 0; index < numVerts; index++)
            {
                result.vertList.Add(new SubObject(vertList[index]));
            }

            for (var index = 0; index < numEdges; index++)
            {
                result.edgeList.Add(new SubObject(edgeList[index]));
            }

            for (var index = 0; index < numFaces; index++)
            {
                result.polyList.Add(new SubObject (polyList[index]));
                
                // A face whose normal was never computed keeps a null slot, so the indices stay
                // aligned with polyList.
                if (index >= faceNormals.Count || faceNormals[index] == null)
                result.faceNormals.Add( null );
                else
                result.faceNormals.Add(new Point3 (faceNormals[index]));
            }

            return result;
        }

        public PolyGonMesh(PolyGonMesh poly)
        {
            // The counts come from the source mesh, so its lists must hold at least that many
            // records.
            initializeArrays(poly.numFaces, poly.numEdges, poly.numVerts);

            for (int ii = 0; ii < numVerts; ii++)
            {
                vertList.Add(new SubObject(poly.vertList[ii]));
            }

            for (int ii = 0; ii < numEdges; ii++)
            {
                edgeList.Add(new SubObject(poly.edgeList[ii]));
            }

            for (int ii = 0; ii < numFaces; ii++)
            {
                polyList.Add(new SubObject(poly.polyList[ii]));
                // Each face normal is copied into a new Point3; one not yet computed stays null.
                faceNormals.Add(ii < poly.faceNormals.Count && poly.faceNormals[ii] != null ? new Point3(poly.faceNormals[ii]) : null);
            }
        }

        /// <summary>
        /// Arithmetic only: for s=3, i=1, j=2, k=0 and h=1 it returns 6 + 1 + 0 + 2·2 = 11.
        /// </summary>
        private int GetEdgeIndexOfSurface(int s, int i, int j, int k, int h)
        {
            return (s * j) + i + k + ((j + 1 - h) * (s - 1));
        }

        /// <summary>
        /// Empty mesh with zero counts, ready to be grown with SetVertex(Point3) and SetFace.
        /// </summary>
        public PolyGonMesh()
        {
            initializeArrays(0, 0, 0);
        }

        /// <summary>
        /// Builds the mesh topology directly from a Surface2D grid of u columns and v rows. Faces,
        /// edges and vertices are numbered by formula instead of by searching, and every incidence
        /// is linked through SetVertex.
        /// </summary>
        public PolyGonMesh(Surface2D surf)
        {
            bool weldU = surf.WeldU();
            bool weldV = surf.WeldV();

            int u = surf.USize;
            int v = surf.VSize;
            // The counts below are for an open u by v grid. For u=3, v=4 that is 17 edges, 6 faces
            // and 12 vertices. Welding U joins the last column to the first, which removes v
            // vertices and v-1 edges (12 to 8 vertices and 17 to 14 edges here). Welding V removes
            // u vertices and u-1 edges in the same way. Welding both removes the shared corner
            // only once.
            numEdges = (2 * u * v) - (u + v);
            numFaces = (u - 1) * (v - 1);
            numVerts = u * v;
            if (weldU)
            {
                numEdges -= (v - 1);
                numVerts -= v;
            }
            if (weldV)
            {
                numEdges -= (u - 1);
                numVerts -= u;
            }
            if (weldU && weldV) numVerts++;
            initializeArrays(numFaces, numEdges, numVerts);

            // A weld leaves gaps in the grid's vertex numbers, so they are renumbered in order of
            // first use to run from 0 to numVerts - 1; welded twins keep sharing one number.
            var newIndex = new Dictionary<int, int>();
            foreach (List<Vertex> column in surf.vertexList)
                foreach (Vertex vert in column)
                {
                    if (!newIndex.ContainsKey(vert.Index)) newIndex[vert.Index] = newIndex.Count;
                    vert.Index = newIndex[vert.Index];
                }


            // First pass, cell by cell with rows outermost, so fIndex = k·(u−1) + i. Each face
            // gets its lower and upper edges along U: the lower edge shares the face's number, and
            // the upper one is u−1 further on, the same column in the next row. On the last row of
            // a V-welded grid, the upper edge wraps to i, the lower edge of row 0. For u=3, v=4
            // and cell i=1, k=2, this gives face 5 with edges 5 and 7.
            int fIndex = 0;
            int eIndex = 0;

            //face normals
            for (int k = 0; k < v - 1; k++)
            {
                for (int i = 0; i < u - 1; i++)
                {
                    QuadPoly currentQuad = surf.GetQuadOfVertex(i, k);
                    // Each face's normal is stored from the grid's QuadPoly before any of its
                    // vertex links exist.
                    setFaceNormal(fIndex, currentQuad.Normal());
                    eIndex = fIndex;
                    // The two corners of row k are linked with the lower edge, and the two of row
                    // k+1 with the upper one.
                    Vertex v1 = surf.vertexList[i][k];
                    SetVertex(fIndex, eIndex, v1.Index, v1.pos);

                    Vertex v2 = surf.vertexList[i + 1][k];
                    SetVertex(fIndex, eIndex, v2.Index, v2.pos);

                    if (weldV && k == v - 2)
                        eIndex = i;
                    else
                        eIndex = fIndex + u - 1;
                    Vertex v3 = surf.vertexList[i][k + 1];
                    SetVertex(fIndex, eIndex, v3.Index, v3.pos);
                    Vertex v4 = surf.vertexList[i + 1][k + 1];
                    SetVertex(fIndex, eIndex, v4.Index, v4.pos);
                    fIndex++;
                }
            }


            //layered normals

            fIndex = 0;
            // Edges along V are numbered after all v·(u−1) edges along U, with one row fewer when
            // the grid is welded in V.
            int eIndexBase = v * (u - 1);
            if (weldV)
            {
                eIndexBase -= u - 1;
            }

            // Second pass, column by column: fIndex starts at i and climbs by u−1 to the same
            // column in the next row. The left edge of cell (i,k) is eIndexBase + k·u + i, or
            // eIndexBase + k·(u−1) + i with a U weld. The right edge is the next number, except
            // that the last column of a U-welded grid wraps to the row's first V edge. For u=3,
            // v=4 and cell i=1, k=2, the base is 8 and the edges are 15 and 16 unwelded, or 13 and
            // 12 with a U weld.
            for (int i = 0; i < u - 1; i++)
            {
                fIndex = i;
                for (int k = 0; k < v - 1; k++)
                {
                    if (weldU)
                        eIndex = eIndexBase + (k * (u - 1)) + i;
                    else
                        eIndex = eIndexBase + (k * u) + i;
                    // Corners of column i go with the left edge, and those of column i+1 with the
                    // right edge.
                    Vertex v1 = surf.vertexList[i][k];
                    SetVertex(fIndex, eIndex, v1.Index, v1.pos);
                    Vertex v3 = surf.vertexList[i][k + 1];
                    SetVertex(fIndex, eIndex, v3.Index, v3.pos);
                    if (weldU && i == u - 2)
                        eIndex = eIndexBase + (k * (u - 1));
                    else
                        eIndex++;
                    Vertex v2 = surf.vertexList[i + 1][k];
                    SetVertex(fIndex, eIndex, v2.Index, v2.pos);
                    Vertex v4 = surf.vertexList[i + 1][k + 1];
                    SetVertex(fIndex, eIndex, v4.Index, v4.pos);

                    fIndex += (u - 1);
                }
            }
        }

        /// <summary>
        /// Steps a grid index by direction.y along x when direction.x is 1, and along y otherwise;
        /// from (2,3), direction (1,−1) gives (1,3) and direction (−1,1) gives (2,4).
        /// </summary>
        private Point2 GetNewIndex(Point2 index, Point2 direction)
        {
            if (direction.x == 1)
            {
                return index + new Point2(direction.y, 0);
            }
            else
            {
                return index + new Point2(0, direction.y);
            }
        }

        /// <summary>
        /// Recursively records the grid position of each vertex met while walking around faces. The
        /// vertex is stored as a Vertex at (i,j) in dic, and the walk moves to the edge's other end
        /// and branches there. One branch crosses the edge into the one neighbouring face not yet
        /// visited, using direction.FlipY(). The other continues along this face's other edge at
        /// the new vertex, turning the direction, if that edge is unvisited and the vertex has
        /// fewer than five edges. The edges and faces lists are shared by all calls to prevent
        /// revisits.
        /// </summary>
        private void WalkOnEdges(int vert, int edge, int face, ref List<int> edges, ref List<int> faces, ref SortedDictionary<int, SortedDictionary<int, Vertex>> dic, Point2 direction, Point2 index)
        {
            int i = (int)index.x;
            int j = (int)index.y;
            Vertex newV = new Vertex(i, j, vertList[vert].pos, GetVertNormal(vert));
            // A later visit to the same (i,j) replaces the earlier Vertex.
            if (!dic.ContainsKey(i))
            {
                dic[i] = new SortedDictionary<int, Vertex>();
                dic[i].Add(j, newV);

            }
            else
            {
                dic[i][j] = newV;
            }
            int[] verts = getVertsUsingEdge(edge);
            int nextVert = verts.Except(vert)[0];
            Point2 newIndex = GetNewIndex(index, direction);
            int[] vertEdges = getEdgesUsingVert(nextVert);
            List<int> edgeOfVertOfFace = vertEdges.Except(edge).Intersect(getEdgesUsingFace(face));
            int nextEdge = edgeOfVertOfFace[0];
            List<int> facesOfEdge = getFacesUsingEdge(edge).Except(face);
            if (facesOfEdge.Count == 1)
            {
                int nextFace = facesOfEdge[0];
                if (!faces.Contains(nextFace))
                {
                    faces.Add(nextFace);
                    WalkOnEdges(nextVert, edge, nextFace, ref edges, ref faces, ref dic, direction.FlipY(), newIndex);
                }
            }
            if (!edges.Contains(nextEdge) && vertEdges.Length < 5)
            {
                edges.Add(nextEdge);
                // Turns the direction: (1,1) becomes (−1,1), then (1,−1), then (−1,−1) and back to
                // (1,1). Through GetNewIndex these steps are +x, +y, −x and −y, the four sides of
                // a quad.
                Point2 newDirection = new Point2(-1 * direction.x, direction.x * direction.y);
                WalkOnEdges(nextVert, nextEdge, face, ref edges, ref faces, ref dic, newDirection, newIndex);
            }
        }

        /// <summary>
        /// Collects the straight vertex line through vert and its neighbour v1. It first walks from
        /// vert away from v1, appending, then puts v1 at the front and walks from v1 away from
        /// vert, prepending. Each step uses GetNextVertex, and a walk ends on −1 or on reaching a
        /// vertex already listed, which closes a loop. indexOfInputVertex ends as vert's position:
        /// if the walks give a and b after vert and c before v1, the list is [c, v1, vert, a, b]
        /// and the index is 2.
        /// </summary>
        private List<int> ExtractRingverts(int vert, int v1, out int indexOfInputVertex)
        {
            List<int> sites = new List<int>();
            indexOfInputVertex = 1;
            int nextIndex = -1;
            int first = vert;
            int sec = v1;
            sites.Add(first);

            do
            {
                nextIndex = GetNextVertex(sec, first);
                if (nextIndex != -1)
                {
                    if (!sites.Contains(nextIndex))
                    {
                        sites.Add(nextIndex);
                        sec = first;
                        first = nextIndex;
                    }
                    else
                    {
                        nextIndex = -1;
                    }
                }
            } while (nextIndex != -1);

            nextIndex = -1;
            first = v1;
            sites.Insert(0, first);
            sec = vert;
            do
            {
                nextIndex = GetNextVertex(sec, first);
                if (nextIndex != -1)
                {
                    if (!sites.Contains(nextIndex))
                    {
                        indexOfInputVertex += 1;
                        sites.Insert(0, nextIndex);

                        sec = first;
                        first = nextIndex;
                    }
                    else
                    {
                        nextIndex = -1;
                    }
                }
            } while (nextIndex != -1);

            return sites;
        }

        /// <summary>
        /// Builds one crossing line for each vertex of the given line by following, through that
        /// vertex, a neighbour not on the given line. A vertex with more than four neighbours is a
        /// pole and gets a one-element list. The first crossing line may run either way. Each later
        /// one is turned so that its chosen neighbour is joined by an edge to the entry just before
        /// the input vertex in the previous line, at the position recorded for the first line,
        /// which keeps the lines running the same way.
        /// </summary>
        private List<List<int>> ExtractLoopverts(List<int> verts)
        {
            List<List<int>> ret = new List<List<int>>();
            int counter = 0;
            int v1, v2;
            int indexOfInputVertex_1 = 0;

            foreach (int firstVert in verts)
            {
                List<int> edgeVertices = getVertsUsingEdge(getEdgesUsingVert(firstVert)).Except(firstVert);
                if (edgeVertices.Count > 4)
                {
                    List<int> ringVert_0 = new List<int>();
                    ringVert_0.Add(firstVert);
                    ret.Add(ringVert_0);
                }
                else
                {
                    List<int> availableVerts = new List<int>();
                    foreach (int ii in edgeVertices)
                    {
                        if (!verts.Contains(ii))
                            availableVerts.Add(ii);
                    }
                    v1 = availableVerts[0];
                    if (availableVerts.Count > 1)
                        v2 = availableVerts[1];
                    else
                        v2 = -1;//just a impossible value

                    //For first item of list generation order doesn't matter |  but for others , generation direction matters
                    if (counter == 0)
                    {
                        ret.Add(ExtractRingverts(firstVert, v1, out indexOfInputVertex_1));
                    }
                    else
                    {
                        int x1 = v1;
                        int x2 = ret[ret.Count - 1][indexOfInputVertex_1 - 1];
                        if (!IsFromSameEdge(x1,x2))
                        {
                            //Flip
                            int temp;
                            temp = v2;
                            v2 = v1;
                            v1 = temp;
                        }
                        ret.Add(ExtractRingverts(firstVert, v1, out int indexOfInputVertex_2));
                    }


                    counter++;
                }






            }

            return ret;
        }
        /// <summary>
        /// Pads a list to size entries by repeating its first element; a one-vertex pole list [p]
        /// with size 4 becomes [p,p,p,p], matching the other columns.
        /// </summary>
        private void FillArray(List<Vertex> lv, int size)
        {
            Vertex v = lv[0];
            for (int ii = 0; ii < size - 1; ii++)
                lv.Add(v);
        }

        /// <summary>
        /// Rebuilds a column-by-row vertex grid from the quad topology. It starts at the first
        /// vertex with at most four edges and takes the line through it and its first edge
        /// neighbour. ExtractLoopverts then turns every vertex of that line into a crossing line,
        /// one column each. Each column becomes Vertex objects carrying the mesh index, column,
        /// row, position and normal. The local vertList hides the field of the same name, so mesh
        /// vertices are read here through GetVertPos.
        /// </summary>
        public List<List<Vertex>> GenerateSurfaceVertArray()
        {
            List<List<Vertex>> vertList = new List<List<Vertex>>();
            //========First find all poles which are isolated : have 4 edge-verts + 1 in middle|
            //========These will be start points of verts generatio loop , Since they ordering doesn't matter
            //=====Note : No vert must be 5th item of two separate lists  and that's why you have to break the loop 

            int indexOfFirstVert = -1;
            // The search stops at numVerts because getEdgesUsingVert returns an empty array there,
            // which fails the more-than-four test.
            do
            {
                indexOfFirstVert++;
            } while (getEdgesUsingVert(indexOfFirstVert).Length > 4 && indexOfFirstVert < numVerts);

            if (indexOfFirstVert >= numVerts)
            {
                // Message is appended to here, while a column length mismatch below overwrites it.
                Message += "Invalid polygon mesh!\n";
                return null;
            }
            int otherV = getVertsUsingEdge(getEdgesUsingVert(indexOfFirstVert)[0]).Except((indexOfFirstVert))[0];
            int indexOfInputVertex;
            List<int> ringVert_0 = ExtractRingverts(indexOfFirstVert, otherV, out indexOfInputVertex);
            //- - - - - - - - Its faster to find  availableVerts  , delete them and let this loop run faster
            List<List<int>> allvertList = ExtractLoopverts(ringVert_0);
            /*[0  , 1 , 2 ,  .. ] where arrays are like [1,2,...] and [2,3,...]  
             * so overall we have A LIST of [ contains smaller lists] */
            int Counter = 0;
            int loopSize = 0;
            foreach (List<int> vertArray in allvertList)
            {
                List<Vertex> ShiftedList = new List<Vertex>();
                //===================== Just if a list of verts is found as a loop ,track it , and its vert items in order
                int Counter2 = 0;
                if (vertArray.Count == 1)
                //we have a pole !
                {
                    int i = vertArray[0];
                    ShiftedList.Add(new Vertex(i, Counter, Counter2, GetVertPos(i), GetVertNormal(i)));
                }
                else
                {
                    foreach (int i in vertArray)
                    {
                        ShiftedList.Add(new Vertex(i, Counter, Counter2, GetVertPos(i), GetVertNormal(i)));
                        Counter2++;
                    }
                    // loopSize is the length of the first non-pole column; later columns are only
                    // compared against it and processed regardless.
                    if (loopSize == 0)
                    {
                        loopSize = vertArray.Count;
                    }
                    else
                    {
                        //IF SIZE IS NOT EQUAL , FILL ARRAYS
                        if (loopSize != vertArray.Count)
                            Message = "Invalid 2D Domain\nYou can only use 1D domain with this object.\n";

                    }
                }

                vertList.Add(ShiftedList);

                Counter++;
            }//End of foreach allarrays

            // A pole column at either end of the grid is padded to loopSize so the result stays
            // rectangular; poles elsewhere stay single.
            if (vertList[0].Count == 1)
            {
                FillArray(vertList[0], loopSize);
            }
            if (vertList[vertList.Count - 1].Count == 1)
            {
                FillArray(vertList[vertList.Count - 1], loopSize);
            }
            return vertList;
        }


        /// <summary>
        /// Resets the three counts to the list lengths. This is needed after records are added
        /// without updating the counts, since the range-checked getters and Clone rely on them.
        /// </summary>
        public void UpdatePolyGonMesh()
        {
            numVerts = vertList.Count;
            numFaces = polyList.Count;
            numEdges = edgeList.Count;
        }

        /// <summary>
        /// Passes this mesh and the integer options to the Surface1D constructor unchanged.
        /// </summary>
        public Surface1D CreateSurface1D(int action_1, int action_2, int normal, int global, int subObject)
        {
            return new Surface1D(this, action_1, action_2, normal, global, subObject);
        }

        public Surface2D CreateSurface2D(int action_1, int action_2, int global, int interpolateU, int interpolateV, int warp_U, int warp_V, int center_edge)
        {
            return new Surface2D(this, action_1, action_2, global, interpolateU, interpolateV, warp_U, warp_V, center_edge);
        }

        /// <summary>
        /// Orders a face's edges into a walk around it: starting from the first edge, each next
        /// edge is an unvisited face edge that touches either end of the current one. For a quad
        /// this puts opposite edges at positions 0 and 2 and at 1 and 3, which the U and V measures
        /// rely on. The walking direction depends on which neighbour the intersection lists first.
        /// </summary>
        public List<int> GetBorder(int faceIndex)
        {
            List<int> allBorders = getEdgesUsingFace(faceIndex).ToList();
            List<int> border = new List<int>();

            int current = allBorders[0];
            while (allBorders.Count > 0 && current >= 0)
            {
                border.Add(current);
                allBorders.Remove(current);
                int[] verts = getVertsUsingEdge(current);
                // All edges at both ends, including ones outside the face; the intersection with
                // the remaining face edges keeps only the border.
                List<int> edges = getEdgesUsingVert(verts);
                List<int> nextEdge = edges.Intersect(allBorders);
                if (nextEdge.Count > 0)
                {
                    current = nextEdge[0];
                }
            }
            return border;
        }

        public int[] GetFaceEdges(int faceIndex)
        {
            if (faceIndex >= 0 && faceIndex < numFaces)
            {
                return GetBorder(faceIndex).ToArray();
            }
            else
            {
                return new int[0];
            }
        }

        public SubObject getVert(int i)
        {
            if (i >= 0 && i < numVerts)
            {
                return vertList[i];
            }
            else
            {
                return null;
            }
        }

        public SubObject getEdge(int i)
        {
            if (i >= 0 && i < numEdges)
            {
                return edgeList[i];
            }
            else
            {
                return null;
            }
        }

        public SubObject getFace(int i)
        {
            if (i >= 0 && i < numFaces)
            {
                return polyList[i];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads each record's own index, which matches its list position when the faces were added
        /// by SetFace.
        /// </summary>
        public int[] getAllFaces()
        {
            int[] ret = new int[numFaces];
            for (int i = 0; i < numFaces; i++)
            {
                ret[i] = polyList[i].index;
            }
            return ret;
        }

        /// <summary>
        /// Vertex records keep faces in Elements1 and edges in Elements2, edge records keep faces
        /// and vertices, and face records keep edges and vertices. Each single-index getter returns
        /// a new array, or an empty one outside its count, so callers can iterate without a null
        /// check.
        /// </summary>
        public int[] getFacesUsingVert(int i)
        {
            if (i >= 0 && i < numVerts)
            {
                return vertList[i].Elements1.ToArray();
            }
            else
            {
                return new int[0];
            }
        }



        /// <summary>
        /// Merges the lists of several vertices through AddUniqueRange; out-of-range indices are
        /// skipped without error, as in the other multi-index getters.
        /// </summary>
        public List<int> getFacesUsingVert(int[] ii)
        {
            List<int> index = new List<int>();
            foreach (int i in ii)
            {
                if (i >= 0 && i < numVerts)
                {
                    index.AddUniqueRange(vertList[i].Elements1);
                }
            }
            return index;
        }

        public int[] getFacesUsingEdge(int i)
        {
            if (i >= 0 && i < numEdges)
            {
                return edgeList[i].Elements1.ToArray();
            }
            else
            {
                return new int[0];
            }
        }

        public List<int> getFacesUsingEdge(IEnumerable<int> ii)
        {
            List<int> index = new List<int>();
            foreach (int i in ii)
            {
                if (i >= 0 && i < numEdges)
                {
                    index.AddUniqueRange(edgeList[i].Elements1);
                }
            }
            return index;
        }

        public int[] getEdgesUsingFace(int i)
        {
            if (i >= 0 && i < numFaces)
            {
                return polyList[i].Elements1.ToArray();
            }
            else
            {
                return new int[0];
            }
        }

        public List<int> getEdgesUsingFace(IEnumerable<int> ii)
        {
            List<int> index = new List<int>();
            foreach (int i in ii)
            {
                if (i >= 0 && i < numFaces)
                {
                    index.AddUniqueRange(polyList[i].Elements1);
                }
            }
            return index;
        }

        public int[] getEdgesUsingVert(int i)
        {
            if (i >= 0 && i < numVerts)
            {
                return vertList[i].Elements2.ToArray();
            }
            else
            {
                return new int[0];
            }
        }

        public List<int> getEdgesUsingVert(IEnumerable<int> ii)
        {
            List<int> index = new List<int>();
            foreach (int i in ii)
            {
                if (i >= 0 && i < numVerts)
                {
                    index.AddUniqueRange(vertList[i].Elements2);
                }
            }
            return index;
        }

        public int[] getVertsUsingFace(int i)
        {
            if (i >= 0 && i < numFaces)
            {
                return polyList[i].Elements2.ToArray();
            }
            else
            {
                return new int[0];
            }
        }

        public List<int> getVertsUsingFace(IEnumerable<int> ii)
        {
            List<int> index = new List<int>();
            foreach (int i in ii)
            {
                if (i >= 0 && i < numFaces)
                {
                    index.AddUniqueRange(polyList[i].Elements2);
                }
            }
            return index;
        }

        /// <summary>
        /// Entries 0 and 1 of the result are the ends that GetEdgeVector and CalculateEdgeCenter
        /// use, in that order.
        /// </summary>
        public int[] getVertsUsingEdge(int i)
        {

            if (i >= 0 && i < numEdges)
            {

                return edgeList[i].Elements2.ToArray();
            }
            else
            {
                return new int[0];
            }
        }

        public List<int> getVertsUsingEdge(IEnumerable<int> ii)
        {
            List<int> index = new List<int>();
            foreach (int i in ii)
            {
                if (i >= 0 && i < numEdges)
                {
                    index.AddUniqueRange(edgeList[i].Elements2);
                }
            }
            return index;
        }

        // vertIndex = current vertex for which all ring needs to be known
        // edgeNo = edge number of for which the other vertex on same face needs to be known
        public int GetOppositeVertexInEdge(int vertIndex, int edgeNo)
        {
            // edgeNo is a position in the vertex's edge list, not an edge index. What remains are
            // the vertex's neighbours lying on neither face of that edge. At a regular vertex with
            // neighbours N, E, S and W and the edge to N, those faces hold N, E and W, which
            // leaves S.
            int[] edges = getEdgesUsingVert(vertIndex);
            int edgeIndex = edges[edgeNo];
            int[] faces = getFacesUsingEdge(edgeIndex);
            List<int> faceVerts = getVertsUsingFace(faces);
            List<int> edgeVerts = getVertsUsingEdge(edges);
            List<int> oppositeVerts = edgeVerts.Except(faceVerts).ToList();
            if (oppositeVerts.Count > 0)
            {
                return oppositeVerts[0];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Finds the corner after currentIndex when walking around the face from lastIndex: the
        /// face's edges at currentIndex give their ends, and dropping lastIndex and currentIndex
        /// leaves the next corner. For quad a, b, c, d with last a and current b, edges ab and bc
        /// leave c. On triangle a, b, c, the step from b to c returns a.
        /// </summary>
        public int GetNextVertexInFace(int lastIndex, int currentIndex, int faceIndex)
        {
            int[] faceEdges = getEdgesUsingFace(faceIndex);
            int[] vertEdges = getEdgesUsingVert(currentIndex);
            List<int> Intersection = faceEdges.Intersect(vertEdges);
            List<int> nextVert = getVertsUsingEdge(Intersection).Except(new int[] { lastIndex, currentIndex }).ToList();

            return nextVert[0];
        }

        /// <summary>
        /// Continues a straight line through currentIndex, coming from lastIndex. The faces shared
        /// by the two vertices lie along their common edge, and removing all their vertices from
        /// currentIndex's neighbours leaves the vertex straight across. At a regular vertex with
        /// neighbours last, left, right and opposite, the shared faces hold last, left and right,
        /// so opposite is returned. More than four edges, or anything other than exactly one
        /// candidate, gives −1.
        /// </summary>
        public int GetNextVertex(int lastIndex, int currentIndex)
        {
            int[] vertEdges = getEdgesUsingVert(currentIndex);
            if (vertEdges.Length > 4)
            {
                return -1;
            }
            int[] lastFaces = getFacesUsingVert(lastIndex);
            int[] currentFaces = getFacesUsingVert(currentIndex);
            List<int> Intersection = lastFaces.Intersect(currentFaces);
            List<int> sharedFaceVerts = getVertsUsingFace(Intersection);
            List<int> nextVert = getVertsUsingEdge(vertEdges).Except(sharedFaceVerts).ToList();
            if (nextVert.Count == 1)
            {
                return nextVert[0];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Edges at vertIndex that belong to none of the faces beside edgeIndex. At a regular
        /// four-edge vertex this is the single edge continuing the loop straight on; elsewhere the
        /// list may be empty or hold several edges.
        /// </summary>
        public List<int> GetNextEdgeInLoop(int edgeIndex, int vertIndex)
        {
            int[] vertEdges = getEdgesUsingVert(vertIndex);
            int[] faces = getFacesUsingEdge(edgeIndex);
            List<int> faceEdges = getEdgesUsingFace(faces);
            List<int> nextEdges = vertEdges.Except(faceEdges).ToList();

            return nextEdges;
        }


    }
}
