/*
 * Evens out edge lengths on either a cloned polygon mesh or a grid surface by repeated relaxation,
 * which runs inside the constructor. The first pass splits the shape into polylines and fills a
 * shared knots array with one Knot per vertex. On a mesh the polylines are chains of edges; on a
 * grid they are its rows and columns. In each pass every polyline is handed that array, and each
 * knot's vertex then moves by half its displacement. Later passes zero the displacements and
 * refresh the polylines from the moved positions. After at most maximumIteration passes the
 * normals are cleared (mesh) or recomputed (grid).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SurfaceOptimization
{
    public class EdgeLengthOptimization
    {
        /// <summary>
        /// Indexed by mesh vertex, or by j * USize + i on a grid; the polylines receive it by ref
        /// and the optimize loops read each knot's displacement afterwards.
        /// </summary>
        public Knot[] knots;
        public List<PolyLine> polyLines;
        /// <summary>
        /// Edges not yet placed on a polyline; edges leave as they are consumed, so polyline
        /// collection ends when this list is empty.
        /// </summary>
        List<int> _edges;
        Surface2D _surf2D;
        PolyGonMesh _poly;
        int _iteration;
        float _epsilon;
        int _maximumIteration;
        private string _message;

        public string Message
        {
            get { return _message; }
        }

        public PolyGonMesh Poly
        {
            get { return _poly; }
            set { _poly = value; }
        }

        public Surface2D Surf2d
        {
            get { return _surf2D; }
            set { _surf2D = value; }
        }

        public EdgeLengthOptimization(PolyGonMesh poly, int maximumIteration, float epsilon)
        {
            _maximumIteration = maximumIteration;
            _epsilon = epsilon;
            _poly = poly.Clone();
            _message = "";
            OptimizePoly();
        }

        public EdgeLengthOptimization(Surface2D surf2d, int maximumIteration, float epsilon)
        {
            _maximumIteration = maximumIteration;
            _epsilon = epsilon;
            _surf2D = surf2d;
            _message = "";
            OptimizeSurf2D();
        }

        int GetEndVert(int edgeIndex, int vertIndex)
        {
            // Other end of the edge: the edge's vertices minus vertIndex, taking the first one
            // left.
            return _poly.getVertsUsingEdge(edgeIndex).Except(vertIndex)[0];
        }

        
        /// <summary>
        /// Packs the continuation as x = next edge, y = its far vertex, or gives null when
        /// GetNextEdgeInLoop returns no candidate or more than one, so a walk stops at an end or at
        /// an ambiguous vertex.
        /// </summary>
        Point2 FindNextEdge(int edgeIndex, int vertIndex)
        {
            var nextEdge = _poly.GetNextEdgeInLoop(edgeIndex, vertIndex);
            if (nextEdge.Count == 0)
            {
                return null;
            }
            else if (nextEdge.Count == 1)
            {
                //return next edge index and its end vertex index
                var tempEdge = nextEdge[0];
                var tempVert = GetEndVert(tempEdge, vertIndex);
                return new Point2(tempEdge, tempVert);
            }
            else
            {
                return null;
            }
        }

        //Create one side of polyline
        PolyLine MakePolyLineOnOneSide(int edgeIndex, int vertIndex)
        {
            // Walks away from vertIndex along edges still in _edges, adding a knot per vertex
            // reached and removing each accepted edge so no edge lands on two polylines; it stops
            // at a dead end, an ambiguous vertex or an already used edge.
            var polyLine = new PolyLine();
            var firstKnot = new Knot(vertIndex, _poly.GetVertPos(vertIndex));
            polyLine.AddPoint(firstKnot);
            // A vertex reached again by a later polyline overwrites this entry, so knots holds the
            // most recently created Knot for each vertex.
            knots[vertIndex] = firstKnot;
            do
            {
                Point2 nextEdge = FindNextEdge(edgeIndex, vertIndex);
                if (nextEdge != null)
                {
                    edgeIndex = (int)nextEdge.x;
                    vertIndex = (int)nextEdge.y;

                    if (_edges.Contains(edgeIndex))
                    {
                        var nextKnot = new Knot(vertIndex, _poly.GetVertPos(vertIndex));
                        polyLine.AddPoint(nextKnot);
                        knots[vertIndex] = nextKnot;
                        _edges.Remove(edgeIndex);
                    }
                    else edgeIndex = -1;
                }
                else
                {
                    edgeIndex = -1;
                }
            } while (edgeIndex != -1);
            return polyLine;
        }

        void CreatePolyLine(int edgeIndex)
        {
            int es = edgeIndex;
            // The line grows from both ends of the seed edge, first from its vertex 0, then from
            // its vertex 1.
            int vs = _poly.edgeList[es].Elements2[0];

            // Removed before walking so a closed ring stops when it comes back to this edge
            // instead of adding it again.
            _edges.Remove(edgeIndex);

            PolyLine polyLine_1 = MakePolyLineOnOneSide(es, vs);//collecting vertices of one side of polyline

            vs = _poly.edgeList[es].Elements2[1];

            PolyLine polyLine_2 = MakePolyLineOnOneSide(es, vs);//collecting vertices of another side of polyline
            // Reversing the vertex-1 side and appending the vertex-0 side gives one ordered line:
            // far end, …, v1, v0, …, other far end.
            polyLine_2.Reverse();
            polyLine_2.Join(polyLine_1);
            polyLine_2.UpdateLenght();
            polyLines.Add(polyLine_2);

        }

        void CollectPolyLinesInPolyObject()
        {
            // Each CreatePolyLine removes at least its seed edge, so the list shrinks on every
            // pass and the loop ends.
            while (_edges.Count > 0)
            {
                int edge = _edges[0];
                CreatePolyLine(edge);
            }
        }

        void CollectPolyLinesInSurf2D()
        {
            int knotIndex = 0;
            //For U direction
            for (int i = 0; i < _surf2D.USize; i++)
            {
                // One polyline per i, running along j; only these U-direction knots are stored in
                // knots.
                PolyLine polyLine = new PolyLine();
                for (int j = 0; j < _surf2D.VSize; j++)
                {
                    // Row-major index: with USize 4, grid point (i 1, j 2) gets 2 * 4 + 1 = 9.
                    knotIndex = j * _surf2D.USize + i;
                    Knot knotOnPolyLine = new Knot(knotIndex, _surf2D.GetVertPos(i, j));
                    knots[knotIndex] = knotOnPolyLine;
                    polyLine.AddPoint(knotOnPolyLine);
                }
                polyLine.UpdateLenght();
                polyLines.Add(polyLine);
            }
            knotIndex = 0;
            //for V direction
            for (int j = 0; j < _surf2D.VSize; j++)
            {
                PolyLine polyLine = new PolyLine();
                for (int i = 0; i < _surf2D.USize; i++)
                {
                    knotIndex = j * _surf2D.USize + i;
                    // These V-direction knots are separate objects kept only in their polylines;
                    // they are not written into knots.
                    Knot knotOnPolyLine = new Knot(knotIndex, _surf2D.GetVertPos(i, j));
                    polyLine.AddPoint(knotOnPolyLine);
                }
                polyLine.UpdateLenght();
                polyLines.Add(polyLine);
            }
        }

        void RefreshPolyLinesInPolyObject()
        {
            foreach (var pl in polyLines)
            {
                pl.Refresh(_poly);
            }
        }

        void RefreshPolyLinesInSurf2D()
        {
            foreach (var pl in polyLines)
            {
                pl.Refresh(_surf2D);
            }
        }

        void OptimizePolyLines()
        {
            foreach (var pl in polyLines)
            {
                // Every polyline gets the same shared array; knot displacements are read only
                // after all polylines have run.
                pl.CalculateDisplacments(ref knots);
            }
        }

        void OptimizePoly()
        {
            _iteration = 0;
            // With a maximumIteration of zero or less no pass runs, but the normals are still
            // cleared after the loop.
            while (_iteration < _maximumIteration)
            {
                _iteration++;
                //collecting PolyLines
                if (_iteration == 1)
                {
                    // Indexed by vertex; a vertex that lies on no edge leaves a null entry here, which the
                    // loops below skip.
                    knots = new Knot[_poly.numVerts];
                    _edges = new List<int>();
                    for (int i = 0; i < _poly.numEdges; i++) _edges.Add(i);
                    polyLines = new List<PolyLine>();
                    CollectPolyLinesInPolyObject();
                }
                else
                {
                    // Displacements are zeroed each later pass so one pass's step does not carry
                    // into the next; the polylines are then refreshed from the moved vertices.
                    foreach (var k in knots)
                    {
                        if (k == null) continue;
                        k.displacement = Point3.Zero;
                    }
                    RefreshPolyLinesInPolyObject();
                }

                OptimizePolyLines();
                foreach (var k in knots)
                {
                    if (k == null) continue;
                    var i = k.Index;
                    // Moves by half the computed displacement: a displacement of (2, 0, 0) shifts
                    // the vertex by (1, 0, 0).
                    _poly.SetPoint(i, _poly.GetVertPos(i) + .5 * k.displacement);
                }
            }
            // Vertex positions have changed, so stored normals are cleared.
            _poly.ClearNormals();
        }

        void OptimizeSurf2D()
        {
            _iteration = 0;
            while (_iteration < _maximumIteration)
            {
                _iteration++;
                //collecting PolyLines
                if (_iteration == 1)
                {
                    // The U loop fills every slot from 0 to USize * VSize - 1, so the grid loops
                    // below need no null check.
                    knots = new Knot[_surf2D.USize * _surf2D.VSize];
                    polyLines = new List<PolyLine>();
                    CollectPolyLinesInSurf2D();
                }
                else
                {
                    foreach (var k in knots)
                    {
                        k.displacement = Point3.Zero;
                    }
                    RefreshPolyLinesInSurf2D();
                }

                OptimizePolyLines();

                foreach (var k in knots)
                {
                    // Index back to grid coordinates: with USize 3, index 7 gives i = 7 % 3 = 1
                    // and j = 7 / 3 = 2.
                    var i = k.Index % _surf2D.USize;
                    var j = k.Index / _surf2D.USize;

                    // The new position is the knot's Pos plus half its displacement, written with
                    // a zero normal; normals are recomputed once after the last pass.
                    _surf2D.SetVertex(i, j, k.Pos + .5 * k.displacement, Point3.Zero);
                }

            }
            _surf2D.UpdateNormals();
        }
    }
}
