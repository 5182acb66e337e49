/*
 * An editable curve panel for WinForms. It draws a chain of cubic Bézier segments whose points and
 * handle offsets live in parallel arrays on a BezierGraph, and lets the mouse select, drag, add,
 * delete and retype points, pan and zoom. Every drawing and hit test goes through the
 * TransferPoint overloads, which map between world coordinates and panel pixels using the X range
 * of the first and last points, a fixed Y range of -1 to 1, and the current zoom and pan. The
 * mouse handlers share hover, drag and selection indices: MouseMove sets _focusedIndex, a left
 * press or click turns it into _selectedIndex and _toDragIndex, and MouseUp ends the drag. Handle
 * edits go through ChangeIncomingVector and ChangeOutgoingVector so that a smooth point keeps its
 * two handles mirrored, and each change repaints and raises events for the host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SysaVel.Bezier
{
    public partial class BezierFigure : UserControl
    {
        /// <summary>
        /// Grid lines from the last paint. DrawGrid replaces both lists on every paint, so they are
        /// current once GridUpdated is raised.
        /// </summary>
        public class Grid
        {
            /// <summary>
            /// Each entry holds a line's pixel X and the world X it marks.
            /// </summary>
            public List<Tuple<int, double>> VerticalLines;
            /// <summary>
            /// Each entry holds a line's pixel Y and the world Y it marks.
            /// </summary>
            public List<Tuple<int, double>> HorizontalLines;
            public Grid()
            {
                VerticalLines = new List<Tuple<int, double>>();
                HorizontalLines = new List<Tuple<int, double>>();

            }



        }
        #region Constructor


        public BezierFigure()
        {
            InitializeComponent();
            // Double buffering draws each repaint off screen first, so the many Invalidate calls
            // during drags and pans do not flicker.
            DoubleBuffered = true;
            MouseMove += new MouseEventHandler(BezierControl_MouseMove);
            MouseDown += new MouseEventHandler(BezierControl_MouseDown);
            MouseUp += new MouseEventHandler(BezierControl_MouseUp);
            MouseClick += new MouseEventHandler(BezierControl_MouseClick);
            GridLines = new Grid();
            Init();

        }

        /// <summary>
        /// Builds a fresh graph holding the default two-point curve from (0,0) to (1,0), with both
        /// points smooth. The start's outgoing handle and the end's incoming handle each point 0.2
        /// up and 0.2 inward. _graph must exist before the array properties are set, because they
        /// write straight into it.
        /// </summary>
        private void Init()
        {
            _graph = new BezierGraph();
            PointsOnCurve = new PointInfo[2];
            InComingVectors = new PointInfo[2];
            OutGoingVectors = new PointInfo[2];
            IsBezier = new bool[2];
            IsCorner = new bool[2];
            PointsOnCurve[0] = new PointInfo(0, 0);
            PointsOnCurve[1] = new PointInfo(1.00, 0);
            InComingVectors[0] = new PointInfo(0, 0);
            InComingVectors[1] = new PointInfo(-0.2, 0.2);
            OutGoingVectors[0] = new PointInfo(0.2, 0.2);
            OutGoingVectors[1] = new PointInfo(0, 0);
            IsBezier[0] = true;
            IsBezier[1] = true;
            IsCorner[0] = false;
            IsCorner[1] = false;
        }
        #endregion

        #region Delegates


        /// <summary>
        /// Says which of the three items kept per index a hover or selection means: the point
        /// itself or the tip of one of its handles.
        /// </summary>
        private enum SelectionType
        {
            OnCurve = 0,
            Incoming = 1,
            Outgoing = 2
        }
        public delegate void PointTypeChangedEventHandler(object sender, PointChangedEventArgs args);
        public delegate void PointPositionChangeEventHandler(object sender, PointChangedEventArgs args);
        public delegate void PointAddRemoveEventHandler(object sender, EventArgs args);
        /// <summary>
        /// Receives world coordinates, not pixels.
        /// </summary>
        public delegate void PointerPositionHandler(double x, double y);
        #endregion
        #region Property

        public Grid GridLines { get; private set; }
        public event EventHandler GridUpdated;
        public event EventHandler DragStarted;
        public event EventHandler DragStopped;
        public event PointerPositionHandler PointSelected;
        public event PointerPositionHandler PointDeSelected;
        public event PointerPositionHandler PointerPosition;
        public event PointAddRemoveEventHandler PointAddRemove;
        public event PointPositionChangeEventHandler PointPositionChange;
        public event PointTypeChangedEventHandler PointTypeChanged;

        /// <summary>
        /// Scales both axes up by 1.2 with no upper limit and leaves the pan as it is.
        /// </summary>
        public void ZoomIn()
        {

            _zoomX *= 1.2;
            _zoomY *= 1.2;
            Invalidate();

        }
        /// <summary>
        /// Divides both zooms by 1.2. X stops at 1, while Y may keep shrinking below 1. If either
        /// curve end then maps inside the panel, the X pan is cleared, so no empty space shows
        /// beside the curve when the view is unpanned.
        /// </summary>
        public void ZoomOut()
        {


            _zoomX /= 1.2;
            if (_zoomX < 1)
            {
                _zoomX = 1;
            }
            _zoomY /= 1.2;
            var PointSt = TransferPoint(_x0, _y0);
            var PointEnd = TransferPoint(_x1, _y1);

            if (PointSt.X > 0 || PointEnd.X < Width)
            {
                _panX = 0;
            }
            Invalidate();

        }

        /// <summary>
        /// Fits the view vertically to the stored Y values and resets X to zoom 1 with no pan.
        /// </summary>
        internal void ZoomAll()
        {
            var Points = new List<PointInfo>();
            Points.AddRange(PointsOnCurve.ToList());
            Points.AddRange(InComingVectors.ToList());
            Points.AddRange(OutGoingVectors.ToList());
            // Handle offsets are mixed in with the absolute point Y values here. The Y pan centres
            // the view on the middle of the values. When the spread is 1 or less, 1 / Diff exceeds
            // 1 and zoomY stays at 1. A zero spread gives Infinity, which also falls back to 1.
            var max = Points.Max(item => item.Y);
            var min = Points.Min(item => item.Y);
            var Diff = max - min;
            ResetPaning();
            Pan(0, (max + min) / 2);
            // For example, Y values from -2 to 2 give Diff 4, zoomY 0.25 and a Y pan of 0.
            _zoomY = 1 / Diff;
            if (1 / Diff > 1) _zoomY = 1;
            // X zoom 1 with the pan cleared shows exactly the curve's X range across the panel
            // width.
            _zoomX = 1;
            Invalidate();
        }

        /// <summary>
        /// Returns to the unzoomed view: first and last point on the panel edges, Y from -1 at the
        /// bottom to 1 at the top.
        /// </summary>
        public void ResetZooming()
        {
            _zoomX = 1;
            _zoomY = 1;
            ResetPaning();
            Invalidate();
        }
        /// <summary>
        /// Adds world offsets to the pan. The X step is undone when it would bring either curve end
        /// inside the panel, while Y is not limited. At zoomX 1 with no pan the ends sit exactly on
        /// the edges, so any X step is undone and only Y moves.
        /// </summary>
        public void Pan(double x, double y)
        {
            double panX = _panX;

            _panX += x;
            var PointEnd = TransferPoint(_x1, _y1);
            var PointSt = TransferPoint(_x0, _y0);
            // For example, with zoomX 2, Width 200, X from 0 to 1 and no prior pan, a step of 0.3
            // puts the start at -120 and the end at 280 and is kept, while a step of 0.6 moves the
            // end to 160 and is reverted.
            if (PointEnd.X < Width || PointSt.X > 0)
            {
                _panX = panX;
            }

            _panY += y;
            Invalidate();
        }
        internal void ResetPaning()
        {
            _panX = 0;
            _panY = 0;
            Invalidate();
        }
        /// <summary>
        /// Counts the curve points. A lookup that throws, such as when there is no array, yields 0,
        /// so the paint loops then draw nothing.
        /// </summary>
        public int NumberOfPoints
        {
            get
            {
                try
                {
                    return PointsOnCurve.Length;
                }
                catch (Exception)
                {
                    return (0);
                }
            }
        }
        /// <summary>
        /// The five arrays below are parallel: index i holds a point, its handle offsets relative
        /// to that point, and its two type flags. The editing code keeps points in ascending X, and
        /// AddPoint's insert position and the drag bounds depend on it.
        /// </summary>
        public PointInfo[] PointsOnCurve
        {
            get
            {
                return _graph.PointsOnCurve;
            }
            set
            {
                _graph.PointsOnCurve = value;
            }
        }
        /// <summary>
        /// Offsets from each point to its incoming handle tip. Index 0's offset is neither drawn
        /// nor part of any segment.
        /// </summary>
        public PointInfo[] InComingVectors
        {
            get
            {
                return _graph.InComingVectors;
            }
            set
            {
                _graph.InComingVectors = value;
            }
        }
        /// <summary>
        /// Offsets to each outgoing handle tip. The last point's offset is neither drawn nor part
        /// of any segment.
        /// </summary>
        public PointInfo[] OutGoingVectors
        {
            get
            {
                return _graph.OutGoingVectors;
            }
            set
            {
                _graph.OutGoingVectors = value;
            }
        }


        /// <summary>
        /// IsBezier and IsCorner together give the point type. Smooth (true, false) mirrors its
        /// handles. Corner (false, true) draws with no handles. Bezier corner (true, true) keeps
        /// two independent handles.
        /// </summary>
        public bool[] IsBezier
        {
            get
            {
                return _graph.IsBezier;
            }
            set
            {
                _graph.IsBezier = value;
            }
        }
        public bool[] IsCorner
        {
            get
            {
                return _graph.IsCorner;
            }
            set
            {
                _graph.IsCorner = value;
            }
        }
        #endregion
        #region PrivateProperty
        private double _panX;
        private double _panY;
        private BezierGraph _graph;
        /// <summary>
        /// _x0 and _x1 take the view's world X range from the first and last points, so changing
        /// those points' X changes the mapping itself.
        /// </summary>
        private double _x0
        {
            get
            {
                return _graph.PointsOnCurve[0].X;
            }
        }
        private double _x1
        {
            get
            {
                return _graph.PointsOnCurve.Last().X;
            }
        }
        /// <summary>
        /// The Y range is fixed, so at zoomY 1 the panel shows Y from -1 at the bottom to 1 at the
        /// top.
        /// </summary>
        private double _y0 = -1, _y1 = 1;
        private double _zoomX = 1, _zoomY = 1;
        /// <summary>
        /// Set while the left button drags over empty space; MouseMove then pans.
        /// </summary>
        bool _isPaning = false;
        /// <summary>
        /// Corners of the zoom rectangle in panel pixels, set by MouseDown and MouseMove while Zoom
        /// is on.
        /// </summary>
        private Point _startZoom = new Point(-1, -1);
        private Point _endZoom = new Point(-1, -1);
        private bool _zooming = false;
        /// <summary>
        /// Makes the first DrawGrid call run ZoomAll once.
        /// </summary>
        private bool _firstLoad = true;
        private bool _isDragging = false;
        /// <summary>
        /// _toDragIndex is the item being dragged, or -1. _focusedIndex is the hovered item, with
        /// _selectionType saying which kind. _selectedIndex and _selectedIndexType keep the last
        /// pressed item for the SetPoint methods and for the highlight in OnPaint.
        /// </summary>
        private int _toDragIndex = -1;
        private int _focusedIndex = -1;
        private int _selectedIndex = -1;
        private SelectionType _selectionType;
        private SelectionType _selectedIndexType;
        private bool _zoom = false;
        /// <summary>
        /// Pixel point on the curve under the pointer, or Point.Empty. A right click offers Add
        /// only when it is set.
        /// </summary>
        private Point _adjacentPoint;
        /// <summary>
        /// Last pointer position during a pan, in pixels.
        /// </summary>
        private Point _lastPan;
        // The last context menu shown, released when the next one is made.
        private ContextMenu _menu;

        #endregion

        /// <summary>
        /// Turns rectangle zoom mode on or off. Turning it off also drops a rectangle being drawn,
        /// so OnPaint stops showing it.
        /// </summary>
        public bool Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                _zoom = value;
                if (!value)
                    _zooming = false;
            }
        }
        /// <summary>
        /// Swaps in another graph. All array properties then read and write the new one, and _x0
        /// and _x1 follow its end points.
        /// </summary>
        public void SetPath(BezierGraph graph)
        {
            _graph = graph;
            Invalidate();

        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _panX = 0;
            _panY = 0;
        }
        /// <summary>
        /// Handles right clicks for the context menus and left clicks for selection. The hover
        /// state left by MouseMove decides the case, and no focused item means a click on empty
        /// space.
        /// </summary>
        private void BezierControl_MouseClick(object sender, MouseEventArgs e)
        {
            var pointer = TransferPoint(e.X, e.Y);
            if (e.Button == MouseButtons.Right && Cursor != Cursors.No)
            {
                // Add is offered only when no item is hovered and MouseMove last found the pointer
                // within 3 pixels of the curve.
                if (_focusedIndex == -1 && !_adjacentPoint.IsEmpty)
                {
                    // Each new menu releases the previous one held in _menu.
                    _menu?.Dispose();
                    var contextMenu = _menu = new ContextMenu();
                    contextMenu.MenuItems.Add(new MenuItem("Add", (g, p) =>
                    {
                        AddPoint(e);


                    }));
                    contextMenu.Show(this, e.Location);
                }
            }

            // A click of either button on empty space clears the selection and reports the clicked
            // world position through PointDeSelected.
            if (_focusedIndex == -1)
            {
                _selectedIndex = -1;
                PointDeSelected?.Invoke(pointer.X, pointer.Y);
                Invalidate();
                return;
            }
            else
            {
                if (e.Button == MouseButtons.Left && _focusedIndex != -1)
                {
                    _toDragIndex = _focusedIndex;
                    Invalidate();

                    // PointSelected gets absolute world coordinates: a handle's stored offset plus
                    // its point.
                    if (_selectionType == SelectionType.Incoming)
                        PointSelected?.Invoke(InComingVectors[_toDragIndex].X + PointsOnCurve[_toDragIndex].X, InComingVectors[_toDragIndex].Y + PointsOnCurve[_toDragIndex].Y);
                    else if (_selectionType == SelectionType.Outgoing)
                        PointSelected?.Invoke(OutGoingVectors[_toDragIndex].X + PointsOnCurve[_toDragIndex].X, OutGoingVectors[_toDragIndex].Y + PointsOnCurve[_toDragIndex].Y);
                    else PointSelected?.Invoke(PointsOnCurve[_toDragIndex].X, PointsOnCurve[_toDragIndex].Y);

                }
                if (e.Button == MouseButtons.Right && _focusedIndex != -1)
                {
                    // The menu actions run later, after _focusedIndex has been reset below, so
                    // they use this copy of the index.
                    var focusedIndex = _focusedIndex;
                    if (_selectionType == SelectionType.OnCurve)
                    {
                        _menu?.Dispose();
                        var menu = _menu = new ContextMenu();

                        // Makes the point smooth and lays both handles flat (Y 0), each reaching
                        // halfway toward the facing handle tip of the neighbour. For example,
                        // points at 0.2, 0.5 and 0.8, with a previous outgoing offset of 0.1 and a
                        // next incoming offset of -0.1, give x = 0.5 × (-0.1 + 0.8 - 0.5) = 0.1
                        // and incomingX = -0.5 × (0.5 - 0.2 - 0.1) = -0.1.
                        var bezier = new MenuItem("Bezier", (g, o) =>
                        {
                            IsBezier[focusedIndex] = true;
                            IsCorner[focusedIndex] = false;
                            double x = 0;
                            double incomingX = 0;
                            double y = 0;
                            // The first-index and last-index branches fill in only the handle that
                            // leads into a segment.
                            if (focusedIndex == 0)
                            {
                                x = 0.5 * (PointsOnCurve[1].X + InComingVectors[1].X - PointsOnCurve[0].X);
                            }
                            else if (focusedIndex == PointsOnCurve.Length - 1)
                            {
                                incomingX = -0.5 * (PointsOnCurve[focusedIndex].X - PointsOnCurve[focusedIndex - 1].X -
                                                   OutGoingVectors[focusedIndex - 1].X);
                            }
                            else
                            {
                                x = 0.5 * (InComingVectors[focusedIndex + 1].X + PointsOnCurve[focusedIndex + 1].X -
                                                 PointsOnCurve[focusedIndex].X);
                                incomingX = -0.5 * (PointsOnCurve[focusedIndex].X - PointsOnCurve[focusedIndex - 1].X -
                                                   OutGoingVectors[focusedIndex - 1].X);


                            }
                            // Order matters for a smooth point. ChangeOutgoingVector runs last and
                            // mirrors onto the incoming handle, so for the interior points this
                            // item is offered for, both handles end up as ±x, and incomingX is
                            // overwritten.
                            ChangeIncomingVector(focusedIndex, incomingX, y);
                            ChangeOutgoingVector(focusedIndex, x, y);
                            Invalidate();
                            PointTypeChanged?.Invoke(this, new PointChangedEventArgs(focusedIndex));



                        });
                        // Zeroes both handles. With IsCorner set and IsBezier clear, OnPaint uses
                        // the point itself as the control point and hides its handles, so a
                        // segment between two such corners is straight.
                        var corner = new MenuItem("Corner", (aw, g) =>
                        {
                            IsBezier[focusedIndex] = false;
                            IsCorner[focusedIndex] = true;
                            ChangeIncomingVector(focusedIndex, 0, 0);
                            ChangeOutgoingVector(focusedIndex, 0, 0);
                            Invalidate();
                            PointTypeChanged?.Invoke(this, new PointChangedEventArgs(focusedIndex));


                        });
                        // Uses the same halfway handle lengths as Bezier. With IsCorner set, the
                        // Change methods do not mirror, so both computed handles stay and can
                        // later be dragged apart. On the first point only the outgoing handle gets
                        // a length, and on the last only the incoming one.
                        var bezierCorner = new MenuItem("Bezier Corner", (ax, g) =>
                        {
                            IsBezier[focusedIndex] = true;
                            IsCorner[focusedIndex] = true;
                            double x = 0;
                            double incomingX = 0;
                            double y = 0;
                            if (focusedIndex == 0)
                            {
                                x = 0.5 * (PointsOnCurve[1].X + InComingVectors[1].X - PointsOnCurve[0].X);
                            }
                            else if (focusedIndex == PointsOnCurve.Length - 1)
                            {
                                incomingX = -0.5 * (PointsOnCurve[focusedIndex].X - PointsOnCurve[focusedIndex - 1].X -
                                                   OutGoingVectors[focusedIndex - 1].X);
                            }
                            else
                            {
                                x = 0.5 * (InComingVectors[focusedIndex + 1].X + PointsOnCurve[focusedIndex + 1].X -
                                                 PointsOnCurve[focusedIndex].X);
                                incomingX = -0.5 * (PointsOnCurve[focusedIndex].X - PointsOnCurve[focusedIndex - 1].X -
                                                   OutGoingVectors[focusedIndex - 1].X);


                            }
                            ChangeIncomingVector(focusedIndex, incomingX, y);
                            ChangeOutgoingVector(focusedIndex, x, y);
                            Invalidate();
                            PointTypeChanged?.Invoke(this, new PointChangedEventArgs(focusedIndex));

                        });
                        // Removes the index from all five arrays through the property setters,
                        // keeping them parallel. It is offered only for interior points, so the
                        // first and last point, which set the X range, remain.
                        var delete = new MenuItem("Delete", delegate (object ab, EventArgs g)
                        {
                            try
                            {
                                IsBezier = IsBezier.Where((item, idx) => idx != (focusedIndex)).ToArray();
                                IsCorner = IsCorner.Where((item, idx) => idx != (focusedIndex)).ToArray();
                                PointsOnCurve = PointsOnCurve.Where((item, idx) => idx != (focusedIndex)).ToArray();
                                OutGoingVectors = OutGoingVectors.Where((item, idx) => idx != (focusedIndex)).ToArray();
                                InComingVectors = InComingVectors.Where((item, idx) => idx != (focusedIndex)).ToArray();
                                // The selection stays on its point: one past the deleted point moves
                                // down with it, and the deleted point itself is no longer selected.
                                if (_selectedIndex == focusedIndex) _selectedIndex = -1;
                                else if (_selectedIndex > focusedIndex) _selectedIndex--;
                                Invalidate();
                                PointAddRemove?.Invoke(this, new EventArgs());

                            }
                            catch (Exception)
                            {
                            }

                        });

                        // The item matching the point's current type is greyed out.
                        if (IsBezier[_focusedIndex] && !IsCorner[_focusedIndex])
                        {
                            bezier.Enabled = false;
                        }

                        if (!IsBezier[_focusedIndex] && IsCorner[_focusedIndex])
                        {
                            corner.Enabled = false;
                        }
                        if (IsBezier[_focusedIndex] && IsCorner[_focusedIndex])
                        {
                            bezierCorner.Enabled = false;
                        }

                        // End points get only Corner and Bezier Corner, so they cannot be deleted
                        // or made smooth from this menu.
                        if (focusedIndex != 0 && focusedIndex != (NumberOfPoints - 1))
                        {
                            menu.MenuItems.Add(bezier);
                            menu.MenuItems.Add(corner);
                            menu.MenuItems.Add(bezierCorner);
                            menu.MenuItems.Add(delete);
                        }
                        else
                        {
                            menu.MenuItems.Add(corner);
                            menu.MenuItems.Add(bezierCorner);
                        }
                        menu.Show(this, e.Location);
                    }
                }





                // Clears the hover so the next MouseMove hit test starts fresh. The menu actions
                // above hold their own copy.
                _focusedIndex = -1;


            }


        }
        /// <summary>
        /// Evaluates the curve at the pointer's world X through _graph.Eval and maps that back to
        /// pixels. It returns that pixel point when it lies less than 3 pixels above or below the
        /// pointer, otherwise Point.Empty. Only the vertical distance counts.
        /// </summary>
        private Point FindNearestPointOnCurve(Point p)
        {
            var world = TransferPoint(p);
            var y = _graph.Eval(world.X);
            var point = TransferPoint(world.X, y);
            if (Math.Abs(p.Y - point.Y) < 3)
            {
                return point;

            }
            else return Point.Empty;
        }

        /// <summary>
        /// Inserts a smooth point at the clicked world position. Neighbouring handles that would
        /// cross it are shortened, and the new point gets short handles sized to its gaps.
        /// </summary>
        private void AddPoint(MouseEventArgs e)
        {
            var newPoint = TransferPoint(e.Location);
            _adjacentPoint = FindNearestPointOnCurve(e.Location);

            if (!_adjacentPoint.IsEmpty)
            {
                // prevIndex and nextIndex are the points on either side of the click, found from
                // the first point with larger X.
                var prevIndex = PointsOnCurve.ToList().FindIndex(item => item.X > newPoint.X) - 1;
                var outGoingNear = OutGoingVectors[prevIndex].X + PointsOnCurve[prevIndex].X;

                var nextIndex = PointsOnCurve.ToList().FindIndex(item => item.X > newPoint.X);
                var incomingNear = InComingVectors[nextIndex].X + PointsOnCurve[nextIndex].X;
                // A neighbour's handle tip that lies past the new X is pulled back to half the
                // distance between its point and the new X, keeping its Y. For example, a previous
                // point at 0.4 with outgoing offset 0.2 (tip at 0.6) and a click at 0.5 gets
                // offset 0.05.
                if (newPoint.X < outGoingNear)
                {
                    ChangeOutgoingVector(prevIndex, (newPoint.X - PointsOnCurve[prevIndex].X) / 2, OutGoingVectors[prevIndex].Y);
                }
                if (newPoint.X > incomingNear)
                {
                    ChangeIncomingVector(nextIndex, (newPoint.X - PointsOnCurve[nextIndex].X) / 2, InComingVectors[nextIndex].Y);
                }
            }

            // The new point goes in before the first point to its right, keeping ascending X.
            // index is its position in every array.
            var list = PointsOnCurve.ToList();
            var index = list.FindIndex(item => item.X > newPoint.X);
            list.Insert(index, newPoint);
            PointsOnCurve = list.ToArray();



            // Each new handle gets at most half the distance to the nearer neighbour and at most
            // 0.05 in X. For example, a point at 0.5 between 0.4 and 0.9 gives half gaps 0.05 and
            // 0.2, so the handles are (0.05, 0.02) and (-0.05, -0.02), mirror images as a smooth
            // point needs.
            double halfGapAfter = (PointsOnCurve[index + 1].X - newPoint.X) / 2;
            double halfGapBefore = (newPoint.X - PointsOnCurve[index - 1].X) / 2;
            var mindiff = Math.Min(halfGapBefore, halfGapAfter);
            var listout = OutGoingVectors.ToList();
            listout.Insert(index, new PointInfo(Math.Min(mindiff, 0.05), 0.02));
            OutGoingVectors = listout.ToArray();

            var listIn = InComingVectors.ToList();
            listIn.Insert(index, new PointInfo(Math.Max(-mindiff, -0.05), -0.02));
            InComingVectors = listIn.ToArray();


            // The flags go in at the same index so the five arrays stay parallel. true and false
            // make the new point smooth.
            var listBezier = IsBezier.ToList();
            listBezier.Insert(index, true);
            IsBezier = listBezier.ToArray();

            var listCorner = IsCorner.ToList();
            listCorner.Insert(index, false);
            IsCorner = listCorner.ToArray();

            Invalidate();
            PointAddRemove?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Every release ends any drag and pan and raises DragStopped, even when nothing was
        /// dragged. A zoom rectangle in progress is applied here.
        /// </summary>
        private void BezierControl_MouseUp(object sender, MouseEventArgs e)
        {
            _isDragging = false;
            _toDragIndex = -1;
            DragStopped?.Invoke(this, new EventArgs());
            _isPaning = false;
            if (_zooming)
            {
                _zooming = false;
                var PointSt = TransferPoint(_startZoom);
                var PointEnd = TransferPoint(_endZoom);
                var diff = PointEnd - PointSt;
                // The zoom is chosen so that the dragged rectangle's width and height fill the
                // panel. Both corners are converted with the old zoom and pan, before these lines
                // replace them. The pan puts the rectangle's centre at the panel's centre, which
                // for X is the middle of [_x0, _x1]. A rectangle with no width or height keeps
                // the view.
                if (diff.X != 0 && diff.Y != 0)
                {
                    // For example, with Width 200, X from 0 to 1 and no zoom or pan, a drag from
                    // pixel 50 to 150 converts to world 0.25 and 0.75. That gives zoomX = 1 / 0.5
                    // = 2 and panX = 0.5 - 0.5 / 2 = 0.25, which maps 0.25 to pixel 0 and 0.75 to
                    // pixel 200.
                    _zoomX = (_x1 - _x0) / Math.Abs(diff.X);
                    _zoomY = (_y1 - _y0) / Math.Abs(diff.Y);
                    _panX = (PointSt.X + PointEnd.X) / 2 - (_x0 + _x1) / 2 / _zoomX;
                    _panY = (PointSt.Y + PointEnd.Y) / 2;
                }
                Invalidate();
            }

        }
        /// <summary>
        /// A left press does one of three things. In Zoom mode it starts a rectangle. Over a
        /// hovered item it starts a drag and makes that item the selection. Over empty space it
        /// starts panning. Other buttons do nothing here.
        /// </summary>
        private void BezierControl_MouseDown(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Left && Zoom)
            {
                // The end corner starts on the start one, so a release without a move has no extent.
                _startZoom = _endZoom = new Point(e.X, e.Y);
                _zooming = true;
            }
            else if (e.Button == MouseButtons.Left)
            {

                // _focusedIndex comes from the hit test in the last MouseMove.
                if (_focusedIndex != -1)
                {
                    _toDragIndex = _focusedIndex;
                    _selectedIndex = _focusedIndex;
                    _selectedIndexType = _selectionType;
                }
                else
                {
                    if (!_isPaning)
                    {
                        Cursor = Cursors.Hand;
                        _isPaning = true;
                       _lastPan = new Point(e.X, e.Y);
                    }
                }

            }
        }
        /// <summary>
        /// Every move first reports the world pointer position. Then it grows a zoom rectangle, or
        /// hit-tests and pans when no drag is active, or moves the dragged item.
        /// </summary>
        private void BezierControl_MouseMove(object sender, MouseEventArgs e)
        {
            var pointer = TransferPoint(e.Location);
            PointerPosition?.Invoke(pointer.X, pointer.Y);
            if (Zoom && _zooming)
            {
                _endZoom = e.Location;
                // The end corner is held inside the panel, so the rectangle never reaches past its
                // edges.
                if (_endZoom.X < 0) _endZoom.X = 0;
                else if (_endZoom.X > Width) _endZoom.X = Width - 1;
                if (_endZoom.Y < 0) _endZoom.Y = 0;
                else if (_endZoom.Y > Height) _endZoom.Y = Height - 1;
                Invalidate();

            }
            else if (_toDragIndex == -1)
            {
                try
                {
                    // Curve points are tested first, then outgoing tips, then incoming tips, so
                    // where they overlap the earlier kind wins. Tips are tested at point plus
                    // offset, and _selectionType records which test hit.
                    _focusedIndex = FindNearestPoint(PointsOnCurve, e.Location);
                    _selectionType = SelectionType.OnCurve;
                    if (_focusedIndex == -1)
                    {
                        this._focusedIndex = this.FindNearestPoint(OutGoingVectors.Select((point, index) => point += PointsOnCurve[index]).ToArray(), e.Location);
                        _selectionType = SelectionType.Outgoing;
                    }
                    if (_focusedIndex == -1)
                    {
                        this._focusedIndex = this.FindNearestPoint(InComingVectors.Select((point, index) => point += PointsOnCurve[index]).ToArray(), e.Location);
                        _selectionType = SelectionType.Incoming;
                    }

                    if (_focusedIndex != -1)
                    {
                        Cursor = Cursors.Hand;
                    }
                    else if (_isPaning)
                    {
                        Cursor = Cursors.Hand;
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                        // The near-curve point used by the right-click Add item is refreshed only
                        // while nothing is hovered and no pan runs.
                        _adjacentPoint = FindNearestPointOnCurve(e.Location);

                    }
                    if (_isPaning)
                    {
                        // Both positions are converted with the same pan, so their world
                        // difference is how far the content must shift to stay under the pointer.
                        // _lastPan then moves on, so each move pans by its own step only.
                        var lastPoint = TransferPoint(_lastPan);
                        Pan(lastPoint.X- pointer.X, lastPoint.Y - pointer.Y);
                        _lastPan = e.Location;
                    }
                }
                catch (Exception)
                {

                }
            }
            else if (_toDragIndex != -1)
            {
                // DragStarted is raised once, on the first move after a press on an item.
                if (!_isDragging)
                {
                    DragStarted?.Invoke(this, new EventArgs());
                    _isDragging = true;
                }
                if (_selectionType == SelectionType.OnCurve)
                {
                    // Y always follows the pointer. The first and last point never change X here.
                    PointsOnCurve[_toDragIndex].Y = pointer.Y;
                    if (_toDragIndex != 0 && _toDragIndex != (NumberOfPoints - 1))
                    {

                        // An interior point moves in X only if, at the new X, its own handle tips
                        // stay between its neighbours and it stays between the neighbours' facing
                        // tips; otherwise only Y moves. For example, neighbours at 0.2 and 0.8
                        // with facing offsets 0.1 and -0.1, and own offsets ±0.1, allow X strictly
                        // between 0.3 and 0.7.
                        if ((pointer.X + OutGoingVectors[_toDragIndex].X - PointsOnCurve[_toDragIndex + 1].X < 0) && (pointer.X + InComingVectors[_toDragIndex].X> PointsOnCurve[_toDragIndex - 1].X))
                        {
                            if ((pointer.X -PointsOnCurve[_toDragIndex + 1].X - InComingVectors[_toDragIndex + 1].X < 0) && ((pointer.X) > PointsOnCurve[_toDragIndex - 1].X + OutGoingVectors[_toDragIndex - 1].X))
                            {
                                PointsOnCurve[_toDragIndex].X = pointer.X;
                            }
                        }
                    }

                }
                if (_selectionType == SelectionType.Incoming)
                {

                    // mirroredTip is the pointer mirrored through the point, which is where a smooth
                    // point's outgoing tip would land. It must stay left of the next point. If any
                    // bound fails, only the handle's Y follows the pointer.
                    var diff = pointer - PointsOnCurve[_toDragIndex];
                    var mirroredHandle = -diff;
                    var mirroredTip = mirroredHandle + PointsOnCurve[_toDragIndex];
                    bool mirroredTipFits = true;
                    if (_toDragIndex < NumberOfPoints - 1)
                        mirroredTipFits = mirroredTip.X < PointsOnCurve[_toDragIndex + 1].X;
                    if (( pointer.X - PointsOnCurve[_toDragIndex].X < 0) && ((pointer.X) > PointsOnCurve[_toDragIndex - 1].X) && mirroredTipFits)
                    {
                        InComingVectors[_toDragIndex] = pointer - PointsOnCurve[_toDragIndex];
                    }
                    else
                    {
                        InComingVectors[_toDragIndex].Y = (pointer.Y - PointsOnCurve[_toDragIndex].Y);
                    }

                    // A smooth point copies the negated incoming offset to its outgoing one,
                    // except on the last point, which has no outgoing segment.
                    if (IsBezier[_toDragIndex] && !IsCorner[_toDragIndex])
                    {
                        if (_toDragIndex != (NumberOfPoints - 1))
                        {
                            OutGoingVectors[_toDragIndex] = -InComingVectors[_toDragIndex];
                        }
                    }
                }
                if (_selectionType == SelectionType.Outgoing)
                {

                    // Mirrors the incoming case: the tip must stay right of its point and left of
                    // the next point, and the mirrored tip must stay right of the previous point.
                    var diff = pointer - PointsOnCurve[_toDragIndex];
                    var mirroredHandle = -diff;
                    var mirroredTip = mirroredHandle + PointsOnCurve[_toDragIndex];
                    bool mirroredTipFits = true;
                    if (_toDragIndex > 0)
                        mirroredTipFits = mirroredTip.X > PointsOnCurve[_toDragIndex - 1].X;
                    if ((pointer.X - PointsOnCurve[_toDragIndex].X > 0) && ((pointer.X) < PointsOnCurve[_toDragIndex + 1].X) && mirroredTipFits)
                    {
                        OutGoingVectors[_toDragIndex] = pointer - PointsOnCurve[_toDragIndex];
                    }
                    else
                    {
                        OutGoingVectors[_toDragIndex].Y = (pointer.Y - PointsOnCurve[_toDragIndex].Y);
                    }
                    // A smooth point copies the negated outgoing offset to its incoming one,
                    // except on the first point.
                    if (IsBezier[_toDragIndex] && !IsCorner[_toDragIndex])
                    {
                        if (_toDragIndex != 0)
                        {
                            InComingVectors[_toDragIndex] = -OutGoingVectors[_toDragIndex];
                        }
                    }

                }

                Invalidate();
                // Raised on every move of a drag, with the dragged index.
                PointPositionChange?.Invoke(this, new PointChangedEventArgs(_toDragIndex));


            }


        }
        /// <summary>
        /// Converts each world point to pixels. It returns the first index whose pixel lies less
        /// than 4 pixels away on both axes, a 7 by 7 square around the pointer, or -1 when none
        /// does.
        /// </summary>
        private int FindNearestPoint(PointInfo[] points, Point p)
        {
            IEnumerable<Point> convertedPoints = points.Select(item =>
            {
                var sI = TransferPoint(item.X, item.Y);
                return new Point(sI.X, sI.Y);
            });
            return convertedPoints.ToList().FindIndex(item => Math.Abs(item.X - p.X) < 4 && Math.Abs(item.Y - p.Y) < 4);
        }
        /// <summary>
        /// Edits only the X of the selected item and passes its current absolute Y, which for a
        /// handle is offset plus point. SetPointPosition then applies its bounds. Nothing happens
        /// when there is no selection.
        /// </summary>
        internal void SetPointX(double x)
        {
            if (_selectedIndex != -1)
            {
                if (_selectedIndexType == SelectionType.OnCurve)
                {
                    SetPointPosition(x, PointsOnCurve[_selectedIndex].Y);
                }
                else if (_selectedIndexType == SelectionType.Incoming)
                {
                    SetPointPosition(x, InComingVectors[_selectedIndex].Y + PointsOnCurve[_selectedIndex].Y);
                }
                else if (_selectedIndexType == SelectionType.Outgoing)
                {
                    SetPointPosition(x, OutGoingVectors[_selectedIndex].Y + PointsOnCurve[_selectedIndex].Y);
                }
            }
        }
        /// <summary>
        /// Counterpart of the method above for Y, keeping the item's absolute X.
        /// </summary>
        internal void SetPointY(double y)
        {
            if (_selectedIndex != -1)
            {
                if (_selectedIndexType == SelectionType.OnCurve)
                {
                    SetPointPosition(PointsOnCurve[_selectedIndex].X, y);
                }
                else if (_selectedIndexType == SelectionType.Incoming)
                {
                    SetPointPosition(InComingVectors[_selectedIndex].X + PointsOnCurve[_selectedIndex].X, y);
                }
                else if (_selectedIndexType == SelectionType.Outgoing)
                {
                    SetPointPosition(OutGoingVectors[_selectedIndex].X + PointsOnCurve[_selectedIndex].X, y);
                }
            }
        }
        /// <summary>
        /// Writes a point's X directly with only an index range check. Neither neighbour order nor
        /// handles are checked and no event is raised. An out-of-range index still repaints.
        /// </summary>
        public void SetPointX(int pointIndex, double x)
        {
            if (pointIndex >= 0 && pointIndex < PointsOnCurve.Length)
            {
                PointsOnCurve[pointIndex].X = x;
            }
            Invalidate();

        }
        /// <summary>
        /// Same as the X variant, for Y.
        /// </summary>
        public void SetPointY(int pointIndex, double y)
        {
            if (pointIndex >= 0 && pointIndex < PointsOnCurve.Length)
            {
                PointsOnCurve[pointIndex].Y = y;
            }
            Invalidate();
        }
        /// <summary>
        /// Maps the current X range [_x0, _x1] linearly onto [x0, x1]. Points are shifted and
        /// scaled and handle offsets only scaled, so the curve's shape stretches with the axis. An
        /// empty or reversed target range is ignored.
        /// </summary>
        public void SetXRange(double x0, double x1)
        {
            if (x0 >= x1) return;
            double scaleFactor = (x1 - x0) / (_x1 - _x0);
            // _x0 reads PointsOnCurve[0], which the loop's first pass rewrites, so it is saved
            // first. For example, from 0..1 to 0..2 the scale is 2, a point at 0.5 goes to 1.0,
            // and a handle offset of 0.1 becomes 0.2.
            double deltaFactor = _x0;
            for (int i = 0; i < PointsOnCurve.Length; i++)
            {
                PointsOnCurve[i].X = (PointsOnCurve[i].X - deltaFactor) * scaleFactor + x0;
                InComingVectors[i].X *= scaleFactor;
                OutGoingVectors[i].X *= scaleFactor;
            }
            Invalidate();

        }
        /// <summary>
        /// Moves the selected item to absolute world coordinates, then raises PointPositionChange.
        /// End-point edits and refused point moves return before the event. A refused handle move
        /// leaves the handle as it was but still raises it.
        /// </summary>
        public void SetPointPosition(double x, double y)
        {
            if (_selectedIndex != -1)
            {
                if (_selectedIndexType == SelectionType.OnCurve)
                {
                    // End points take only the new Y.
                    if (_selectedIndex == 0 || _selectedIndex == (NumberOfPoints - 1))
                    {
                        PointsOnCurve[_selectedIndex].Y = y;

                        Invalidate();
                        return;
                    }
                    if (_selectedIndex != 0)
                    {
                        // A target beyond either neighbour is refused entirely, Y included.
                        // Landing exactly on a neighbour's X is allowed.
                        if (PointsOnCurve[_selectedIndex - 1].X > x)
                        {
                            return;
                        }
                    }
                    if (_selectedIndex != (NumberOfPoints - 1))
                    {
                        if (PointsOnCurve[_selectedIndex + 1].X < x)
                        {
                            return;
                        }
                    }
                    // If the target passes the previous point's outgoing tip, that handle shrinks
                    // to half the new gap and this point's incoming handle gets the opposite
                    // length, both keeping their Y. For example, a previous point at 0.2 with its
                    // tip at 0.4 and x = 0.3 gives offsets 0.05 and -0.05.
                    if (_selectedIndex != 0)
                    {
                        double outgoingNear = OutGoingVectors[_selectedIndex - 1].X + PointsOnCurve[_selectedIndex - 1].X;
                        if (x < outgoingNear)
                        {
                            ChangeOutgoingVector(_selectedIndex - 1, (x - (PointsOnCurve[_selectedIndex - 1].X)) / 2, OutGoingVectors[_selectedIndex - 1].Y);
                            ChangeIncomingVector(_selectedIndex, -(x - (PointsOnCurve[_selectedIndex - 1].X)) / 2, InComingVectors[_selectedIndex].Y);
                        }
                    }
                    // Likewise on the right: the next incoming handle becomes half the gap, which
                    // is negative, and this point's outgoing handle gets its negation.
                    if (_selectedIndex != (NumberOfPoints - 1))
                    {
                        double incomingNear = InComingVectors[_selectedIndex + 1].X + PointsOnCurve[_selectedIndex + 1].X;
                        if (x > incomingNear)
                        {
                            ChangeIncomingVector(_selectedIndex + 1, (x - (PointsOnCurve[_selectedIndex + 1].X)) / 2, InComingVectors[_selectedIndex + 1].Y);
                            ChangeOutgoingVector(_selectedIndex, -InComingVectors[_selectedIndex + 1].X, OutGoingVectors[_selectedIndex].Y);
                        }
                    }
                    PointsOnCurve[_selectedIndex].X = x;
                    PointsOnCurve[_selectedIndex].Y = y;





                }
                if (_selectedIndexType == SelectionType.Incoming)
                {
                    // np is x mirrored through the point, which is where a smooth point's opposite
                    // tip would land. For the incoming handle it must stay left of the next point.
                    double np = 2 * PointsOnCurve[_selectedIndex].X - x;
                    if (_selectedIndex == 0)
                    {
                        if (x < PointsOnCurve[_selectedIndex + 1].X && np < (PointsOnCurve[_selectedIndex + 1].X))
                        {
                            ChangeIncomingVector(_selectedIndex, x - PointsOnCurve[_selectedIndex].X, y - PointsOnCurve[_selectedIndex].Y);
                        }

                    }
                    else if (_selectedIndex == NumberOfPoints - 1)
                    {
                        if (x > PointsOnCurve[_selectedIndex - 1].X)
                        {
                            ChangeIncomingVector(_selectedIndex, x - PointsOnCurve[_selectedIndex].X, y - PointsOnCurve[_selectedIndex].Y);
                        }
                    }
                    else
                    if (x > PointsOnCurve[_selectedIndex - 1].X && x < PointsOnCurve[_selectedIndex + 1].X && np < (PointsOnCurve[_selectedIndex + 1].X))
                    {
                        ChangeIncomingVector(_selectedIndex, x - PointsOnCurve[_selectedIndex].X, y - PointsOnCurve[_selectedIndex].Y);
                    }

                }
                if (_selectedIndexType == SelectionType.Outgoing)
                {
                    // For the outgoing handle the mirror must stay right of the previous point. On
                    // the first point only the next point bounds the tip.
                    double np = 2 * PointsOnCurve[_selectedIndex].X - x;
                    if (_selectedIndex == 0)
                    {
                        if (x < PointsOnCurve[_selectedIndex + 1].X)
                        {
                            ChangeOutgoingVector(_selectedIndex, x - PointsOnCurve[_selectedIndex].X, y - PointsOnCurve[_selectedIndex].Y);
                        }

                    }
                    else if (_selectedIndex == NumberOfPoints - 1)
                    {
                        if (x > PointsOnCurve[_selectedIndex - 1].X && np > (PointsOnCurve[_selectedIndex - 1].X))
                        {
                            ChangeOutgoingVector(_selectedIndex, x - PointsOnCurve[_selectedIndex].X, y - PointsOnCurve[_selectedIndex].Y);
                        }
                    }
                    else
                    if (x > PointsOnCurve[_selectedIndex - 1].X && x < PointsOnCurve[_selectedIndex + 1].X && np > (PointsOnCurve[_selectedIndex - 1].X))
                    {
                        ChangeOutgoingVector(_selectedIndex, x - PointsOnCurve[_selectedIndex].X, y - PointsOnCurve[_selectedIndex].Y);
                    }
                }
                PointPositionChange?.Invoke(this, new PointChangedEventArgs(_selectedIndex));
                Invalidate();

            }
        }
        /// <summary>
        /// Sets an outgoing offset. On a smooth point other than the first, the incoming offset
        /// becomes its negation, so the two tips stay on a line through the point at equal
        /// distance.
        /// </summary>
        private void ChangeOutgoingVector(int index, double x, double y)
        {
            OutGoingVectors[index].X = x;
            OutGoingVectors[index].Y = y;
            if (index != 0)
            {
                if (IsBezier[index] && !IsCorner[index])
                    InComingVectors[index] = -OutGoingVectors[index];
            }
        }
        /// <summary>
        /// The mirror of ChangeOutgoingVector: on a smooth point other than the last, the outgoing
        /// offset becomes the negated incoming one.
        /// </summary>
        private void ChangeIncomingVector(int index, double x, double y)
        {
            InComingVectors[index].X = x;
            InComingVectors[index].Y = y;
            if (index != (NumberOfPoints - 1))
            {
                if (IsBezier[index] && !IsCorner[index])
                    OutGoingVectors[index] = -InComingVectors[index];
            }
        }

        /// <summary>
        /// Maps world coordinates to panel pixels. It subtracts the pan, multiplies by the zoom,
        /// then spreads [_x0, _x1] across the width and [_y0, _y1] up the height, with Y flipped so
        /// larger values sit higher. For example, with a 200 by 200 panel, X from 0 to 1 and no
        /// zoom or pan, (0.5, 0) goes to (100, 100) and (1, 1) to (200, 0).
        /// </summary>
        private Point TransferPoint(double x, double y)
        {
            int theX = 0;
            int theY = 0;
            x -= _panX;
            y -= _panY;
            x *= _zoomX;
            y *= _zoomY;
            double _x = x - _x0;
            double _y = y - _y0;

            double diffX = _x1 - _x0;
            double diffY = _y1 - _y0;

            double rateX = _x / diffX;
            double rateY = _y / diffY;

            // This equals rateX × Width, rounded up.
            theX = (int)Math.Ceiling((rateX - 0.5) * Width + Width * 0.5);

            theY = (int)Math.Ceiling(Height - (rateY * Height));



            return new Point(theX, theY);

        }


        /// <summary>
        /// Maps panel pixels back to world coordinates by running the other overload's steps in
        /// reverse: scale to the ranges, divide by the zoom, add the pan. With _y0 = -1 and _y1 =
        /// 1, the Y line undoes the flip, giving 1 at the top row and -1 at the bottom.
        /// </summary>
        private PointInfo TransferPoint(int x, int y)
        {
            double theX = 0;
            double theY = 0;


            var rateX = (double)x / Width;


            var rateY = (double)y / Height;

            double diffX = _x1 - _x0;
            double diffY = _y1 - _y0;





            theX = diffX * rateX + _x0;
            theY = -(diffY * rateY + _y0);
            theX /= _zoomX;
            theY /= _zoomY;
            theX += _panX;
            theY += _panY;

            return new PointInfo(theX, theY);


        }


        /// <summary>
        /// The overloads are chosen by argument type: a pixel Point gives world coordinates, and a
        /// world PointInfo gives pixels.
        /// </summary>
        private PointInfo TransferPoint(Point point)
        {
            return TransferPoint(point.X, point.Y);
        }

        private Point TransferPoint(PointInfo point)
        {
            return TransferPoint(point.X, point.Y);
        }
        /// <summary>
        /// Paints in layers: grid, zoom rectangle, curve segments, points, then handles with their
        /// blue lines, so handles draw over points.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            base.OnPaint(e);

            DrawGrid(e.Graphics);
            if (_zooming)
            {
                var minX = Math.Min(_startZoom.X, _endZoom.X);
                var minY = Math.Min(_startZoom.Y, _endZoom.Y);
                e.Graphics.DrawRectangle(Pens.Black, new Rectangle(minX, minY,
                   Math.Abs(_endZoom.X - _startZoom.X), Math.Abs(_endZoom.Y - _startZoom.Y)));
            }
            // Each segment from point i to i + 1 is a cubic Bézier whose control points are the
            // outgoing tip of i and the incoming tip of i + 1. A plain corner end uses the point
            // itself instead.
            for (int i = 0; i < (NumberOfPoints - 1); i++)
            {
                var l = new List<Point>();
                PointInfo _pi = PointsOnCurve[i];
                PointInfo _outGoing = OutGoingVectors[i] + PointsOnCurve[i];
                PointInfo _inComing = InComingVectors[i + 1] + PointsOnCurve[i + 1];
                PointInfo _pi1 = PointsOnCurve[i + 1];
                l.Add(TransferPoint(_pi.X, _pi.Y));
                if (!IsCorner[i] || IsBezier[i])
                {
                    l.Add(TransferPoint(_outGoing.X, _outGoing.Y));
                }
                else
                {
                    l.Add(TransferPoint(_pi.X, _pi.Y));
                }
                if (!IsCorner[i + 1] || IsBezier[i + 1])
                {
                    l.Add(TransferPoint(_inComing.X, _inComing.Y));
                }
                else
                {
                    l.Add(TransferPoint(_pi1.X, _pi1.Y));
                }
                l.Add(TransferPoint(_pi1.X, _pi1.Y));

                e.Graphics.DrawBezier(Pens.Black, l[0], l[1], l[2], l[3]);
            }
            for (int i = 0; i < NumberOfPoints; i++)
            {
                PointInfo _pi = PointsOnCurve[i];
                var P = TransferPoint(_pi.X, _pi.Y);

                // A curve point is highlighted only when the selection is the point itself, not
                // one of its handles.
                if (_selectedIndex == i && _selectedIndexType == SelectionType.OnCurve)
                    DrawPoint(e.Graphics, P.X, P.Y, true);
                else
                    DrawPoint(e.Graphics, P.X, P.Y, false);


            }
            // Incoming handles start at index 1 and outgoing ones stop before the last index,
            // since only those shape a segment. Plain corners show no handles.
            for (int i = 1; i < NumberOfPoints; i++)
            {
                if (IsBezier[i] || (!IsCorner[i]))
                {
                    PointInfo _pi = InComingVectors[i] + PointsOnCurve[i];
                    var P = TransferPoint(_pi.X, _pi.Y);
                    if (_selectedIndex == i && _selectedIndexType == SelectionType.Incoming)
                        DrawPoint(e.Graphics, P.X, P.Y, true);
                    else
                        DrawPoint(e.Graphics, P.X, P.Y, false);
                    var p2 = TransferPoint(PointsOnCurve[i].X, PointsOnCurve[i].Y);
                    e.Graphics.DrawLine(Pens.Blue, P, p2);
                }



            }
            for (int i = 0; i < NumberOfPoints - 1; i++)
            {
                if (IsBezier[i] || (!IsCorner[i]))
                {
                    PointInfo _pi = OutGoingVectors[i] + PointsOnCurve[i];
                    var P = TransferPoint(_pi.X, _pi.Y);
                    if (_selectedIndex == i && _selectedIndexType == SelectionType.Outgoing)
                        DrawPoint(e.Graphics, P.X, P.Y, true);
                    else
                        DrawPoint(e.Graphics, P.X, P.Y, false);
                    var p2 = TransferPoint(PointsOnCurve[i].X, PointsOnCurve[i].Y);
                    e.Graphics.DrawLine(Pens.Blue, P, p2);
                }


            }

        }
        /// <summary>
        /// Draws a 6-pixel dark red dot centred on the pixel, covered by an 8-pixel orange dot when
        /// selected.
        /// </summary>
        private void DrawPoint(Graphics g, int x, int y, bool selected)
        {
            g.DrawEllipse(Pens.Black, x - 3, y - 3, 6, 6);
            g.FillEllipse(Brushes.DarkRed, x - 3, y - 3, 6, 6);
            if (selected)
            {
                g.FillEllipse(Brushes.DarkOrange, x - 4, y - 4, 8, 8);
            }
        }
        /// <summary>
        /// Draws light grey lines at the world values AdaptiveGrid gives for the visible range. It
        /// records each line's pixel and world value in GridLines, then raises GridUpdated.
        /// </summary>
        private void DrawGrid(Graphics pGraphic)
        {

            Pen p = Pens.LightGray;

            double top = 0;
            double bottom = 0;
            double right = 0;
            double left = 0;

            // The world coordinates at the top-left corner give the left X and the top Y. The
            // bottom-right corner gives the right X and the bottom Y.
            PointInfo topLeft = TransferPoint(0, 0);
            left = topLeft.X;
            top = topLeft.Y;

            PointInfo bottomRight = TransferPoint(Width, Height);
            right = bottomRight.X;
            bottom = bottomRight.Y;


            // Lines are generated for the visible world Y range from bottom to top, then mapped to
            // pixel rows. X is passed as 0, which does not affect the row.
            AdaptiveGrid horizontalGrid = new AdaptiveGrid(bottom, top, 5, 25);
            GridLines.HorizontalLines = new List<Tuple<int, double>>();
            foreach (double item in horizontalGrid.Lines)
            {

                Point P = TransferPoint(0, item);

                pGraphic.DrawLine(p, new Point(0, P.Y),
                    new Point(Width, P.Y));
                GridLines.HorizontalLines.Add(new Tuple<int, double>(P.Y, item));
            }



            // The same for columns, across the visible world X range.
            AdaptiveGrid verticalGrid = new AdaptiveGrid(left, right, 5, 25);

            GridLines.VerticalLines = new List<Tuple<int, double>>();
            foreach (double item in verticalGrid.Lines)
            {

                Point P = TransferPoint(item, 0);

                pGraphic.DrawLine(p, new Point(P.X, 0),
                    new Point(P.X, Height));
                GridLines.VerticalLines.Add(new Tuple<int, double>(P.X, item));


            }
            // Only the first paint runs ZoomAll. That paint keeps the grid it has already drawn,
            // and ZoomAll's Invalidate brings another paint with the fitted view.
            if (_firstLoad)
            {
                ZoomAll();
                _firstLoad = false;
            }
            GridUpdated?.Invoke(this, new EventArgs());

        }
    }
}
