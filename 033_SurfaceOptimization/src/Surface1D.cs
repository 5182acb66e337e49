/*
 * Wraps a PolyGonMesh and answers per-element queries for vertices, edges or faces through three
 * delegate fields. Integer mode settings choose which getter each delegate points to, and the
 * public VectorOutPut, ScalarOutPut and QuatOutPut just invoke the current choice. Changing any
 * mode through its property rebuilds the selection in UpdateOutPutFunction. The Optimize methods
 * pass the mesh to an optimizer object, take its Poly back as the new mesh and append its Message
 * text. Vertex holds a position, a normal, an index and two integer u/v values, with scaling and
 * addition operators that keep the first operand's index and u/v.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SurfaceOptimization
{
    public class Surface1D
    {
        /// <summary>
        /// All three delegate types share one signature: index picks the element (truncated and
        /// clamped by GetSafeIndex), u and v place a point along an edge or across a face, and w is
        /// the offset distance used by the Global getters.
        /// </summary>
        private delegate Point3 outPutVector1D (float index, float count, float u, float v, float w);
        private delegate double outPutScalar1D (float index, float count, float u, float v, float w);
        private delegate Quat outPutQuat1D(float index, float count, float u, float v, float w);

        /// <summary>
        /// Current selections. _quatOutPut1D is only assigned when action_2 is 5, and in that case
        /// _vectorOutPut1D keeps whatever it held before (null if action_2 was 5 at construction).
        /// </summary>
        private outPutVector1D _vectorOutPut1D;
        private outPutScalar1D _scalarOutPut1D;
        private outPutQuat1D _quatOutPut1D;

        /// <summary>
        /// Cached element counts, refreshed only by the poly setter. The Optimize methods assign
        /// _poly directly, so these keep the counts of the mesh last set through the property.
        /// </summary>
        private int numVerts;
        private int numFaces;
        private int numEdges;
        /// <summary>
        /// Mode selectors, all 1-based. global: 2 picks the Local tables, any other value the
        /// Global ones. action_1 (1-5) picks a scalar, action_2 (1-4) a vector or 5 for a rotation,
        /// subObject 1/2/3 picks vertex/edge/face, and normal (1-3) picks the face normal variant.
        /// </summary>
        private int _global = 1;
        private int _action_1 = 1;
        private int _action_2 = 1;
        private int _subObject = 1;
        private int _normal = 1;
        private PolyGonMesh _poly;
    
        public string Message;

        public int NumFaces
        {
            get { return numFaces; }
        }

        public int NumVerts
        {
            get { return numVerts; }
        }

        public int NumEdges
        {
            get { return numEdges; }
        }

        /// <summary>
        /// No range check on these setters: values that fall outside the table sizes make the array
        /// lookup in UpdateOutPutFunction throw IndexOutOfRangeException.
        /// </summary>
        public int global
        {
            get { return _global; }
            set 
            { 
                _global = value;
                UpdateOutPutFunction();
            }
        }

        public int action_1
        {
            get { return _action_1; }
            set
            {
                _action_1 = value;
                UpdateOutPutFunction();
            }
        }
        public int action_2
        {
            get { return _action_2; }
            set
            {
                _action_2 = value;
                UpdateOutPutFunction();
            }
        }

        public int subObject
        {
            get { return _subObject; }
            set
            {
                _subObject = value;
                UpdateOutPutFunction();
            }
        }

        /// <summary>
        /// Only 1, 2 or 3 are accepted, because the value indexes the three-entry face normal
        /// tables. Other values are ignored silently and keep the previous setting.
        /// </summary>
        public int normal
        {
            get { return _normal; }
            set
            {
                if (value > 0 && value < 4)
                {
                    _normal = value;
                    UpdateOutPutFunction();
                }
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the previous mesh and counts remain. A non-null mesh
        /// also refreshes the three cached counts from it.
        /// </summary>
        public PolyGonMesh poly
        {
            get { return _poly; }
            set
            {
                if (value != null)
                {
                    _poly = value;
                    numFaces = value.numFaces;
                    numEdges = value.numEdges;
                    numVerts = value.numVerts;
                }
            }
        }

        /// <summary>
        /// The modes are written to the backing fields rather than through the properties, so the
        /// delegates are rebuilt once at the end instead of once per setting. The normal argument
        /// therefore skips the 1-3 check its property applies. A null Poly leaves _poly null and
        /// all counts zero.
        /// </summary>
        public Surface1D(PolyGonMesh Poly, int action_1, int action_2, int normal, int global, int subObject)
        {
            poly = Poly;
            _action_1 = action_1;
            _action_2 = action_2;
            _normal = normal;
            _global = global;
            _subObject = subObject;

            // Starts empty; each Optimize call appends its optimizer's message.
            Message = "";

            UpdateOutPutFunction();
        }        

        /// <summary>
        /// Builds every lookup table on each call and then indexes it with the current modes.
        /// Example: subObject 3, action_2 2, global 1, normal 2 gives outPutAll_Nrm[2][1], which is
        /// outPutVector1D_Global[1] = GetFaceNormalAtVertexGlobal.
        /// </summary>
        private void UpdateOutPutFunction()
        {
            outPutVector1D[] outPutVector1D_Local = { GetFaceNormalAtFaceLocal, 
                GetFaceNormalAtVertexLocal, GetFaceNormalAtEdgeLocal };

            outPutVector1D[] outPutVector1D_Global = { GetFaceNormalAtFaceGlobal, 
                GetFaceNormalAtVertexGlobal, GetFaceNormalAtEdgeGlobal };

            outPutVector1D[] outPutPos_Loc = { GetVertPos, GetVertNormalLocal, GetVertUTangentLocal, GetVertVTangentLocal };
            outPutVector1D[] outPutPos_Dir = { GetEdgePos, GetEdgeNormalLocal, GetEdgeUTangentLocal, GetEdgeVTangentLocal };
            // The face row's normal slot is taken from the per-variant table at build time, which
            // is why the normal setter must trigger a rebuild.
            outPutVector1D[] outPutPos_Face = { GetFacePos, outPutVector1D_Local[_normal - 1], GetFaceUTangentLocal, GetFaceVTangentLocal };

            outPutVector1D[] outPutNrm_Vert = { GetVertPos, GetVertNormalGlobal, GetVertUTangentGlobal, GetVertVTangentGlobal };
            outPutVector1D[] outPutNrm_Edge = { GetEdgePos, GetEdgeNormalGlobal, GetEdgeUTangentGlobal, GetEdgeVTangentGlobal };
            outPutVector1D[] outPutNrm_Face = { GetFacePos, outPutVector1D_Global[_normal - 1], GetFaceUTangentGlobal, GetFaceVTangentGlobal };

            outPutVector1D[][] outPutAll = {outPutPos_Loc, outPutPos_Dir, outPutPos_Face,};
            outPutVector1D[][] outPutAll_Nrm = {outPutNrm_Vert, outPutNrm_Edge, outPutNrm_Face,};
       
            outPutScalar1D[] outPutScalar_Vert = { GetVertULength, GetVertVLength, GetVertArea, GetVertBentAmount, GetVertFaceIndex };
            // Edges have a single length, so both the U-length and V-length slots map to
            // GetEdgeLength.
            outPutScalar1D[] outPutScalar_Edge = { GetEdgeLength, GetEdgeLength, GetEdgeArea, GetEdgeBentAmount, GetEdgeFaceIndex };
            outPutScalar1D[] outPutScalar_Face = { GetFaceLength_U, GetFaceLength_V, GetFaceArea, GetFaceBentAmount, GetFaceFaceIndex };
            outPutScalar1D[][] outPutScalarAll = { outPutScalar_Vert, outPutScalar_Edge, outPutScalar_Face, };

            outPutQuat1D[] outPutQuat = { GetVertRotation, GetEdgeRotation, GetFaceRotation };

            // The scalar choice is rebuilt on every call, independent of action_2.
            _scalarOutPut1D = outPutScalarAll[_subObject - 1][_action_1 - 1];

            // Rotation mode fills only the quaternion delegate; the vector delegate is not cleared
            // or reassigned here.
            if (_action_2 == 5)
            {
                _quatOutPut1D = outPutQuat[_subObject - 1];
            }
            else
            {
                if (_global == 2)
                {
                    _vectorOutPut1D = outPutAll[_subObject - 1][_action_2 - 1];
                }
                else
                {
                    _vectorOutPut1D = outPutAll_Nrm[_subObject - 1][_action_2 - 1];
                }
            }
        }

        /// <summary>
        /// Truncates a float index and clamps it into 0..total-1. Examples with total 5: 2.7 gives
        /// 2, 7 gives 4, -1 or NaN gives 0 (both comparisons fail). With total 0, a positive input
        /// gives -1 and any other gives 0.
        /// </summary>
        public int GetSafeIndex(float input, int total)
        {
            int safe = 0;
            if (input > 0)
            {
                if(input < total)
                {
                    safe = (int)input;
                }
                else
                {
                    safe = total - 1;
                }
            }
            return safe;

        }

        public void FitnessFunction()
        {
            for (int i = 0; i < numFaces; i++)
            {
                int[] verts = _poly.GetQuadVerts(i);
               
            }
        }

        /// <summary>
        /// For each of the two neighbour lists returned by AdjacentVerts that holds exactly two
        /// vertices, takes the dot product of the vectors from this vertex to those two neighbours;
        /// lists of any other size contribute 0. The result is the sum of the squares. Example:
        /// vertex at origin with neighbours (1,0,0) and (-1,0,0) gives dot -1 and a term of 1;
        /// perpendicular neighbours give 0.
        /// </summary>
        public double Fairness(int index)
        {
            double d1 = 0;
            double d2 = 0;
            List<List<int>> adjacents = _poly.AdjacentVerts(index);
            Point3 thePoint = _poly.GetVertPos(index);
            if (adjacents[0].Count == 2)
            {
                Point3 p1 = _poly.GetVertPos(adjacents[0][0]);
                Point3 p2 = _poly.GetVertPos(adjacents[0][1]);
                d1 = Point3.Dot(p1 - thePoint, p2 - thePoint);
            }
            if (adjacents[1].Count == 2)
            {
                Point3 p1 = _poly.GetVertPos(adjacents[1][0]);
                Point3 p2 = _poly.GetVertPos(adjacents[1][1]);
                d2 = Point3.Dot(p1 - thePoint, p2 - thePoint);
            }

            return (d1 * d1 + d2 * d2);
        }

        /// <summary>
        /// The optimized mesh is read from eO.Poly straight after construction and replaces _poly;
        /// the tolerance is fixed at 0.0001.
        /// </summary>
        public void OptimizeEdgeLength(int maximumIteration)
        {
            EdgeLengthOptimization eO = new EdgeLengthOptimization(poly, maximumIteration, 0.0001f);
            _poly = eO.Poly;
            Message += eO.Message;
        }

        public void OptimizeDirection(int startFace, int startEdge)
        {
            // Same pattern: the mesh produced for the given start face and edge replaces _poly.
            ReOrientFaces _rOF = new ReOrientFaces(poly, startFace, startEdge);
            _poly = _rOF.Poly;
            Message += _rOF.Message;
            
        }

        public void OptimizePlanarity(double maximumError, double penaltyParam, double Wdist, double Wfair, bool keepedges)
        {
            PlanarityOptimization _pO = new PlanarityOptimization(_poly, 
                maximumError, penaltyParam, Wdist, Wfair, keepedges);
            _poly = _pO.Poly;
            Message += _pO.Message;
        }
        
        /// <summary>
        /// The first face of the vertex, 1-based.
        /// </summary>
        public double GetVertFaceIndex(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            return 1 + poly.vertList[safe].Elements1[0];
        }

        public Point3 GetVertPos(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            return _poly.GetVertPos(safe);
        }

        public Point3 GetVertNormalLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            return _poly.GetVertNormal(safe);
        }

        public Point3 GetVertNormalGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            // Global variants return a point rather than a direction: the vertex position offset
            // by w times the vertex normal.
            return _poly.GetVertPos(safe) + (w * _poly.GetVertNormal(safe));
        }

        public Point3 GetVertUTangentLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            return (_poly.GetEdgeVector(_poly.getEdgesUsingVert(safe)[0]).Normalize());
        }
        public Point3 GetVertUTangentGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            Point3 uTan = (_poly.GetEdgeVector(_poly.getEdgesUsingVert(safe)[0]).Normalize());
            return _poly.GetVertPos(safe) + (w * uTan);

        }
        public Point3 GetVertVTangentLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            return (_poly.GetEdgeVector(_poly.getEdgesUsingVert(safe)[1]).Normalize());
        }
        public Point3 GetVertVTangentGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            Point3 Vtan = (_poly.GetEdgeVector(_poly.getEdgesUsingVert(safe)[1]).Normalize());
            return _poly.GetVertPos(safe) + (w * Vtan);

        }
        /// <summary>
        /// Rotation that carries the normal onto the Z axis: axis is normal × Z, angle is
        /// acos(Z·normal) in degrees. Example: normal (1,0,0) gives axis (0,-1,0) and 90°.
        /// Math.Acos returns NaN if the dot product leaves [-1,1], so the normal should be unit
        /// length.
        /// </summary>
        public Quat GetVertRotation(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            Point3 Pos = _poly.GetVertPos(safe);
            Point3 Normal = _poly.GetVertNormal(safe);
            Point3 RotationAxis = Point3.Cross(Normal, Point3.Z_Axis).Normalize();
            double ROtationAngle = Quat.RadToDegree(Math.Acos(Point3.Dot(Point3.Z_Axis, Normal)));
            return new Quat(ROtationAngle, RotationAxis);
        }
        /// <summary>
        /// Next is the other endpoint of the U edge. If an opposite vertex exists in direction 0,
        /// the result is the distance between the midpoints of the two edges, which equals half of
        /// |Next - Opp|: vertex at 0, Next at 2 and Opp at -2 on a line give midpoints 1 and -1,
        /// distance 2. Without one it falls back to the single edge length.
        /// </summary>
        public double GetVertULength(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            int U_EdgeIndex = _poly.getEdgesUsingVert(safe)[0];
            Point3 vertPos = _poly.GetVertPos(safe);
            int otherIndex = IEnumExtension.Except(_poly.getVertsUsingEdge(U_EdgeIndex), safe)[0];
            Point3 Next = _poly.GetVertPos(otherIndex);
            int oppVert = _poly.GetOppositeVertexInEdge(safe, 0);
            if (oppVert >= 0)
            {
                Point3 OppPos = _poly.GetVertPos(oppVert);
                return Point3.Distance(0.5f * (vertPos + Next), 0.5f * (vertPos + OppPos));
            }
            return Point3.Distance(vertPos, Next);
        }

        /// <summary>
        /// Same as GetVertULength but using the second edge and opposite direction 1.
        /// </summary>
        public double GetVertVLength(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            int V_EdgeIndex = _poly.getEdgesUsingVert(safe)[1];
            Point3 vertPos = _poly.GetVertPos(safe);
            int otherIndex = IEnumExtension.Except(_poly.getVertsUsingEdge(V_EdgeIndex), safe)[0];
            Point3 Next = _poly.GetVertPos(otherIndex);
            int oppVert = _poly.GetOppositeVertexInEdge(safe, 1);
            if (oppVert >= 0)
            {
                Point3 OppPos = _poly.GetVertPos(oppVert);
                return Point3.Distance(0.5f * (vertPos + Next), 0.5f * (vertPos + OppPos));
            }
            return Point3.Distance(vertPos , Next);
        }

        /// <summary>
        /// Sums the full area of every face touching the vertex; a vertex with no faces gives 0.
        /// </summary>
        public double GetVertArea(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            int[] theFaces = _poly.getFacesUsingVert(safe);
            double totalArea = 0;
            foreach (int aFace in theFaces)
            {
                totalArea += poly.GetFaceArea(aFace);
            }
            return totalArea;
        }

        /// <summary>
        /// Same summation as GetVertArea, applied to each face's bent amount.
        /// </summary>
        public double GetVertBentAmount(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numVerts);
            int[] theFaces = _poly.getFacesUsingVert(safe);
            double totalBentAmount = 0;
            foreach (int aFace in theFaces)
            {
                totalBentAmount += poly.GetFaceBentAmount(aFace);
            }
            return totalBentAmount;
        }

        /// <summary>
        /// Returned 1-based, as in GetVertFaceIndex.
        /// </summary>
        public double GetEdgeFaceIndex(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return 1 + poly.edgeList[safe].Elements1[0] ;
        }

        /// <summary>
        /// u is passed as the parameter along the edge.
        /// </summary>
        public Point3 GetEdgePos(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return _poly.GetEdgePos(safe, u);
        }

        public Point3 GetEdgeNormalLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return _poly.GetEdgeNormal(safe);
        }

        /// <summary>
        /// Point on the edge at u, offset by w times the edge normal.
        /// </summary>
        public Point3 GetEdgeNormalGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return _poly.GetEdgePos(safe,u) + (w * _poly.GetEdgeNormal(safe));
        }

        public Point3 GetEdgeUTangentLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return (_poly.GetEdgeVector(safe).Normalize());
        }
        /// <summary>
        /// An edge's U tangent is its own normalized direction; the global form anchors it at the
        /// point u along the edge.
        /// </summary>
        public Point3 GetEdgeUTangentGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return _poly.GetEdgePos(safe, u) + (w * _poly.GetEdgeVector(safe).Normalize());

        }
        public Point3 GetEdgeVTangentLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return (_poly.GetEdgeTangent_V(safe));
        }
        public Point3 GetEdgeVTangentGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return _poly.GetEdgePos(safe, u) + (w * _poly.GetEdgeTangent_V(safe));

        }
        public double GetEdgeLength(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            return _poly.GetEdgeLength(safe);
        }
        /// <summary>
        /// Same Z-alignment rotation as GetVertRotation, built from the edge normal.
        /// </summary>
        public Quat GetEdgeRotation(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            Point3 Normal = _poly.GetEdgeNormal(safe);
            Point3 RotationAxis = Point3.Cross(Normal, Point3.Z_Axis).Normalize();
            double ROtationAngle = Quat.RadToDegree(Math.Acos(Point3.Dot(Point3.Z_Axis, Normal)));
            return new Quat(ROtationAngle, RotationAxis);
        }
        /// <summary>
        /// Sums the area of every face returned for this edge.
        /// </summary>
        public double GetEdgeArea(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            
            double totalArea = 0;
            int[] theFaces = poly.getFacesUsingEdge(safe);
            foreach (int aFace in theFaces)
            {
                totalArea += poly.GetFaceArea(aFace);
            }
            return totalArea;
        }
        public double GetEdgeBentAmount(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numEdges);
            double totalBentAmount = 0;

            int[] theFaces = poly.getFacesUsingEdge(safe);
            foreach (int aFace in theFaces)
            {
                totalBentAmount += poly.GetFaceBentAmount(aFace);
            }
            return totalBentAmount;
        }
        /// <summary>
        /// Faces are their own element, so the 1-based index is just the clamped index plus one.
        /// </summary>
        public double GetFaceFaceIndex(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return 1 + safe;
        }
        /// <summary>
        /// u and v give the sampling point on the face for position and the normal variants.
        /// </summary>
        public Point3 GetFacePos(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFacePos(safe, u, v);
        }
        public Point3 GetFaceNormalAtFaceLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceNormal(safe);
        }
        public Point3 GetFaceNormalAtFaceGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFacePos(safe, u , v) + (w * _poly.GetFaceNormal(safe));
        }
        public Point3 GetFaceNormalAtVertexLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceNormalAtVertex(safe, u, v);
        }
        public Point3 GetFaceNormalAtVertexGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFacePos(safe,u, v) + ( w * _poly.GetFaceNormalAtVertex(safe, u, v));
        }
        /// <summary>
        /// The local form is derived from the global one: the point at offset 1 minus the face
        /// position, which leaves the direction vector. The global form passes w through directly.
        /// </summary>
        public Point3 GetFaceNormalAtEdgeLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceNormalAtEdge(safe, u, v, 1f) - _poly.GetFacePos(safe, u, v);
        }
        public Point3 GetFaceNormalAtEdgeGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceNormalAtEdge(safe, u, v, w);
        }

        public Point3 GetFaceUTangentLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceTangent_U(safe);
        }
        /// <summary>
        /// Face tangents are anchored at the face center, not at the (u, v) point used by the face
        /// normal getters.
        /// </summary>
        public Point3 GetFaceUTangentGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceCenter(safe) + (w *  _poly.GetFaceTangent_U(safe));
        }
        public Point3 GetFaceVTangentLocal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceTangent_V(safe);
        }
        public Point3 GetFaceVTangentGlobal(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceCenter(safe) + (w *  _poly.GetFaceTangent_V(safe));

        }
        public double GetFaceLength_V(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceLength_V(safe);
        }
        public double GetFaceLength_U(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return _poly.GetFaceLength_U(safe);
        }
        public double GetFaceArea(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return poly.GetFaceArea(safe);
        }
        public double GetFaceBentAmount(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            return poly.GetFaceBentAmount(safe);
        }
        /// <summary>
        /// Same Z-alignment rotation as GetVertRotation, built from the face normal.
        /// </summary>
        public Quat GetFaceRotation(float index, float count, float u, float v, float w)
        {
            int safe = GetSafeIndex(index, numFaces);
            Point3 Normal = _poly.GetFaceNormal(safe);
            Point3 RotationAxis = Point3.Cross(Normal, Point3.Z_Axis).Normalize();
            double ROtationAngle = Quat.RadToDegree(Math.Acos(Point3.Dot(Point3.Z_Axis, Normal)));
            return new Quat(ROtationAngle, RotationAxis);
        }

        /// <summary>
        /// Element count for the current subObject, so callers can loop over the same elements the
        /// delegates index; any other subObject value gives 3.
        /// </summary>
        public int GetCount()
        {
            switch (_subObject)
            {
                case 1: return numVerts;
                case 2: return numEdges;
                case 3: return numFaces;
            }
            return 3;
        }

        /// <summary>
        /// Throws NullReferenceException if no rebuild has run with action_2 in 1-4.
        /// </summary>
        public Point3 VectorOutPut(float index, float count, float u, float v, float w)
        {
            return _vectorOutPut1D.Invoke(index, count, u, v, w);
        }

        /// <summary>
        /// The double result is narrowed to float here.
        /// </summary>
        public float ScalarOutPut(float index, float count, float u, float v, float w)
        {
            return (float)_scalarOutPut1D.Invoke(index, count, u, v, w);
        }

        /// <summary>
        /// Only assigned after a rebuild with action_2 equal to 5; before that this call throws
        /// NullReferenceException.
        /// </summary>
        public Quat QuatOutPut(float index, float count, float u, float v, float w)
        {
            return _quatOutPut1D.Invoke(index, count, u, v, w);
        }
    }

    /// <summary>
    /// The u and v setters reject negatives and keep the old value, but the constructors write the
    /// fields directly, so negative values passed there are stored.
    /// </summary>
    public class Vertex
    {
        private Point3 _pos = Point3.Zero;
        private Point3 _normal = Point3.Zero;
        private int _u = 0;
        private int _v = 0;
        private int _index = 0;

        public Point3 pos
        {
            get { return _pos; }
            set { _pos = value; }
        }
        public Point3 normal
        {
            get { return _normal; }
            set { _normal = value; }
        }
        public int u
        {
            get { return _u; }
            set { if (value >= 0) { _u = value; } }
        }
        public int v
        {
            get { return _v; }
            set { if (value >= 0) { _v = value; } }
        }
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public Vertex(int U, int V, Point3 p, Point3 n)
        {
            _u = U;
            _v = V;
            pos = p;
            normal = n;
        }
        public Vertex(int index, int U, int V, Point3 p, Point3 n)
        {
            _index = index;
            _u = U;
            _v = V;
            pos = p;
            normal = n;
        }

        /// <summary>
        /// Index, u and v are taken from the source; pos and normal are rebuilt through the Point3
        /// constructor.
        /// </summary>
        public Vertex(Vertex vert)
        {
            _index = vert._index;
            _u = vert.u;
            _v = vert.v;
            pos = new Point3(vert.pos);
            normal = new Point3(vert.normal);
        }

        public Vertex() { }

        /// <summary>
        /// Scales both position and normal and keeps index, u and v, so a weighted sum such as
        /// 0.5*a + 0.5*b yields the midpoint position carrying a's index and u/v.
        /// </summary>
        public static Vertex operator *(double d, Vertex vert)
        {
            return new Vertex(vert.Index, vert.u, vert.v, d * vert.pos, d * vert.normal);
        }

        /// <summary>
        /// Index, u and v come from v1 only; those of v2 are dropped.
        /// </summary>
        public static Vertex operator +(Vertex v1, Vertex v2)
        {
            return new Vertex(v1.Index, v1.u, v1.v,v1.pos + v2.pos, v1.normal + v2.normal);
        }

        /// <summary>
        /// Only the normal is normalized; the position is passed through unchanged.
        /// </summary>
        public Vertex Normalize()
        {
            return new Vertex(_index, _u, _v, pos, normal.Normalize());
        }

    }
}
