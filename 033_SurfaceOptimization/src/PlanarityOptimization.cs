using System;
using System.Collections.Generic;

namespace SurfaceOptimization
{
    internal class PlanarityOptimization
    {
        #region Variables

        /// <summary>
        ///     Total displacement
        /// </summary>
        private double _totalDisplacement = 0;

        private PolyGonMesh _Poly;
        private Surface2D _surf;
        private List<VertexFairness> _fairness;
        private List<double> _dist;
        private double _stepSize;
        private int _iteration;
        public int WorstQuad = 0;
        public int WorstQuadI = 0;
        public int WorstQuadJ = 0;
        /// <summary>
        /// Static so that UpdateArgs can read them in its constructor; every instance shares and
        /// overwrites them, as with _currentUnPlanarity.
        /// </summary>
        private static double _f;
        private static double _fini;

        public string Message = "";

        //parameters
        private int _maximumIteration = 20;
        private double _penaltyParam = 1e2;
        private double _Wdist = 1;
        private double _Wfair = 1;
        private double epsilon = 1e-6;

        public bool keepEdges = false;

        /// <summary>
        ///     Maximum allowed unplanarity
        /// </summary>
        private double _maximumUnPlanarity;

        private static double _currentUnPlanarity;

        /// <summary>
        ///     Maximum error so far
        /// </summary>
        private double _maximumError = 0;

        #endregion

        #region Encapsulation

        public PolyGonMesh Poly
        {
            get { return _Poly; }
            set { _Poly = value; }
        }

        public Surface2D Surf
        {
            get { return _surf; }
            set { _surf = value; }
        }

        #endregion
        #region Events

        public delegate void UpdateHandler(UpdateArgs e);

        public event UpdateHandler Update;

        #endregion

        #region Update Args

        /// <summary>
        ///     Class for passing the update messages while computing the optimization.
        /// </summary>
        public class UpdateArgs : EventArgs
        {
            private double _error = 0;
            private float _percentage;


            public UpdateArgs()
            {
                _error = _currentUnPlanarity;
                // Snapshots the statics when the args are built; for example _f = 50 and _fini =
                // 100 give 50. A mesh that starts with no error is already done.
                _percentage = (float) (_fini == 0 ? 100 : 100*(1 - _f/_fini));
            }

            public float GetError()
            {
                return (float) _error;
            }

            public float GetProgress()
            {
                return _percentage;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="obj">Mesh to be optimized</param>
        /// <param name="maximumError">Maximum allowed unplanarity</param>
        /// <param name="penaltyParam">Initial penalty coefficient</param>
        /// <param name="Wdist">Distance parameter weight</param>
        /// <param name="Wfair">Fairness parameter weight</param>
        /// <param name="edges">Whether edges are constrained</param>
        public PlanarityOptimization(PolyGonMesh obj, double maximumError, double penaltyParam, double Wdist,
            double Wfair, bool edges)
        {
            _Poly = obj;
            _maximumUnPlanarity = maximumError;
            // The coefficient is squared before use, so penaltyParam 10 weights squared face
            // errors by 100.
            _penaltyParam = penaltyParam*penaltyParam;
            _iteration = 0;
            _Wdist = Wdist;
            _Wfair = Wfair;
            keepEdges = edges;
            _stepSize = 1;
            // An empty handler keeps Update non-null, because StopCondition raises it without a
            // null check.
            Update += PlanarityOptimization_Update;
            // The whole optimization runs here, so ClearNormals below acts on the resulting mesh
            // that OptimizePoly stored in _Poly.
            OptimizePoly();
            _Poly.ClearNormals();
        }

        #endregion
        #region Events Actions

        private void PlanarityOptimization_Update(UpdateArgs e)
        {
        }

        #endregion

        #region Optimization Methods

        /// <summary>
        ///     Get the set of quads around a given vertex in the mesh.
        /// </summary>
        /// <param name="obj">Mesh being processed</param>
        /// <param name="vertIndex">Vertex index</param>
        /// <returns>Array of QuadPoly containing all adjacent faces</returns>
        private QuadPoly[] GetQuadsAroundVertex(PolyGonMesh obj, int vertIndex)
        {
            var faces = obj.getFacesUsingVert(vertIndex);
            var quads = new QuadPoly[faces.Length];
            for (var i = 0; i < faces.Length; i++)
            {
                // A QuadPoly built from a face index holds only vertex indices; positions are read
                // later, when Error(obj) calls UpdatePoints.
                quads[i] = new QuadPoly(obj, faces[i]);
            }
            return quads;
        }

        /// <summary>
        ///     Compute total error at a given vertex point.
        /// </summary>
        /// <param name="vert">Vertex index</param>
        /// <param name="obj">Mesh being processed</param>
        /// <param name="quads">Array of QuadPoly</param>
        private double ComputeTotalError(int vert, PolyGonMesh obj, QuadPoly[] quads)
        {
            // Local objective for one vertex: squared angle errors of its faces times the penalty,
            // plus its own fairness drift. The distance term is left out because Grad and Hessian
            // add its derivatives directly.
            double sum = 0;
            foreach (QuadPoly quad in quads)
            {
                var val = quad.Error(obj);
                sum += val*val;
            }
            sum *= _penaltyParam;
            sum += _Wfair*((obj.GetFairness(vert) - _fairness[vert])).GetValue();
            return sum;
        }

        /// <summary>
        ///     Compute total error at the mesh.
        /// </summary>
        /// <param name="obj">Mesh being processed</param>
        /// <returns>Total error value</returns>
        private double ComputeTotalError(PolyGonMesh obj)
        {
            double sum = 0; //error
            double fairnessError = 0; //fairness
            double distanceError = 0; //distance
            // Reset so the scan records this mesh's worst face; the strict comparison keeps the
            // first index on ties.
            _maximumError = 0;
            double val;
            {
                for (var i = 0; i < obj.numFaces; i++)

                {
                    var quad = new QuadPoly(obj, i);
                    val = quad.Error(obj);
                    val *= val;
                    if (_maximumError < val)
                    {
                        _maximumError = val;
                        WorstQuad = i;
                    }
                    sum += val;
                }
            }
            for (var i = 0; i < obj.numVerts; i++)
            {
                distanceError += _dist[i]*_dist[i];
                fairnessError += (obj.GetFairness(i) - _fairness[i]).GetValue();
            }
            return sum*_penaltyParam + distanceError*_Wdist + fairnessError*_Wfair;
        }

        /// <summary>
        ///     Compute total error for a Surface2D.
        /// </summary>
        /// <param name="obj">Mesh being processed</param>
        /// <returns>Total error value</returns>
        private double ComputeTotalError(Surface2D obj)
        {
            double sum = 0; //error
            double fairnessError = 0; //fairness
            double distanceError = 0; //distance
            _maximumError = 0;
            double val;
            {
                for (var i = 0; i < obj.USize; i++)
                {
                    for (var j = 0; j < obj.VSize; j++)
                    {
                        // Grid index runs along U first; with USize 4, i = 2 and j = 1 give index
                        // 6.
                        var ind = j*obj.USize + i;
                        var quad = _surf.GetQuadOfVertex(i, j);
                        if (quad != null)
                        {
                            val = quad.Error();
                            val *= val;
                            if (_maximumError < val)
                            {
                                _maximumError = val;
                                WorstQuadI = i;
                                WorstQuadJ = j;
                            }
                            sum += val;
                        }
                        distanceError += _dist[ind]*_dist[ind];
                        fairnessError += (obj.GetFairness(i, j) - _fairness[ind]).GetValue();
                    }
                }
            }
            return sum*_penaltyParam + distanceError*_Wdist + fairnessError*_Wfair;
        }

        /// <summary>
        ///     Gradient estimation by perturbing the vertex slightly.
        /// </summary>
        /// <param name="obj">Mesh being processed</param>
        /// <param name="vert">Vertex index</param>
        /// <param name="quads">QuadPoly belonging to this mesh</param>
        /// <param name="originalPoint">Original vertex position</param>
        /// <param name="f0">Total error on original position</param>
        /// <param name="x">Variable to be optimized</param>
        /// <returns>Gradient</returns>
        private double Grad(PolyGonMesh obj, int vert, QuadPoly[] quads, Point3 originalPoint, double f0, double x)
        {
            // Forward difference: f0 must be the local error at offset x along the normal of
            // _Poly. The vertex is left displaced, so the caller restores it.
            var point = originalPoint + (x + epsilon)*_Poly.GetVertNormal(vert);
            obj.SetPoint(vert, point);

            double f = ComputeTotalError(vert, obj, quads);
            // 2*_Wdist*x is the derivative of the distance term _Wdist*x*x, which the local error
            // omits.
            return 2*_Wdist*x + (f - f0)/(epsilon);
        }

        /// <summary>
        ///     Hessian estimation by perturbing the vertex slightly using a modified Newton's method.
        /// </summary>
        /// <param name="obj">Mesh being processed</param>
        /// <param name="vert">Vertex index</param>
        /// <param name="quads">QuadPoly belonging to this mesh</param>
        /// <param name="originalPoint">Original vertex position</param>
        /// <param name="g0">Gradient on original position</param>
        /// <param name="x">Variable to be optimized</param>
        /// <returns>Hessian</returns>
        private double Hessian(PolyGonMesh obj, int vert, QuadPoly[] quads, Point3 originalPoint, double g0, double x)
        {
            var point = originalPoint + (x + epsilon)*_Poly.GetVertNormal(vert);
            // Puts the vertex at x + epsilon so the error passed to Grad matches that offset; Grad
            // then moves it to x + 2*epsilon.
            obj.SetPoint(vert, point);

            double g = Grad(obj, vert, quads, originalPoint, ComputeTotalError(vert, obj, quads), x + epsilon);
            return 2*_Wdist + (g - g0)/(epsilon);
        }

        /// <summary>
        ///     Minimize at vertex using a modified Newton's descent. Also stores the optimum value
        ///     in another mesh.
        /// </summary>
        /// <param name="optimized">Mesh in which changes are applied</param>
        /// <param name="obj">Mesh being processed</param>
        /// <param name="vert">Vertex index</param>
        private void MinimizeAtVertex(PolyGonMesh optimized, PolyGonMesh obj, int vert)
        {
            double snew, sold;
            double f0;
            var p0 = obj.GetVertPos(vert); //Current position
            var N = _Poly.GetVertNormal(vert); //Normal
            // Offsets are measured from the position in _Poly, which stays the input mesh until
            // OptimizePoly finishes, and along that mesh's normal.
            Point3 originalPoint = _Poly.GetVertPos(vert); //Original position
            var quads = GetQuadsAroundVertex(obj, vert); //Set of quads around vertex

            var x = _dist[vert]; //Current distance
            var g0 = x*x;
            sold = g0;
            f0 = ComputeTotalError(vert, obj, quads); //Current planarity
            snew = sold + f0;
            var g = Grad(obj, vert, quads, originalPoint, f0, x); //Computing gradient
            var H = Hessian(obj, vert, quads, originalPoint, g, x); //Computing Hessian
            // Newton step on the signed offset x, scaled by the step size that OptimizePoly halves
            // after each rejected pass.
            var dx = _stepSize*g/H; //Step size
            if (System.Math.Abs(g) > epsilon)
            {
                x -= dx;
                _totalDisplacement += Math.Abs(dx);
                // Written at once even though the pass may be rejected; OptimizePoly then restores
                // _dist from its backup.
                _dist[vert] = x;
                var newpoint = originalPoint + x*N;
                optimized.SetPoint(vert, newpoint);
            }
            // Restoring the vertex means every vertex in a pass is evaluated against the same
            // unmodified obj.
            obj.SetPoint(vert, p0); //No change in mesh
        }

        /// <summary>
        ///     Evaluate mesh error and choose best new point for every vertex.
        /// </summary>
        /// <param name="obj">Mesh being processed</param>
        /// <returns>Modified mesh</returns>
        private PolyGonMesh EvaluatePoly(PolyGonMesh obj)
        {
            // Reads come from obj and writes go to this copy, so moves within one pass do not
            // affect each other.
            var optimized = new PolyGonMesh(obj);
            _totalDisplacement = 0;
            for (var j = 0; j < obj.numVerts; j++)
            {
                // With keepEdges set, only vertices used by more than three faces move; any vertex
                // with three or fewer faces stays fixed.
                var faces = obj.getFacesUsingVert(j);
                //Optimize non-edge vertices always and edge vertices when they're not constrained!
                if (!keepEdges || faces.Length > 3)
                {
                    MinimizeAtVertex(optimized, obj, j);
                }
            }

            return optimized;
        }

        /// <summary>
        ///     Stop condition.
        /// </summary>
        /// <param name="obj">Current polygon mesh</param>
        private bool StopCondition(PolyGonMesh obj)
        {
            // WorstQuad comes from the latest ComputeTotalError call, which may have been on a
            // rejected candidate; that face index is measured here on the kept mesh.
            var quad = new QuadPoly(obj, WorstQuad);
            // Required because a QuadPoly built from a face index has no positions until
            // UpdatePoints.
            quad.UpdatePoints(obj);
            _currentUnPlanarity = quad.Unplanarity();
            Update(new UpdateArgs());
            // True means keep iterating. The worst face is chosen by angle error, but this test
            // uses Unplanarity.
            return _maximumUnPlanarity < _currentUnPlanarity;
        }

        /// <summary>
        ///     Optimize PolyGon! :)
        /// </summary>
        public void OptimizePoly()
        {
            // Offsets start at zero, and the input mesh's fairness becomes the fixed reference for
            // measuring drift.
            _dist = new List<double>();
            _fairness = new List<VertexFairness>();
            for (var i = 0; i < _Poly.numVerts; i++)
            {
                _dist.Add(0);
                _fairness.Add(_Poly.GetFairness(i));
            }

            _fini = _f = ComputeTotalError(_Poly); //Initial mesh! Contains all error calculations.
            double min = _f;
            var obj = new PolyGonMesh(_Poly); //Current mesh
            // The threshold scales with vertex count; 1000 vertices give 1e-3.
            var epsilonTotal = _Poly.numVerts*epsilon; //Epsilon total!
            _totalDisplacement = epsilonTotal + 1;
            while (_totalDisplacement > epsilonTotal && StopCondition(obj))
            {
                _iteration++;
                var oldDist = new List<double>(_dist); //Backup for each new iteration
                var newmesh = EvaluatePoly(obj); //Find new mesh! :)
                // _f keeps the latest candidate's error even when it is rejected, so progress
                // reports follow candidates rather than the best mesh.
                _f = ComputeTotalError(newmesh); //Find total error and keep min!
                // Only a strict decrease is accepted; otherwise offsets roll back and the step
                // halves, never growing again. A rejected pass still sets _totalDisplacement.
                if (_f < min)
                {
                    min = _f;
                    obj = newmesh;
                }
                else
                {
                    _dist = oldDist; //Keep backup
                    _stepSize *= 0.5;
                }
            }

            // The best mesh found, or a copy of the input if no pass improved the error.
            _Poly = obj;
        }

        #endregion
    }
}
