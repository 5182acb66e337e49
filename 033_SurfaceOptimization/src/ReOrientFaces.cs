/*
 * Rebuilds a polygon mesh by writing its faces into a new mesh during a traversal that starts at a
 * chosen face and one of its edges. Each face is written by walking round it from an incoming edge
 * and vertex, copying edges, vertices and positions into output slots counted from a turn value.
 * From each frontier face the traversal takes the first unvisited neighbour and runs a strip
 * across opposite edges of quads. The frontier, the visited faces that still touch unvisited ones,
 * is recomputed after every round until it is empty. A start index out of range makes the input
 * itself the result and appends a message.
 */
using System.Collections.Generic;
using System.Linq;

namespace SurfaceOptimization
{
    public class ReOrientFaces
    {
        PolyGonMesh _input;
        PolyGonMesh _output;
        /// <summary>
        /// Frontier: visited faces that still share an edge with an unvisited face; strips are
        /// grown from these.
        /// </summary>
        private List<int> generation;
        /// <summary>
        /// Visited faces; a face is added when it is entered, and faces in this list are never
        /// chosen again.
        /// </summary>
        private List<int> _faces;
        private string _message;

        public string Message
        {
            get { return _message; }
        }

        public PolyGonMesh Poly
        {
            get { return _output; }
            set { _input = value; }
        }

        /// <summary>
        /// Next slot with wrap-around: for a four-sided face, 3 goes to 0.
        /// </summary>
        int GetNextVertIndex(int i, int numVerts)
        {
            if (i < numVerts - 1) return i + 1;
            else return 0;
        }

        /// <summary>
        /// Opposite slot of a quad (0 with 2, 1 with 3); any other value is returned unchanged.
        /// </summary>
        int OutGoingEdgeNo(int incomingEdgeNo)
        {
            switch (incomingEdgeNo)
            {
                case 0:
                    return 2;
                case 1:
                    return 3;
                case 2:
                    return 0;
                case 3:
                    return 1;
                default:
                    return incomingEdgeNo;
            }
        }

        //Making a new generation for a face
        private int MakeNewGen(int faceIndex, int incomingEdge, int incomingVert, out int outgoingEdge, out int outgoingVert, int turn)
        {
            outgoingVert = -1;
            outgoingEdge = -1;
            var faceSize = _input.polyList[faceIndex].Elements2.Count;

            var f = 0;
            var inEdge = incomingEdge;
            var inVert = incomingVert;
            int face = -1;
            // Takes faceSize steps round the face; each step writes the current edge and its two
            // ends at slot turn and the slot after it, then moves on to this face's other edge at
            // the far vertex.
            while (f < faceSize)
            {
                var outVert = _input.getVertsUsingEdge(inEdge).Except(inVert)[0];
                _output.SetFace(faceIndex, inEdge, inVert, turn, turn);
                _output.SetFace(faceIndex, inEdge, outVert, turn, GetNextVertIndex(turn, faceSize));
                _output.SetPoint(inVert, _input.GetVertPos(inVert));

                // The first edge that belongs to this face, touches outVert and is not inEdge.
                var outEdge = _input.getEdgesUsingVert(outVert).Intersect(_input.getEdgesUsingFace(faceIndex)).Except(inEdge)[0];
                //Making up next generation
                if (f == 2 && faceSize > 3)
                {
                    // At step 2 of a face with more than three sides, inEdge is the edge opposite
                    // the incoming one on a quad; an unvisited face across it becomes the strip's
                    // next face, entered through that edge from outVert, while triangles never
                    // continue a strip.
                    var nextGen = _input.getFacesUsingEdge(inEdge).Except(faceIndex);
                    if (nextGen.Count > 0)
                    {
                        var newFace = nextGen[0];
                        if (!_faces.Contains(newFace))
                        {
                            outgoingVert = outVert;
                            outgoingEdge = inEdge;
                            face = newFace;
                        }
                    }
                }
                inEdge = outEdge;
                inVert = outVert;
                turn = GetNextVertIndex(turn, faceSize);
                f++;
            }
            // -1 when no next face was found, which ends the strip in CreateNextGroup.
            return face;
        }


        //Finding an adjacent face which has not visited yet, and setting properties of next face
        private int FindNextEdge(int faceIndex, out int outgoingEdge, out int outgoingVert, out int turn)
        {
            turn = -1;
            outgoingEdge = -1;
            outgoingVert = -1;
            // Reads the output face, so faceIndex must already have been written; edges are
            // scanned in slot order and the first with an unvisited adjacent face wins.
            var edges = _output.polyList[faceIndex].Elements1;
            var edgesSize = edges.Count;
            var e = 0;
            var nextFace = -1;
            do
            {
                var ed = edges[e];
                var faces = _input.getFacesUsingEdge(ed);
                var facesList = faces.Except(_faces).ToList();
                if (facesList.Count > 0)
                {
                    nextFace = facesList[0];
                    outgoingEdge = ed;
                    // The new face starts at the opposite slot and from the vertex in slot e + 1:
                    // e = 3 gives turn 1 and the vertex in slot 0.
                    turn = OutGoingEdgeNo(e);
                    outgoingVert = _output.polyList[faceIndex].Elements2[GetNextVertIndex(e, edgesSize)];
                }
                e++;
            } while ((e < edgesSize) && (nextFace == -1));
            return nextFace;
        }

        //creating one branch of faces
        private void CreateNextGroup(int faceIndex)
        {
            int incomingEdge;
            int incomingVert;
            int turn;
            var nextFace = FindNextEdge(faceIndex, out incomingEdge, out incomingVert, out turn);
            while (nextFace != -1)//making new face until no next face is found
            {
                // Marked visited before it is written, so MakeNewGen cannot pick it again; every
                // face of one strip gets the same turn value.
                _faces.Add(nextFace);
                nextFace = MakeNewGen(nextFace, incomingEdge, incomingVert, out incomingEdge, out incomingVert, turn);
            }
        }

        //create next generation from previous generation
        private void CreateNextGeneration()
        {
            // Each frontier face starts at most one strip per round.
            foreach (var faceIndex in generation)
            {
                CreateNextGroup(faceIndex);
            }
        }

        //check closeness and updating generation
        private bool RemoveClosedFaces()
        {
            // Finds the edges shared by a visited and an unvisited face, then keeps the visited
            // faces on those edges as the new frontier.
            var edges = _input.getEdgesUsingFace(_faces);
            var facesAtBoundary = _input.getFacesUsingEdge(edges);
            var facesAtBoundaryNotVisitedYet = facesAtBoundary.Except(_faces);
            var edgesAtBoundaryNotVisitedYet = _input.getEdgesUsingFace(facesAtBoundaryNotVisitedYet);
            var edgesAtBoundaryVisited = _input.getEdgesUsingFace(_faces);



            var commonEdges = edgesAtBoundaryNotVisitedYet.Intersect(edgesAtBoundaryVisited);
            var facesUsingCommonEdges = _input.getFacesUsingEdge(commonEdges);
            generation = facesUsingCommonEdges.Intersect(_faces);

            // False once no visited face borders an unvisited one; faces not connected to the
            // start face through edges are never written by this traversal.
            return generation.Count > 0;
        }

        //make generation until not closed
        private void UpdateGeneration()
        {
            // Runs at least once, since the frontier first holds only the start face.
            do
            {
                CreateNextGeneration();
            } while (RemoveClosedFaces());
        }

        public ReOrientFaces(PolyGonMesh poly, int startFace, int startEdge)
        {
            _input = poly;
            // Empty mesh with the input's face, edge and vertex counts, filled face by face by the
            // traversal.
            _output = new PolyGonMesh(poly.numFaces, poly.numEdges, poly.numVerts);
            _output.faceNormals = _input.faceNormals;
            _faces = new List<int>();
            generation = new List<int>();
            if (startFace >= 0 &&
                startFace < _input.polyList.Count)
            {
                generation.Add(startFace);
                var outgoingEdges = _input.polyList[startFace].Elements1;
                if (startEdge >= 0 && startEdge < outgoingEdges.Count)
                {
                    // startEdge is a slot in the face's edge list and is turned into a mesh edge
                    // index here; the walk starts at that edge's vertex 0 with turn 0.
                    startEdge = outgoingEdges[startEdge];
                    var startVert = _input.edgeList[startEdge].Elements2[0];
                    int outgoingEdge, outgoingVert;
                    MakeNewGen(startFace, startEdge, startVert, out outgoingEdge, out outgoingVert, 0);
                    _faces.Add(startFace);
                    UpdateGeneration();
                }
                else
                {
                    // On a bad start index the result is the input mesh itself, and Message says
                    // why.
                    _output = _input;
                    _message += "The index of start edge is out of range!\n";
                }
            }
            else
            {
                _output = _input;
                _message += "The index of start face is out of range!\n";
            }
        }
    }
}
