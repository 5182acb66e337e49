/*
 * Treats a quad grid of vertices as a smooth surface and samples it at fractional grid
 * coordinates, using Lagrange interpolation over a small window of nearby vertices. Sampling by
 * sample index first maps indices to grid coordinates through a grid delegate, which spaces
 * samples by count or by arc length. A warp delegate then wraps, passes or clamps the result
 * before interpolation. The grid is loaded from a PolyGonMesh through UpdateSurface or copied from
 * another Surface2D. CheckDivisionRules, reached through SetSpacing or the Fixed* setters, must
 * run before index sampling because it assigns the grid delegate; in arc-length mode it also
 * builds the belts and polylines that sampling reads. Action_1, Action_2 and Global choose the
 * functions behind ScalarOutPut and VectorOutPut, and the optimizers swap in an optimized grid and
 * rebuild the derived state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SurfaceOptimization
{
    /// <summary>
    /// A class which implements a method to interpolate, extrapolate, resample,
    /// reconstruct and transform surfaces with quad topology.
    /// </summary>
    public class Surface2D
    {
        #region Variables
        /// <summary>
        /// Grid of vertices indexed [u][v]: the outer list holds USize columns along U and each
        /// inner list holds VSize vertices along V. Every interpolation window, neighbour lookup
        /// and belt reads it in that order.
        /// </summary>
        public List<List<Vertex>> vertexList;
        public int USize;
        public int VSize;

        /// <summary>
        /// Maps a sample's index and count in each direction, plus fractional offsets u and v, to
        /// fractional grid coordinates ratio1 (along U) and ratio2 (along V). CheckDivisionRules
        /// assigns FixedCount or FixedDistance.
        /// </summary>
        private delegate void surface_grid(float index1, float count1, float index2, float count2, float u, float v, out double ratio1, out double ratio2);
        /// <summary>
        /// Converts a sample location along one direction to a fractional grid coordinate. Only the
        /// arc-length variant, FixedDistance2D, reads the length and belt arguments.
        /// </summary>
        private delegate double surface_ratio(double location, float vertexCount, float arrayCount, double length, PolyLine belt);
        /// <summary>
        /// Brings a grid coordinate that may lie outside 0..total-1 back onto the grid (WarpFunc),
        /// leaves it unchanged (NoWarpFunc) or clamps it (TrimFunc).
        /// </summary>
        private delegate double surface_warp(double x, float total);
        /// <summary>
        /// Shift in sample units applied before spacing samples. A value of 0.5 (centre mode) puts
        /// samples in the middle of patches; 0 (edge mode) puts them on patch corners.
        /// </summary>
        private float _patchOffset = 0.0f;

        private int _count_u = 0;
        private int _count_v = 0;

        /// <summary>
        /// _belt_U runs along V at U = BeltPosition_U and _belt_V runs along U at V =
        /// BeltPosition_V. Their lengths give the fixed-length sample counts, and their arc-length
        /// parameterisation feeds FixedDistance2D.
        /// </summary>
        private PolyLine _belt_U;
        private PolyLine _belt_V;
        /// <summary>
        /// In arc-length mode, holds one polyline per belt division, each crossing the surface in
        /// the direction spaced by length. UpdatePolyLines fills it.
        /// </summary>
        public List<PolyLine> _polyLines;
        /// <summary>
        /// Fractional grid coordinates, in ascending order, where the belt was divided;
        /// _polyLines[i] is built from _divisions[i] in UpdatePolyLines.
        /// </summary>
        private List<double> _divisions;

        /// <summary>
        /// Sum of the lengths of all polylines in _polyLines. GetCounts divides it by spacing and
        /// row count to estimate the number of samples per row.
        /// </summary>
        private double _totalLength;
        /// <summary>
        /// Total knot count over all polylines; its running values are stored in _lengths.
        /// </summary>
        private int _totalCount;
        /// <summary>
        /// Length of the longest polyline, reported by MaximumSurfaceLength.
        /// </summary>
        private double _maximumLength = 0.0;

        /// <summary>
        /// Per-direction ratio methods chosen by CheckDivisionRules: arc length for a fixed-length
        /// direction, otherwise even centre or edge spacing.
        /// </summary>
        private surface_ratio _surfaceRatio_U;
        private surface_ratio _surfaceRatio_V;

        /// <summary>
        /// Warp functions chosen by the WarpU and WarpV setters; index sampling calls them, so they
        /// must be assigned before sampling.
        /// </summary>
        private surface_warp _warpUFunc;
        private surface_warp _warpVFunc;

        private delegate double outPutScalar2D(float index1, float count1, float index2, float count2, float u, float v, float w);
        private delegate Point3 outPutVector2D(float index1, float count1, float index2, float count2, float u, float v, float w);

        /// <summary>
        /// Output functions chosen by UpdateOutPutFunction; VectorOutPut and ScalarOutPut call
        /// straight through them.
        /// </summary>
        private outPutVector2D _vectorOutPut2D;
        private outPutScalar2D _scalarOutPut2D;

        private surface_grid _surfaceGrid;
        private PolyGonMesh _poly = null;
        /// <summary>
        /// Interpolation degrees along U and V. A degree of 1 or less interpolates linearly between
        /// two vertices, and CheckInterpolation lowers each to at most floor((size - 1) / 2).
        /// </summary>
        private int _interpolationU;
        private int _interpolationV;
        private int _action_1;
        private int _action_2;
        private int _global;
        private int _warpU;
        private int _warpV;
        /// <summary>
        /// 1 selects centre sampling and 2 selects edge sampling; see the centerOrEdge property.
        /// </summary>
        private int _centerOrEdge;
        private bool _fixedLength_U;
        private bool _fixedLength_V;
        private bool _fixedNumber_U;
        private bool _fixedNumber_V;
        /// <summary>
        /// Direction sampled by arc length in arc-length mode: 1 for U, 2 for V. It is set only
        /// when exactly one direction lacks a fixed number.
        /// </summary>
        private int _uv;
        private float _ulength;
        private float _vlength;
        private float _beltPosition_U;
        private float _beltPosition_V;
        /// <summary>
        /// Running totals of knot counts over _polyLines; for example, polylines with 4, 5 and 3
        /// knots give [4, 9, 12]. FixedDistance searches it to find which polyline a flat sample
        /// number falls on.
        /// </summary>
        private List<int> _lengths;
        /// <summary>
        /// Collects warnings from the degree check, the division rules, the mesh and the
        /// optimizers. UpdateSurface and CheckDivisionRules clear it before adding new ones.
        /// </summary>
        public string Message = "";

        #endregion Variables

        #region Properties – sets and gets
        /// <summary>
        /// Assigning null is ignored. Any other mesh regenerates the vertex grid at once through
        /// UpdateSurface.
        /// </summary>
        public PolyGonMesh Poly
        {
            get { return _poly; }
            set
            {
                if (value != null)
                {
                    _poly = value;
                    UpdateSurface();
                }
            }
        }

        /// <summary>
        /// Only 1 (wrap), 2 (no warp) and 3 (clamp) are accepted. Any other value changes nothing,
        /// so the warp function stays as it was, which is null on a fresh instance.
        /// </summary>
        public int WarpU
        {
            get { return _warpU; }
            set
            {
                if (value > 0 && value < 4)
                {
                    _warpU = value;
                    switch (value)
                    {
                        case 1:
                            _warpUFunc = WarpFunc;
                            break;

                        case 2:
                            _warpUFunc = NoWarpFunc;
                            break;

                        case 3:
                            _warpUFunc = TrimFunc;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as WarpU, applied to the V direction.
        /// </summary>
        public int WarpV
        {
            get { return _warpV; }
            set
            {
                if (value > 0 && value < 4)
                {
                    _warpV = value;
                    switch (value)
                    {
                        case 1:
                            _warpVFunc = WarpFunc;
                            break;

                        case 2:
                            _warpVFunc = NoWarpFunc;
                            break;

                        case 3:
                            _warpVFunc = TrimFunc;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only 1 (centre) or 2 (edge). The offset takes effect at once in arc-length and
        /// fixed-number subdivision, but the even-spacing ratio method is only re-chosen the next
        /// time CheckDivisionRules runs.
        /// </summary>
        public int centerOrEdge
        {
            get { return _centerOrEdge; }
            set
            {
                if (value > 0 && value < 3)
                {
                    _centerOrEdge = value;
                    if (value == 1)
                    {
                        _patchOffset = 0.5f;
                    }
                    else
                    {
                        _patchOffset = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Each of Global, Action_1 and Action_2 re-selects the output functions immediately;
        /// UpdateOutPutFunction lists the accepted ranges.
        /// </summary>
        public int Global
        {
            get { return _global; }
            set
            {
                _global = value;
                UpdateOutPutFunction();
            }
        }

        public int Action_1
        {
            get { return _action_1; }
            set
            {
                _action_1 = value;
                UpdateOutPutFunction();
            }
        }

        public int Action_2
        {
            get { return _action_2; }
            set
            {
                _action_2 = value;
                UpdateOutPutFunction();
            }
        }

        /// <summary>
        /// Values outside 0..USize-1 reset the degree to 0 instead of being rejected. The bound
        /// uses the current USize, so the grid must be loaded before this is set.
        /// </summary>
        public int InterpolationU
        {
            get { return _interpolationU; }
            set
            {
                if (value >= 0 && value <= USize - 1)
                {
                    _interpolationU = value;
                }
                else
                {
                    _interpolationU = 0;
                }
            }
        }

        /// <summary>
        /// Same as InterpolationU, checked against VSize.
        /// </summary>
        public int InterpolationV
        {
            get { return _interpolationV; }
            set
            {
                if (value >= 0 && value <= VSize - 1)
                {
                    _interpolationV = value;
                }
                else
                {
                    _interpolationV = 0;
                }
            }
        }

        /// <summary>
        /// Each Fixed* setter re-runs CheckDivisionRules, which can rebuild every polyline.
        /// SetSpacing sets all four flags and then rebuilds once.
        /// </summary>
        public bool FixedLength_U
        {
            get { return _fixedLength_U; }
            set
            {
                _fixedLength_U = value;
                CheckDivisionRules();
            }
        }

        public bool FixedLength_V
        {
            get { return _fixedLength_V; }
            set
            {
                _fixedLength_V = value;
                CheckDivisionRules();
            }
        }

        public bool FixedNumber_U
        {
            get { return _fixedNumber_U; }
            set
            {
                _fixedNumber_U = value;
                CheckDivisionRules();
            }
        }

        public bool FixedNumber_V
        {
            get { return _fixedNumber_V; }
            set
            {
                _fixedNumber_V = value;
                CheckDivisionRules();
            }
        }

        /// <summary>
        /// Non-positive lengths are ignored. Existing polylines keep the old spacing until
        /// UpdatePolyLines runs again, although FixedDistance reads the new value straight away.
        /// </summary>
        public float ULength
        {
            get { return _ulength; }
            set
            {
                if (value > 0.0f)
                {
                    _ulength = value;
                }
            }
        }

        public float VLength
        {
            get { return _vlength; }
            set
            {
                if (value > 0.0f)
                {
                    _vlength = value;
                }
            }
        }

        /// <summary>
        /// Values outside 0..1 are ignored; 0 and 1 place the belt on the first and last U column.
        /// The U belt is rebuilt, and in arc-length mode so are the polylines divided from it.
        /// </summary>
        public float BeltPosition_U
        {
            get { return _beltPosition_U; }
            set
            {
                if (value >= 0.0f && value <= 1.0f)
                {
                    _beltPosition_U = value;
                    UpdateBeltU();
                    if (_surfaceGrid == FixedDistance) UpdatePolyLines();
                }
            }
        }

        /// <summary>
        /// Same as BeltPosition_U, for the V belt along U.
        /// </summary>
        public float BeltPosition_V
        {
            get { return _beltPosition_V; }
            set
            {
                if (value >= 0.0f && value <= 1.0f)
                {
                    _beltPosition_V = value;
                    UpdateBeltV();
                    if (_surfaceGrid == FixedDistance) UpdatePolyLines();
                }
            }
        }

        /// <summary>
        /// Sample counts read by SubDivideBeltFixedNumber. Unlike SetDivision, setting them here
        /// does not rebuild the polylines.
        /// </summary>
        public int Count_U
        {
            get { return _count_u; }
            set { _count_u = value; }
        }

        public int Count_V
        {
            get { return _count_v; }
            set { _count_v = value; }
        }

        #endregion Properties – sets and gets

        #region Set values
        /// <summary>
        /// Loads the grid from the mesh through the Poly setter, then rebuilds whichever belts and
        /// polylines the current spacing mode depends on.
        /// </summary>
        public void SetBaseObject(PolyGonMesh poly)
        {
            Poly = poly;

            if (_fixedLength_U || _fixedLength_V)
            {
                UpdateBeltU();
                UpdateBeltV();
            }

            if (_surfaceGrid == FixedDistance) UpdatePolyLines();
        }

        /// <summary>
        /// Each Vertex is rebuilt with new Vertex(v) into new lists, so this grid shares neither
        /// lists nor vertex objects with surf. Only the geometry and sizes are taken from surf.
        /// </summary>
        public void SetBaseObject(Surface2D surf)
        {
            this.vertexList = new List<List<Vertex>>();
            foreach (List<Vertex> list in surf.vertexList)
            {
                List<Vertex> vertList = new List<Vertex>();

                foreach (Vertex v in list) vertList.Add(new Vertex(v));
                this.vertexList.Add(vertList);
            }

            this.USize = surf.USize;
            this.VSize = surf.VSize;

            if (_fixedLength_U || _fixedLength_V)
            {
                UpdateBeltU();
                UpdateBeltV();
            }

            if (_surfaceGrid == FixedDistance) UpdatePolyLines();
        }

        /// <summary>
        /// Stores every spacing setting directly, bypassing the setters, then runs the dependent
        /// steps in order: lower the degrees, rebuild both belts, then choose ratio methods and
        /// grid mode. UpdatePolyLines rebuilds a belt only when it is null, so refreshing the belts
        /// first keeps stale belts from being divided.
        /// </summary>
        public void SetSpacing(float ulength, float vlenght, float beltPos_U, float beltPos_V,
            bool fixedLength_U, bool fixedLength_V, bool fixedCount_U, bool fixedCount_V)
        {
            _ulength = ulength;
            _vlength = vlenght;
            _beltPosition_U = beltPos_U;
            _beltPosition_V = beltPos_V;
            _fixedLength_U = fixedLength_U;
            _fixedLength_V = fixedLength_V;
            _fixedNumber_U = fixedCount_U;
            _fixedNumber_V = fixedCount_V;

            CheckInterpolation();
            UpdateBeltU();
            UpdateBeltV();
            CheckDivisionRules();
        }

        /// <summary>
        /// Does nothing unless a count changes. Polylines are rebuilt only in arc-length mode and
        /// not when both directions are fixed-length, because UpdatePolyLines then divides the belt
        /// by length and never reads the counts.
        /// </summary>
        public void SetDivision(int count1, int count2)
        {
            if (count1 != _count_u || count2 != _count_v)
            {
                _count_u = count1;
                _count_v = count2;
                if (_surfaceGrid == FixedDistance && !(_fixedLength_U && _fixedLength_V)) UpdatePolyLines();
            }
        }

        #endregion Set values

        #region warps
        private double NoWarpFunc(double x, float total)
        {
            return x;
        }

        /// <summary>
        /// Wraps with period total: inside 0..total-1 a value is returned unchanged. With total 5:
        /// -1 gives 4, -2 gives 3, 5 gives 1 and 4.5 gives 0.5; values between -1 and 0 are clamped
        /// to total-1, so -0.5 gives 4.
        /// </summary>
        private double WarpFunc(double x, float total)
        {
            if (x >= 0 && x <= total - 1)
            {
                return x;
            }
            else
            {
                double result;
                if (x < 0)
                {
                    // On a negative double, C# % keeps the dividend's sign. For x ≤ -1 the
                    // remainder lies in (-total, 0] and the result lands on the grid. For -1 < x <
                    // 0, x + 1 is positive and the result exceeds total-1, which the next test
                    // clamps.
                    result = total + ((x + 1) % total) - 1;
                    if (result > total - 1)
                    {
                        return total - 1;
                    }
                    else
                    {
                        return result;
                    }
                }
                else
                {
                    result = (x + 1) % total;

                    if (result < 0)
                    {
                        return 0;
                    }
                    else
                    {
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Clamps to 0..total-1; with total 5, -0.3 gives 0 and 6.2 gives 4.
        /// </summary>
        private double TrimFunc(double x, float total)
        {
            if (x < 0)
            {
                return 0;
            }
            else if (x > total - 1)
            {
                return total - 1;
            }
            else

            {
                return x;
            }
        }

        #endregion

        #region Get regular counts
        /// <summary>
        /// In fixed-length U, counts samples along U as the length of _belt_V (the belt running
        /// along U) divided by ULength; a belt of 10 and a length of 2.5 give 4. Otherwise centre
        /// mode counts USize-1 patches and edge mode counts USize vertices.
        /// </summary>
        private int GetCountU()
        {
            if (_fixedLength_U)
            {
                return (int)Math.Round(_belt_V.Length / _ulength);
            }
            else
            {
                if (_centerOrEdge == 1) return USize - 1;
                else return USize;
            }
        }

        /// <summary>
        /// Mirror of GetCountU, measuring V along _belt_U with VLength.
        /// </summary>
        private int GetCountV()
        {
            if (_fixedLength_V)
            {
                return (int)Math.Round(_belt_U.Length / _vlength);
            }
            else
            {
                if (_centerOrEdge == 1) return VSize - 1;
                else return VSize;
            }
        }

        /// <summary>
        /// Returns (U count, V count). In arc-length mode the arc-length direction gets the average
        /// samples per polyline: total length / (spacing × row count). For example, a total of 100
        /// with ULength 2 over 5 rows gives 10.
        /// </summary>
        public Point2 GetCounts()
        {
            float count1;
            float count2;
            
            if (_surfaceGrid == FixedDistance)
            {
                if (_uv == 1)
                {
                    count2 = GetCountV();
                    count1 = (float)Math.Round(_totalLength / (_ulength * count2));
                }
                else
                {
                    count1 = GetCountU();
                    count2 = (float)Math.Round(_totalLength / (_vlength * count1));
                }
            }
            else
            {
                count1 = GetCountU();
                count2 = GetCountV();
            }

            return new Point2(count1, count2);
        }

        #endregion Get regular counts

        #region Linear subdivision methods
        /// <summary>
        /// Edge spacing maps sample locations 0..arrayCount-1 evenly onto 0..vertexCount-1, putting
        /// the first and last samples on the boundary. Location 2 of 9 samples on 5 vertices gives
        /// 2 × 4 / 8 = 1.0; a single sample gives 0.
        /// </summary>
        private double FixedNumber_Edge(double location, float vertexCount, float arrayCount)
        {
            if (arrayCount > 1)
                return location * (vertexCount - 1) / (arrayCount - 1);
            else
                return 0.0;
        }

        /// <summary>
        /// Matches the surface_ratio delegate signature; the length and belt arguments are ignored.
        /// </summary>
        private double FixedNumber_Edge(double location, float vertexCount, float arrayCount, double length, PolyLine belt)
        {
            return FixedNumber_Edge(location, vertexCount, arrayCount);
        }

        /// <summary>
        /// Centre spacing puts arrayCount samples in the middles of equal intervals; 4 samples on 5
        /// vertices give 0.5, 1.5, 2.5 and 3.5.
        /// </summary>
        private double FixedNumber_Center(double location, float vertexCount, float arrayCount, double length, PolyLine belt)
        {
            return (location + 0.5) * (vertexCount - 1) / arrayCount;
        }

        /// <summary>
        /// Arc-length spacing: the sample location (plus half a step in centre mode) times the
        /// spacing length is turned back into a fractional knot index of the belt, which is used as
        /// the grid coordinate.
        /// </summary>
        private double FixedDistance2D(double location, float vertexCount, float arrayCount, double length, PolyLine belt)
        {
            return belt.FindIndexForGivenLength((location + _patchOffset) * length);
        }

        #endregion Linear subdivision methods

        #region Get belt, length operations
        /// <summary>
        /// Returns the belt's own knot list, or null before the belt has been built.
        /// </summary>
        public List<Knot> GetUBelt()
        {
            if (_belt_U != null) return _belt_U.knots;
            else return null;

        }

        public List<Knot> GetVBelt()
        {
            if (_belt_V != null) return _belt_V.knots;
            else return null;
        }

        /// <summary>
        /// Samples VSize points along V at U = BeltPosition_U × (USize - 1); position 0.5 on 5
        /// columns gives U = 2. Knots are numbered 0..VSize-1 by their V index.
        /// </summary>
        private void UpdateBeltU()
        {
            _belt_U = new PolyLine(_interpolationV);
            double ubp = _beltPosition_U * (USize - 1);

            for (int j = 0; j < VSize; j++)
            {
                Point3 p = GetIntermVertex(ubp, j).pos;
                Knot Knot = new Knot(j, p);
                _belt_U.AddPoint(Knot);
            }

            _belt_U.UpdateLenght();
        }

        /// <summary>
        /// Mirror of UpdateBeltU: USize points along U at V = BeltPosition_V × (VSize - 1), with
        /// knots numbered by U index.
        /// </summary>
        private void UpdateBeltV()
        {
            _belt_V = new PolyLine(_interpolationU);
            double vbp = _beltPosition_V * (VSize - 1);

            for (int i = 0; i < USize; i++)
            {
                Point3 p = GetIntermVertex(i, vbp).pos;
                Knot Knot = new Knot(i, p);
                _belt_V.AddPoint(Knot);
            }

            _belt_V.UpdateLenght();
        }

        /// <summary>
        /// Steps along the belt by length from the belt-position point: back towards the start,
        /// then forward to the end, collecting ascending fractional knot indices. A belt of 35,
        /// length 10 and position 0.5 give arc lengths 17.5 and 7.5, then 27.5. An end is included
        /// only when a step lands on it.
        /// </summary>
        private void SubDivideBeltFixedLength(PolyLine belt, double length, float beltpos)
        {
            _divisions = new List<double>();

            double d = beltpos * belt.Length;
            while (d > 0)
            {
                _divisions.Add(belt.FindIndexForGivenLength(d));
                d -= length;
            }

            // The backward walk collects descending positions, so reversing gives ascending order
            // before the forward walk appends to it.
            _divisions.Reverse();

            d = beltpos * belt.Length;
            // When beltpos > 0 the start point was already added by the backward walk, so one step
            // is skipped to avoid a duplicate. At beltpos 0 the backward loop adds nothing, and
            // the start is added here.
            if (beltpos > 0) d += length;

            while (d < belt.Length)
            {
                _divisions.Add(belt.FindIndexForGivenLength(d));
                d += length;
            }
        }

        /// <summary>
        /// Spreads num coordinates evenly over 0..vertCount-1; num 0 means one per vertex. In edge
        /// mode, 3 samples on 5 vertices give 0, 2 and 4. In centre mode the denominator becomes
        /// num, giving interval middles: 0.67, 2 and 3.33.
        /// </summary>
        private void SubDivideBeltFixedNumber(int num, int vertCount)
        {
            if (num == 0) num = vertCount;
            _divisions = new List<double>();

            for (int i = 0; i < num; i++)
            {
                _divisions.Add((i + _patchOffset) * (vertCount - 1) / ((num - 1) + (2 * _patchOffset)));
            }
        }

        /// <summary>
        /// Arc-length mode setup. Divides the belt that runs across the arc-length direction, by
        /// length or by count, then samples a full grid line through each division. Each line is
        /// wrapped in a PolyLine spaced for that direction, and the lengths, knot counts and
        /// running totals are collected for FixedDistance.
        /// </summary>
        private void UpdatePolyLines()
        {
            _lengths = new List<int>();
            _polyLines = new List<PolyLine>();
            _totalLength = 0;
            _totalCount = 0;
            _maximumLength = 0;

            // With _uv 1, U is measured by arc length: rows sit at V positions divided from the U
            // belt, which runs along V, and each polyline spans all USize columns.
            if (_uv == 1)
            {
                if (_belt_U == null) UpdateBeltU();
                if (_fixedLength_V)
                    SubDivideBeltFixedLength(_belt_U, _vlength, _beltPosition_V);
                else
                    SubDivideBeltFixedNumber(_count_v, VSize);

                for (int i = 0; i < _divisions.Count; i++)
                {
                    PolyLine PolyLine = new PolyLine(_interpolationU);
                    for (int j = 0; j < USize; j++)
                    {
                        // Numbers the sampled points in one flat sequence, row after row.
                        int index = (i * USize) + j;
                        Point3 p = GetIntermVertex(j, _divisions[i]).pos;
                        Knot Knot = new Knot(index, p);
                        PolyLine.AddPoint(Knot);
                    }
                    PolyLine.UpdateLenght();
                    // The polyline kept for lookup is built from the sampled one with the U
                    // spacing and belt position. Its length and knot count are what get summed
                    // below.
                    PolyLine pl = new PolyLine(PolyLine, _ulength, _beltPosition_U);
                        
                    _polyLines.Add(pl);
                    if (pl.Length > _maximumLength) _maximumLength = pl.Length;

                    _totalLength += pl.Length;
                    _totalCount += pl.knots.Count;
                    _lengths.Add(_totalCount);
                }
            }
            else
            {
                // With _uv 2, V is measured by arc length: columns sit at U positions divided from
                // the V belt, and each polyline spans all VSize rows.
                if (_belt_V == null) UpdateBeltV();
                if (_fixedLength_U)
                    SubDivideBeltFixedLength(_belt_V, _ulength, _beltPosition_U);
                else
                    SubDivideBeltFixedNumber(_count_u, USize);

                for (int i = 0; i < _divisions.Count; i++)
                {
                    PolyLine PolyLine = new PolyLine(_interpolationV);
                    for (int j = 0; j < VSize; j++)
                    {
                        int index = (i * VSize) + j;
                        Point3 p = GetIntermVertex(_divisions[i], j).pos;
                        Knot Knot = new Knot(index, p);
                        PolyLine.AddPoint(Knot);
                    }
                    PolyLine.UpdateLenght();
                    PolyLine pl = new PolyLine(PolyLine, _vlength, _beltPosition_V);
                        
                    _polyLines.Add(pl);
                    if (pl.Length > _maximumLength) _maximumLength = pl.Length;

                    _totalLength += pl.Length;
                    _totalCount += pl.knots.Count;
                    _lengths.Add(_totalCount);
                }
            }
        }

        #endregion Get belt, length operations

        #region Get2D vertex method

        /// <summary>
        /// Count spacing: each direction's sample location (index plus offset) goes independently
        /// through its own ratio method.
        /// </summary>
        private void FixedCount(float index1, float count1, float index2, float count2, float u, float v, out double ratio1, out double ratio2)
        {
            ratio1 = _surfaceRatio_U(index1 + u, USize, count1, _ulength, _belt_V);
            ratio2 = _surfaceRatio_V(index2 + v, VSize, count2, _vlength, _belt_U);
        }

        /// <summary>
        /// Arc-length spacing: (index1, index2) is flattened into one running sample number over
        /// all polylines. _lengths then locates the polyline holding it, and the distance along
        /// that polyline sets one coordinate while the polyline's row number sets the other.
        /// </summary>
        private void FixedDistance(float index1, float count1, float index2, float count2, float u, float v, out double ratio1, out double ratio2)
        {
            double location;

            // Rows hold count1 samples when U is by arc length: index2 2, count1 10 and index1 3
            // give 23. The int cast drops fractions, so fractional offsets travel only in u and v.
            if (_uv == 1)
            {
                index1 = (int)(index2 * count1 + index1);
            }
            else
            {
                index1 = (int)(index1 * count2 + index2);
            }

            // The first running total above the sample number identifies its polyline. With [4, 9,
            // 12], sample 6 falls on polyline 1 at position 6 - 4 = 2. A sample past the last
            // total gets the far grid corner.
            int index = _lengths.FindIndex(item => item >= index1 + 1);
            if (index == -1)
            {
                ratio1 = USize - 1;
                ratio2 = VSize - 1;
            }

            else
            {
                PolyLine PolyLine = _polyLines[index];
                location = _divisions[index];

                int newIndex;
                if (index > 0)
                {
                    newIndex = (int)index1 - _lengths[index - 1];
                }
                else
                {
                    newIndex = (int)index1;
                }

                if (_uv == 1)
                {
                    // Distance (position + u) × ULength is converted to a parameter on the
                    // polyline, and GetLocation turns that parameter into a U grid coordinate.
                    double d = PolyLine.FindIndexForGivenLength((newIndex + u) * _ulength);
                    ratio1 = PolyLine.GetLocation(d);
                    // The polyline's row number serves as the sample location given to the V ratio
                    // method.
                    ratio2 = _surfaceRatio_V(index + v, VSize, count2, _vlength, _belt_U);
                }
                else
                {
                    double d = PolyLine.FindIndexForGivenLength((newIndex + v) * _vlength);
                    ratio2 = PolyLine.GetLocation(d);
                    ratio1 = _surfaceRatio_U(index + u, USize, count1, _ulength, _belt_V);
                }
            }
        }

        #endregion Get2D vertex method

        #region constructors

        /// <summary>
        /// Creates a count1 × count2 grid of null vertex entries for SetVertex to fill. Output
        /// delegates, warps and grid mode are left unset, and degree 1 means linear interpolation.
        /// </summary>
        public Surface2D(int count1, int count2)
        {
            this.vertexList = new List<Vertex>[count1].ToList<List<Vertex>>();

            for (int i = 0; i < count1; i++)
            {
                vertexList[i] = new Vertex[count2].ToList<Vertex>();
            }

            USize = count1;
            VSize = count2;

            _action_1 = 1;
            _action_2 = 1;
            _global = 1;
            _interpolationU = 1;
            _interpolationV = 1;
        }

        /// <summary>
        /// Resamples surf to count1 × count2 vertices spaced edge to edge, each interpolated from
        /// surf. Each vertex gets its grid u and v and a running Index equal to i × count2 + j.
        /// </summary>
        public Surface2D(Surface2D surf, int count1, int count2)
        {
            _action_1 = surf.Action_1;
            _action_2 = surf.Action_2;
            _global = surf.Global;
            int index = 0;
            WarpU = surf.WarpU;
            WarpV = surf.WarpV;
            centerOrEdge = surf.centerOrEdge;

            this.vertexList = new List<List<Vertex>>();

            // The grid is filled only when both counts are above 2; otherwise vertexList stays empty.
            if (count1 > 2 && count2 > 2)
            {
                USize = count1;
                VSize = count2;
                for (int i = 0; i < count1; i++)
                {
                    vertexList.Add(new List<Vertex>());
                    for (int j = 0; j < count2; j++)
                    {
                        double u = FixedNumber_Edge(i, surf.USize, count1);
                        double v = FixedNumber_Edge(j, surf.VSize, count2);

                        Vertex intVert = surf.GetIntermVertex(u, v);
                        intVert.u = i;
                        intVert.v = j;
                        intVert.Index = index;

                        vertexList[i].Add(intVert);
                        index++;
                    }
                }
            }
            // Degrees are copied only after USize and VSize are set, because the setters check
            // against them; out-of-range values fall back to 0.
            InterpolationU = surf.InterpolationU;
            InterpolationV = surf.InterpolationV;
            UpdateOutPutFunction();
        }

        /// <summary>
        /// The Poly setter first regenerates a grid from the shared mesh, then SetBaseObject
        /// replaces it with copies of surf's vertices. Spacing settings, belts and grid mode are
        /// not copied, so SetSpacing must run before index sampling.
        /// </summary>
        public Surface2D(Surface2D surf)
        {
            Poly = surf.Poly;
            SetBaseObject(surf);
            _action_1 = surf.Action_1;
            _action_2 = surf.Action_2;
            _global = surf.Global;
            _interpolationU = surf.InterpolationU;
            _interpolationV = surf.InterpolationV;
            WarpU = surf.WarpU;
            WarpV = surf.WarpV;
            centerOrEdge = surf.centerOrEdge;
        }

        /// <summary>
        /// The mesh is loaded before the degrees are assigned, so the check in UpdateSurface sees
        /// the defaults; SetSpacing runs CheckInterpolation again with the stored values.
        /// </summary>
        public Surface2D(PolyGonMesh poly, int action_1, int action_2, int global, int interpolateU, int interpolateV, int warp_U, int warp_V, int center_edge)
        {
            Poly = poly;
            _action_1 = action_1;
            _action_2 = action_2;
            _global = global;
            _interpolationU = interpolateU;
            _interpolationV = interpolateV;
            WarpU = warp_U;
            WarpV = warp_V;
            centerOrEdge = center_edge;
            UpdateOutPutFunction();
        }

        /// <summary>
        /// Copies this surface, applies the given settings, lowers the degrees to fit the copied
        /// grid and re-selects the outputs. Spacing still has to be set on the result.
        /// </summary>
        public Surface2D CreateSurface2D(int action_1, int action_2, int global, int interpolateU, int interpolateV, int warp_U, int warp_V, int center_edge)
        {
            Surface2D newSurf = new Surface2D(this);
            newSurf._action_1 = action_1;
            newSurf._action_2 = action_2;
            newSurf._global = global;
            newSurf._interpolationU = interpolateU;
            newSurf._interpolationV = interpolateV;
            newSurf.WarpU = warp_U;
            newSurf.WarpV = warp_V;
            newSurf.centerOrEdge = center_edge;
            newSurf.CheckInterpolation();
            newSurf.UpdateOutPutFunction();

            return newSurf;
        }

        #endregion constructors

        #region Auxiliar methods
        /// <summary>
        /// Refreshes USize and VSize from the list and reads the first column, so the grid must
        /// hold at least one column. A degree needing more than 2d + 1 vertices is lowered to
        /// floor((size - 1) / 2) with a message; for example, 4 columns with degree 2 become degree
        /// 1.
        /// </summary>
        private void CheckInterpolation()
        {
            USize = vertexList.Count;
            if (_interpolationU * 2 + 1 > USize)
            {
                Message += "Number of control points are greaten than actual number of vertices in U direction.\n";
                Message += "Please choose a lower degree of smoothing in U direction.\n";
                _interpolationU = (int)Math.Floor((USize - 1) / 2.0);
            }

            VSize = vertexList[0].Count;
            if (_interpolationV * 2 + 1 > VSize)
            {
                Message += "Number of control points are greaten than actual number of vertices in V direction.\n";
                Message += "Please choose a lower degree of smoothing in V direction.\n";
                _interpolationV = (int)Math.Floor((VSize - 1) / 2.0);
            }
        }

        /// <summary>
        /// Regenerates the grid from the mesh, moving the mesh's message into Message. A null
        /// result keeps the old grid. Fixed-length U rebuilds _belt_V because GetCountU measures U
        /// along it, and fixed-length V rebuilds _belt_U likewise.
        /// </summary>
        public void UpdateSurface()
        {
            Message = "";
            List<List<Vertex>> polyVertices;

            polyVertices = _poly.GenerateSurfaceVertArray();
            Message += _poly.Message;
            _poly.Message = "";

            if (polyVertices != null)
            {
                vertexList = polyVertices;
                CheckInterpolation();
                if (_fixedLength_U) UpdateBeltV();
                if (_fixedLength_V) UpdateBeltU();
            }
        }

        /// <summary>
        /// Chooses the ratio methods for each direction, then the grid mode. Fixed number in both
        /// directions selects FixedCount. Fixed number in exactly one direction puts the other on
        /// arc length and rebuilds the polylines now. Neither adds a message and leaves the grid
        /// mode unchanged.
        /// </summary>
        private void CheckDivisionRules()
        {
            Message = "";
            if (_fixedLength_U)
            {
                _surfaceRatio_U = FixedDistance2D;
            }
            else
            {
                _surfaceRatio_U = GetSurfaceRatioMethod();
            }

            if (_fixedLength_V)
            {
                _surfaceRatio_V = FixedDistance2D;
            }
            else
            {
                _surfaceRatio_V = GetSurfaceRatioMethod();
            }

            if (!_fixedNumber_U || !_fixedNumber_V)
            {
                if (!_fixedNumber_U && !_fixedNumber_V)
                {
                    Message += "Cannot subdivide surface with fixed length and fixed number in both directions.\n";
                    Message += "You must check at least one the options from 'Fixed number' group to continue.\n";
                }
                else
                {
                    // _uv names the direction that lacks a fixed number, which becomes the
                    // arc-length direction.
                    if (!_fixedNumber_U) _uv = 1;
                    else _uv = 2;

                    _surfaceGrid = FixedDistance;
                    UpdatePolyLines();
                }
            }
            else
            {
                _surfaceGrid = FixedCount;
            }

            if (!_fixedLength_U && !_fixedNumber_U) Message += "Neither \"fixed number\" nor \"fixed distance\" has been chosen in U direction.\n";
            if (!_fixedLength_V && !_fixedNumber_V) Message += "Neither \"fixed number\" nor \"fixed distance\" has been chosen in V direction.\n";
        }

        private surface_ratio GetSurfaceRatioMethod()
        {
            if (_centerOrEdge == 1)
            {
                return FixedNumber_Center;
            }
            else
            {
                return FixedNumber_Edge;
            }
        }

        /// <summary>
        /// Action_1 is a 1-based index into the nine scalar functions, so it must be 1..9. Action_2
        /// 1..4 selects position, normal, U tangent or V tangent; other values keep the previous
        /// vector function. Global 2 returns bare unit directions, while any other value returns
        /// the point offset by w along the direction.
        /// </summary>
        private void UpdateOutPutFunction()
        {
            outPutScalar2D[] scalarFuns = new outPutScalar2D[]
            {
                GetSurfaceUPatchSize,
                GetSurfaceVPatchSize,
                GetSurfacePatchArea,
                GetSurfacePatchBent,
                GetFaceIndex,
                GetUBeltLength,
                GetVBeltLength,
                MaximumSurfaceLength,
                TotalSurfaceLength
            };

            outPutVector2D[] localVectorFuns = new outPutVector2D[]
            {
                GetSurfacePos,
                GetSurfaceNormalLocal,
                GetSurfaceUTangentLocal,
                GetSurfaceVTangentLocal
            };

            outPutVector2D[] globalVectorFuns = new outPutVector2D[]
            {
                GetSurfacePos,
                GetSurfaceNormalGlobal,
                GetSurfaceUTangentGlobal,
                GetSurfaceVTangentGlobal
            };

            _scalarOutPut2D = scalarFuns[_action_1 - 1];

            if (_action_2 < 5 && _action_2 > 0)
            {
                if (_global == 2)
                {
                    _vectorOutPut2D = localVectorFuns[_action_2 - 1];
                }
                else
                {
                    _vectorOutPut2D = globalVectorFuns[_action_2 - 1];
                }
            }
        }

        /// <summary>
        /// The int casts truncate toward zero, so a coordinate of -0.5 becomes 0 and counts as in
        /// range.
        /// </summary>
        private bool IsInRange(Point2 index)
        {
            int u = (int)index.x;
            int v = (int)index.y;
            if (u >= 0 && u < USize)
            {
                if (v >= 0 && v < VSize)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private bool IsInRange(int u, int v)
        {
            if (u >= 0 && u < USize)
            {
                if (v >= 0 && v < VSize)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the window of grid indices for interpolating at ratio with degree deg. For deg ≤ 1
        /// it takes the two neighbours around ratio: 2.3 and 2.7 give 2..3, and an exact 2.0 gives
        /// 1..2. A window running past either end is shifted back inside.
        /// </summary>
        private void FindStartAndEndIndexes(int count, double ratio, float deg, out int left, out int right)
        {
            double start;
            double end;

            if (deg <= 1)
            {
                int r = (int)Math.Round(ratio);

                if (ratio > r)
                {
                    start = r;
                    end = start + 1;
                }
                else
                {
                    end = r;
                    start = end - 1;
                }

                if (start < 0)
                {
                    start = 0;
                    end = 1;
                }

                if (end >= count)
                {
                    start = count - 2;
                    end = count - 1;
                }
            }
            else
            {
                // Higher degrees centre the window on ratio: deg 2 at 3.3 gives
                // round(2.3)..round(4.3) = 2..4, three vertices. Near an end the window is shifted
                // so its width stays deg, e.g. 0.4 gives 0..2.
                start = Math.Round(ratio - (deg / 2.0f));
                end = Math.Round(ratio + (deg / 2.0f));

                if (start < 0)
                {
                    start = 0;
                    end = deg;
                }

                if (end > count - 1)
                {
                    start = count - 1 - deg;
                    end = count - 1;
                }
            }

            left = (int)start;
            right = (int)end;
        }

        #endregion Auxiliar methods

        #region Lagrange interpolation (2D vertices)
        /// <summary>
        /// Tensor-product Lagrange interpolation. For each U index in the window, it interpolates
        /// that column's vertices along V at v, using the V indices as abscissae. It then
        /// interpolates those column results along U at u. Coordinates outside the grid are
        /// extrapolated from the end window.
        /// </summary>
        public Vertex GetIntermVertex(double u, double v)
        {
            int uLeft;
            int uRight;

            int vLeft;
            int vRight;

            FindStartAndEndIndexes(USize, u, _interpolationU, out uLeft, out uRight);
            FindStartAndEndIndexes(VSize, v, _interpolationV, out vLeft, out vRight);

            int _uCount = uRight - uLeft + 1;
            int _vCount = vRight - vLeft + 1;

            Vertex[] resultU = new Vertex[_uCount];
            double[] uValues = new double[_uCount];

            Vertex[] vArray_Start = new Vertex[_vCount];
            double[] vValues = new double[_vCount];

            int k = 0;
            for (int i = uLeft; i <= uRight; i++)
            {
                int _l = 0;
                uValues[k] = i;
                for (int j = vLeft; j <= vRight; j++)
                {
                    // The V abscissae are the same for every column, so they are filled only on
                    // the first pass.
                    if (k == 0) vValues[_l] = j;
                    vArray_Start[_l] = GetVertex(i, j);
                    _l++;
                }
                resultU[k] = _Interpolation.lagrangePolynomialInterpolation(vArray_Start, vValues, v);
                k++;
            }

            return _Interpolation.lagrangePolynomialInterpolation(resultU, uValues, u);
        }

        /// <summary>
        /// Sampling by index: the grid delegate gives fractional coordinates, the warps bring them
        /// onto the grid or pass them through, and interpolation gives the vertex. Both warps and
        /// the grid delegate must already be set.
        /// </summary>
        public Vertex GetIntermVertex(float index1, float index2, float count1, float count2, float u, float v)
        {
            double ratio1;
            double ratio2;

            _surfaceGrid(index1, count1, index2, count2, u, v, out ratio1, out ratio2);
            double ratioU = _warpUFunc(ratio1, USize);
            double ratioV = _warpVFunc(ratio2, VSize);

            return GetIntermVertex(ratioU, ratioV);
        }

        #endregion Lagrange interpolation (2D vertices)

        #region Vertex neighbours methods
        /// <summary>
        /// Collects the quads around v, walking neighbours that wrap across closed seams and
        /// skipping any quad with a missing neighbour. On an open grid an interior vertex gets four
        /// quads, a boundary vertex two and a corner one.
        /// </summary>
        public List<QuadPoly> GetQuadsUsingVert(Vertex v)
        {
            List<QuadPoly> quads = new List<QuadPoly>();
            Vertex lowerRight = GetPreviousVertInV(v);
            Vertex backLeft = GetPreviousVertInU(v);
            Vertex backRight = GetNextVertInU(v);
            Vertex frontRight = GetNextVertInV(v);

            if (lowerRight != null)
            {
                if (backLeft != null)
                {
                    Vertex lowerLeft = GetPreviousVertInV(backLeft);
                    if (lowerLeft != null) quads.Add(new QuadPoly(lowerLeft, lowerRight, v, backLeft));
                }

                if (backRight != null)
                {
                    Vertex lowerBack = GetPreviousVertInV(backRight);
                    if (lowerBack != null) quads.Add(new QuadPoly(lowerRight, lowerBack, backRight, v));
                }
            }

            if (frontRight != null)
            {
                if (backRight != null)
                {
                    Vertex frontBack = GetNextVertInV(backRight);
                    if (frontBack != null) quads.Add(new QuadPoly(v, backRight, frontBack, frontRight));
                }

                if (backLeft != null)
                {
                    Vertex frontLeft = GetNextVertInV(backLeft);
                    if (frontLeft != null) quads.Add(new QuadPoly(backLeft, v, frontRight, frontLeft));
                }
            }

            return quads;
        }

        //Calculate vertex normal average from the neighbouring planar quads
        private void CalculateVertexNormal(Vertex v)
        {
            // The neighbouring quad normals are summed, negated and normalized; the negation flips
            // the orientation given by the quads' corner order.
            List<QuadPoly> quads = GetQuadsUsingVert(v);

            Point3 result = new Point3(0, 0, 0);
            foreach (QuadPoly q in quads) result += q.Normal();
            v.normal = (-1f * result).Normalize();
        }

        /// <summary>
        /// Builds the patch around a sample from corners half a step either side in u and v,
        /// ordered (-,+), (+,+), (+,-), (-,-).
        /// </summary>
        private QuadPoly GetQuad(float index1, float index2, float count1, float count2, float u, float v)
        {
            Vertex n00 = GetIntermVertex(index1, index2, count1, count2, u - 0.5f, v + 0.5f);

            Vertex n10 = GetIntermVertex(index1, index2, count1, count2, u + 0.5f, v + 0.5f);

            Vertex n11 = GetIntermVertex(index1, index2, count1, count2, u + 0.5f, v - 0.5f);

            Vertex n01 = GetIntermVertex(index1, index2, count1, count2, u - 0.5f, v - 0.5f);

            return new QuadPoly(n00, n10, n11, n01);
        }

        /// <summary>
        /// Recomputes every grid vertex's normal from the current positions; call it after
        /// positions change.
        /// </summary>
        public void UpdateNormals()
        {
            foreach (List<Vertex> list in vertexList)
            {
                foreach (Vertex v in list)
                {
                    CalculateVertexNormal(v);
                }
            }
        }

        /// <summary>
        /// On the last column, if that vertex coincides with column 0 the surface is closed in U.
        /// Column 1 is then returned, since column 0 is this same point; otherwise the result is
        /// null.
        /// </summary>
        public Vertex GetNextVertInU(Vertex vert)
        {
            int u = vert.u, v = vert.v;
            if (u < USize - 1) return vertexList[u + 1][v];
            else
            {
                if (GetVertPos(u, v).IsEqual(GetVertPos(0, v)))
                {
                    return vertexList[1][v];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Mirror of GetNextVertInU: across a closed seam, column USize-2 is the true previous
        /// neighbour of column 0.
        /// </summary>
        public Vertex GetPreviousVertInU(Vertex vert)
        {
            int u = vert.u, v = vert.v;
            if (u > 0) return vertexList[u - 1][v];
            else
            {
                if (GetVertPos(u, v).IsEqual(GetVertPos(USize - 1, v)))
                {
                    return vertexList[USize - 2][v];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same seam rule as GetNextVertInU, applied along V.
        /// </summary>
        public Vertex GetNextVertInV(Vertex vert)
        {
            int u = vert.u, v = vert.v;
            if (v < VSize - 1) return vertexList[u][v + 1];
            else
            {
                if (GetVertPos(u, v).IsEqual(GetVertPos(u, 0)))
                {
                    return vertexList[u][1];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same seam rule as GetPreviousVertInU, applied along V.
        /// </summary>
        public Vertex GetPreviousVertInV(Vertex vert)
        {
            int u = vert.u, v = vert.v;
            if (v > 0) return vertexList[u][v - 1];
            else
            {
                if (GetVertPos(u, v).IsEqual(GetVertPos(u, VSize - 1)))
                {
                    return vertexList[u][VSize - 2];
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion Vertex neighbours methods

        #region Vertex operations: set, get, update methods
        /// <summary>
        /// Overwrites only the position of the existing vertex at vert's grid coordinates.
        /// </summary>
        public void SetVertex(Vertex vert, Point3 pos)
        {
            vertexList[vert.u][vert.v].pos = pos;
        }

        public bool SetVertex(int U, int V, Point3 pos, Point3 normal)
        {
            if (IsInRange(U, V))
            {
                // The new vertex's Index is V × USize + U; with 5 columns, cell (2, 1) gets 7.
                vertexList[U][V] = new Vertex(V * USize + U, U, V, pos, normal);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SetVertex(int u, int v, float px, float py, float pz, float nx, float ny, float nz)
        {
            SetVertex(u, v, new Point3(px, py, pz), new Point3(nx, ny, nz));
        }

        public Vertex GetVertex(int u, int v)
        {
            if (IsInRange(u, v))
            {
                return vertexList[u][v];
            }
            else
            {
                return null;
            }
        }

        public Point3 GetVertPos(int u, int v)
        {
            if (IsInRange(u, v))
            {
                return vertexList[u][v].pos;
            }
            else
            {
                return null;
            }
        }

        public Point3 GetVertNormal(int u, int v)
        {
            if (IsInRange(u, v))
            {
                return vertexList[u][v].normal;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the quad with (u, v) as its lowest corner, ordered (u,v), (u,v+1), (u+1,v+1),
        /// (u+1,v). Returns null on the last row or column, without wrapping.
        /// </summary>
        public QuadPoly GetQuadOfVertex(int u, int v)
        {
            if (u < USize - 1 && v < VSize - 1)
            {
                Vertex v00 = GetVertex(u, v);
                Vertex v01 = GetVertex(u, v + 1);
                Vertex v11 = GetVertex(u + 1, v + 1);
                Vertex v10 = GetVertex(u + 1, v);

                return new QuadPoly(v00, v01, v11, v10);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Second differences per direction: next + previous - 2 × current, which is zero on a
        /// straight, evenly spaced line. A direction stays zero when either neighbour is missing,
        /// and neighbours wrap across closed seams.
        /// </summary>
        public VertexFairness GetFairness(int u, int v)
        {
            Point3 ddU = Point3.Zero;
            Point3 ddV = Point3.Zero;
            Vertex vert0 = vertexList[u][v];
            Vertex vminus = GetPreviousVertInU(vert0);
            Vertex vplus = GetNextVertInU(vert0);

            if (vminus != null && vplus != null)
            {
                ddU = vplus.pos + vminus.pos - (2.0f * vert0.pos);
            }

            Vertex wminus = GetPreviousVertInV(vert0);
            Vertex wplus = GetNextVertInV(vert0);
            if (wminus != null && wplus != null)
            {
                ddV = wminus.pos + wplus.pos - (2.0f * vert0.pos);
            }

            return new VertexFairness(ddU, ddV);
        }

        /// <summary>
        /// For each column whose first and last V points coincide, gives the last vertex the first
        /// one's Index, so a mesh built from the grid sees one vertex. Returns true only when all
        /// USize columns match; indices of matching columns are changed even when it returns false.
        /// </summary>
        public bool WeldV()
        {
            int cont = 0;
            for (int i = 0; i < USize; i++)
            {
                if (GetVertPos(i, 0).IsEqual(GetVertPos(i, VSize - 1)))
                {
                    vertexList[i][VSize - 1].Index = vertexList[i][0].Index;
                    cont++;
                }
            }
            return (cont == USize);
        }

        /// <summary>
        /// Same as WeldV, across the U seam for each of the VSize rows.
        /// </summary>
        public bool WeldU()
        {
            int cont = 0;
            for (int i = 0; i < VSize; i++)
            {
                if (GetVertPos(0, i).IsEqual(GetVertPos(USize - 1, i)))
                {
                    vertexList[USize - 1][i].Index = vertexList[0][i].Index;
                    cont++;
                }
            }
            return (cont == VSize);
        }
        #endregion Vertex operations: set, get, update methods

        #region Surface functions
        /// <summary>
        /// All surface functions share one signature so they fit the output delegates. Here w is
        /// ignored; the global variants use it as an offset distance.
        /// </summary>
        public Point3 GetSurfacePos(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vert = GetIntermVertex(index1, index2, count1, count2, u, v);
            return vert.pos;
        }

        public Point3 GetSurfaceNormalLocal(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vert = GetIntermVertex(index1, index2, count1, count2, u, v);
            return vert.normal;
        }

        /// <summary>
        /// Returns the point moved a distance w along the normal.
        /// </summary>
        public Point3 GetSurfaceNormalGlobal(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vert = GetIntermVertex(index1, index2, count1, count2, u, v);
            return vert.pos + w * vert.normal;
        }

        /// <summary>
        /// Forward difference of 0.1 index units in u, normalized. With clamping (WarpU 3) at the
        /// last U coordinate both samples coincide and the difference is zero.
        /// </summary>
        public Point3 GetSurfaceUTangentLocal(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vertexU = GetIntermVertex(index1, index2, count1, count2, u, v);
            Vertex vertexUPlus = GetIntermVertex(index1, index2, count1, count2, u + 0.1f, v);
            return (vertexUPlus.pos - vertexU.pos).Normalize();
        }

        /// <summary>
        /// Returns the point moved a distance w along the U tangent from GetSurfaceUTangentLocal's
        /// difference.
        /// </summary>
        public Point3 GetSurfaceUTangentGlobal(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vertexU = GetIntermVertex(index1, index2, count1, count2, u, v);
            Vertex vertexUPlus = GetIntermVertex(index1, index2, count1, count2, u + 0.1f, v);
            return vertexU.pos + w * (vertexUPlus.pos - vertexU.pos).Normalize();
        }

        /// <summary>
        /// Same forward difference as the U tangent, stepping 0.1 index units in v.
        /// </summary>
        public Point3 GetSurfaceVTangentLocal(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vertexV = GetIntermVertex(index1, index2, count1, count2, u, v);
            Vertex vertexVPlus = GetIntermVertex(index1, index2, count1, count2, u, v + 0.1f);
            return (vertexVPlus.pos - vertexV.pos).Normalize();
        }

        public Point3 GetSurfaceVTangentGlobal(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vertexV = GetIntermVertex(index1, index2, count1, count2, u, v);
            Vertex vertexVPlus = GetIntermVertex(index1, index2, count1, count2, u, v + 0.1f);
            return vertexV.pos + w * (vertexVPlus.pos - vertexV.pos).Normalize();
        }

        /// <summary>
        /// Rotation about the axis perpendicular to the normal and Z, by the angle between them in
        /// degrees. It uses acos of their dot product, which treats the normal as unit length.
        /// </summary>
        public Quat GetSurfaceRotation(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Point3 normal = GetSurfaceNormalLocal(index1, index2, count1, count2, u, v, w);
            Point3 axis = Point3.Cross(normal, Point3.Z_Axis).Normalize();
            double angle = Quat.RadToDegree(Math.Acos(Point3.Dot(Point3.Z_Axis, normal)));
            return new Quat(angle, axis);
        }

        /// <summary>
        /// Distance between samples half a step either side in u, giving the patch size along U at
        /// the sample.
        /// </summary>
        public double GetSurfaceUPatchSize(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vL = GetIntermVertex(index1, index2, count1, count2, u + 0.5f, v);
            Vertex vR = GetIntermVertex(index1, index2, count1, count2, u - 0.5f, v);
            return Point3.Distance(vL.pos, vR.pos);
        }

        public double GetSurfaceVPatchSize(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            Vertex vUp = GetIntermVertex(index1, index2, count1, count2, u, v + 0.5f);
            Vertex vDown = GetIntermVertex(index1, index2, count1, count2, u, v - 0.5f);
            return Point3.Distance(vUp.pos, vDown.pos);
        }

        /// <summary>
        /// Area of the patch whose corners lie half a step either side of the sample, as built by
        /// GetQuad.
        /// </summary>
        public double GetSurfacePatchArea(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            QuadPoly q = GetQuad(index1, index2, count1, count2, u, v);
            return q.GetArea();
        }

        /// <summary>
        /// Non-planarity of the same half-step patch.
        /// </summary>
        public double GetSurfacePatchBent(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            QuadPoly q = GetQuad(index1, index2, count1, count2, u, v);

            return q.Unplanarity();
        }

        /// <summary>
        /// Finds the mesh face under a sample. The floor and ceiling of the warped coordinates pick
        /// two grid vertices, and faces using both are intersected. If exactly one face is shared,
        /// its 0-based number + 1 is returned, otherwise 1. At integer coordinates both are the
        /// same vertex, so all of its faces are shared.
        /// </summary>
        public double GetFaceIndex(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            double ratioU;
            double ratioV;
            _surfaceGrid(index1, count1, index2, count2, u, v, out ratioU, out ratioV);
            double ratio1 = _warpUFunc(ratioU, USize);
            double ratio2 = _warpVFunc(ratioV, VSize);

            int floorIndex = GetVertex((int)(Math.Floor(ratio1)), (int)(Math.Floor(ratio2))).Index;
            int ceilingIndex = GetVertex((int)(Math.Ceiling(ratio1)), (int)(Math.Ceiling(ratio2))).Index;

            int[] faces1 = _poly.getFacesUsingVert(floorIndex);
            int[] faces2 = _poly.getFacesUsingVert(ceilingIndex);
            List<int> commonIndices = faces1.Intersect(faces2).ToList();

            if (commonIndices.Count == 1)
            {
                return 1 + commonIndices[0];
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Rebuilds the belt on every call, so the length follows the current grid and belt
        /// position.
        /// </summary>
        public double GetUBeltLength(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            UpdateBeltU();
            return _belt_U.Length;
        }

        public double GetVBeltLength(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            UpdateBeltV();
            return _belt_V.Length;
        }

        public double MaximumSurfaceLength(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            return _maximumLength;
        }

        public double TotalSurfaceLength(float index1, float index2, float count1, float count2, float u, float v, float w)
        {
            return _totalLength;
        }
        #endregion Surface functions

        #region Output functions
        /// <summary>
        /// Reorders the public (index1, count1, index2, count2) arguments into the (index1, index2,
        /// count1, count2) order the surface functions take.
        /// </summary>
        public Point3 VectorOutPut(float index1, float count1, float index2, float count2, float u, float v, float w)
        {
            return _vectorOutPut2D(index1, index2, count1, count2, u, v, w);
        }

        /// <summary>
        /// Narrows the chosen scalar function's double result to float.
        /// </summary>
        public float ScalarOutPut(float index1, float count1, float index2, float count2, float u, float v, float w)
        {
            return (float)(_scalarOutPut2D(index1, index2, count1, count2, u, v, w));
        }

        public Quat QuatOutPut(float index1, float count1, float index2, float count2, float u, float v, float w)
        {
            return GetSurfaceRotation(index1, index2, count1, count2, u, v, w);
        }

        #endregion Output functions

        #region Energy functions
        /// <summary>
        /// Rebuilds the grid from _poly's positions and normals, matching each cell to a mesh
        /// vertex through the Index stored in the same cell of surf. USize and VSize must already
        /// describe surf's grid.
        /// </summary>
        private void UpdateVertexList(Surface2D surf)
        {
            vertexList = new List<List<Vertex>>();

            for (int i = 0; i < USize; i++)
            {
                List<Vertex> vertList = new List<Vertex>();
                for (int j = 0; j < VSize; j++)
                {
                    int index = surf.vertexList[i][j].Index;
                    vertList.Add(new Vertex(index, i, j, _poly.GetVertPos(index), _poly.GetVertNormal(index)));
                }
                vertexList.Add(vertList);
            }
        }

        /// <summary>
        /// For each direction, takes the dot product of the edge vectors to the two neighbours,
        /// then squares and sums. Perpendicular edges give 0, and a straight line with unit edges
        /// gives (-1)² = 1. A direction without both neighbours adds 0, with no seam wrap, unlike
        /// GetFairness.
        /// </summary>
        public double Fairness(int u, int v)
        {
            double fairnesMetricU = 0.0;
            double fairnesMetricV = 0.0;

            Vertex vert = GetVertex(u, v);
            Vertex vm = GetVertex(u - 1, v);
            Vertex vp = GetVertex(u + 1, v);
            Vertex wm = GetVertex(u, v - 1);
            Vertex wp = GetVertex(u, v + 1);

            if (vm != null && vp != null) fairnesMetricU = Point3.Dot(vm.pos - vert.pos, vp.pos - vert.pos);
            if (wm != null && wp != null) fairnesMetricV = Point3.Dot(wm.pos - vert.pos, wp.pos - vert.pos);

            return fairnesMetricU * fairnesMetricU + fairnesMetricV * fairnesMetricV;
        }

        /// <summary>
        /// With steps 1 a plain copy is optimized; otherwise the copy is resampled to steps times
        /// the resolution, e.g. 2 on 10 × 8 gives 20 × 16. The optimized grid and sizes are then
        /// adopted, belts and polylines rebuilt, and the optimizer's message appended.
        /// </summary>
        public void OptimizeEdgeLength(int maximumIteration, int steps)
        {
            Surface2D surf;
            if (steps == 1) surf = new Surface2D(this);
            else surf = new Surface2D(this, steps * USize, steps * VSize);

            EdgeLengthOptimization optimize = new EdgeLengthOptimization(surf, maximumIteration, 0.0001f);
            this.vertexList = optimize.Surf2d.vertexList;
            this.USize = optimize.Surf2d.USize;
            this.VSize = optimize.Surf2d.VSize;
            
            UpdateBeltU();
            UpdateBeltV();
            if (_surfaceGrid == FixedDistance) UpdatePolyLines();

            this.Message += optimize.Message;
        }

        public void OptimizePlanarity(int count1, int count2, double maximumError, double penaltyParam, double Wdist, double Wfair, bool keepedges)
        {
            int _count1, _count2;
            // In centre mode, count patches need count + 1 corner vertices, so the resampled grid
            // gets one more vertex in each direction.
            if (_patchOffset == 0.0f)
            {
                _count1 = count1;
                _count2 = count2;
            }
            else
            {
                _count1 = count1 + 1;
                _count2 = count2 + 1;
            }

            Surface2D surfReference = new Surface2D(this, _count1, _count2);
            surfReference.CheckInterpolation();
            // The mesh is built from the resampled grid, and the optimized mesh is assigned to
            // _poly directly. Bypassing the Poly setter stops UpdateSurface from regenerating the
            // grid at that point.
            _poly = new PolyGonMesh(surfReference);
            PlanarityOptimization optimize = new PlanarityOptimization(_poly, maximumError, penaltyParam, Wdist, Wfair, keepedges);
            _poly = optimize.Poly;

            this.USize = _count1;
            this.VSize = _count2;
            // Sizes are set before UpdateVertexList, which loops over them while reading
            // surfReference's indices.
            UpdateVertexList(surfReference);
            CheckInterpolation();

            if (_surfaceGrid == FixedDistance) UpdatePolyLines();

            this.Message += optimize.Message;
        }

        #endregion Energy functions
    }
}
