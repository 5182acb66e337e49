/*
 * Drives SysaVel's Windows Forms controls inside real forms: the thumbnail selector and its popup
 * list, ImageListBox painting, and BezierFigure's mouse editing, menus and zoom. It also checks
 * BezierGraph.Eval against worked Bézier values and checks AdaptiveGrid line spacing. Two
 * subclasses reach protected members: Selector clicks its picture box, and Figure feeds mouse
 * events straight into the On… handlers. Show hosts a control on a 200 by 200 form and pumps
 * messages before the test acts. A menu item is chosen by queuing PickInMenu before the right
 * click that opens the menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SysaVel;
using SysaVel.Bezier;
using SysaVel.List;
using Xunit;

namespace Tests
{
    // One class: the forms of these tests must not run side by side.
    public class SysaValTests
    {
        class Selector : ThumnailSelector
        {
            /// <summary>
            /// Single requires the selector to hold exactly one PictureBox.
            /// </summary>
            public PictureBox Picture { get { return Controls.OfType<PictureBox>().Single(); } }
            /// <summary>
            /// InvokeOnClick raises the picture box's Click event as a user click would.
            /// </summary>
            public void ClickPicture() { InvokeOnClick(Picture, EventArgs.Empty); }
        }

        /// <summary>Mouse input as the window system delivers it, at pixel (x, y).</summary>
        class Figure : BezierFigure
        {
            /// <summary>
            /// what picks the handler, and any other text is sent as a click. The event always
            /// carries a click count of 1 and a wheel delta of 0.
            /// </summary>
            public void Mouse(string what, MouseButtons button, int x, int y)
            {
                var e = new MouseEventArgs(button, 1, x, y, 0);
                if (what == "move") OnMouseMove(e);
                else if (what == "down") OnMouseDown(e);
                else if (what == "up") OnMouseUp(e);
                else OnMouseClick(e);
            }

            /// <summary>Picks the item of the context menu that the next click opens, as a click on it does
            /// (the menu runs its own message loop in Mono's menu tracker).</summary>
            public void PickInMenu(string text)
            {
                // The pick is queued with BeginInvoke so that it runs inside the menu's own
                // message loop, after the click has opened the menu. It must therefore be called
                // before that click.
                BeginInvoke((Action)(() =>
                {
                    const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                    // Reads the form's ActiveTracker and its TopMenu by reflection, then runs
                    // ExecFocusedItem on the single item whose Text matches.
                    object tracker = typeof(Control).GetProperty("ActiveTracker", any).GetValue(FindForm());
                    var menu = (Menu)tracker.GetType().GetField("TopMenu", any).GetValue(tracker);
                    tracker.GetType().GetMethod("ExecFocusedItem", any).Invoke(tracker, new object[] { menu, menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == text) });
                }));
            }
        }

        static string[] Pictures(int n)
        {
            return Enumerable.Range(0, n).Select(i =>
            {
                // The file names are fixed in the temp folder, so each call overwrites the files
                // from earlier calls.
                string file = Path.Combine(Path.GetTempPath(), "sysavel-thumb-" + i + ".png");
                // A blank 8 by 8 bitmap is saved and disposed at once, so only the file stays.
                using (var b = new Bitmap(8, 8))
                    b.Save(file);
                return file;
            }).ToArray();
        }

        static Form Show(Control c)
        {
            var form = new Form { ClientSize = new Size(200, 200) };
            form.Controls.Add(c);
            form.Show();
            // DoEvents handles pending messages, so the form is shown and laid out before the test
            // goes on.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void PickingAThumbnailInThePopupSelectsItAndRaisesAfterIndexChanged()
        {
            var selector = new Selector();
            foreach (string file in Pictures(3))
                selector.AddThumbnail(file);
            using (Show(selector))
            {
                var raised = new List<int>();
                selector.AfterIndexChanged += (s, e) => raised.Add(e.Selected);
                selector.ClickPicture();
                Application.DoEvents();
                var popup = Application.OpenForms.OfType<PopupListForm>().Single();
                // Setting SelectedIndex on the popup's list alone must finish the pick: the
                // selector index changes, the event fires once and the popup hides.
                popup.Controls.OfType<ImageListBox>().Single().SelectedIndex = 2;
                Assert.Equal(2, selector.SelectedIndex);
                Assert.Equal(new[] { 2 }, raised);
                Assert.NotNull(selector.Picture.Image);
                Assert.False(popup.Visible);
            }
        }

        [Fact]
        public void RepaintingThePopupListReleasesThePicturesItDrew()
        {
            // 1000 by 1000 pixels at 4 bytes each is about 4 MB per picture.
            string file = Path.Combine(Path.GetTempPath(), "sysavel-large.png");
            using (var b = new Bitmap(1000, 1000))
                b.Save(file);
            var list = new ImageListBox(64, 64) { Size = new Size(200, 200) };
            for (int i = 0; i < 3; i++)
                list.Items.Add(new ComboItem(file));
            using (Show(list))
            {
                // Each row reads a picture of 4 MB of pixels on every paint: fifteen kept ones
                // would hold over 60 MB.
                list.Refresh();
                var process = System.Diagnostics.Process.GetCurrentProcess();
                process.Refresh();
                long before = process.WorkingSet64;
                for (int i = 0; i < 5; i++)
                    list.Refresh();
                process.Refresh();
                // The 40 MB ceiling lies below the more than 60 MB that 3 rows times 5 repaints of
                // kept pictures would take.
                Assert.InRange(process.WorkingSet64 - before, long.MinValue, 40L << 20);
            }
        }

        [Fact]
        public void AnIndexOutOfRangeKeepsThePictureShown()
        {
            var selector = new Selector();
            selector.AddThumbnail(Pictures(1)[0]);
            selector.SelectedIndex = 0;
            Image shown = selector.Picture.Image;
            Assert.NotNull(shown);
            // Index 1 is past the only thumbnail and -1 is before it. Neither may replace the
            // picture already shown.
            selector.SelectedIndex = 1;
            selector.SelectedIndex = -1;
            Assert.Same(shown, selector.Picture.Image);
        }

        [Fact]
        public void DraggingAddingAndDeletingPointsChangesTheGraphAndRaisesEvents()
        {
            // A flat graph on 200 x 200 pixels: world (x, y) sits at pixel (200 x, 100 - 100 y).
            var graph = new BezierGraph();
            // The arguments are position, then incoming handle, then outgoing handle, each as an
            // (x, y) pair. The end points have no outer handle.
            graph.AddPoint(0, 0, 0, 0, 0.1, 0, true, false);
            graph.AddPoint(0.5, 0, -0.1, 0, 0.1, 0, true, false);
            graph.AddPoint(1, 0, -0.1, 0, 0, 0, true, false);
            var figure = new Figure { Size = new Size(200, 200) };
            figure.SetPath(graph);
            var events = new List<string>();
            figure.PointPositionChange += (s, e) => events.Add("move " + e.index);
            figure.PointAddRemove += (s, e) => events.Add("count " + figure.NumberOfPoints);
            using (Show(figure))
            {
                // A right click on the curve between the first two points offers Add.
                figure.Mouse("move", MouseButtons.None, 50, 100);
                figure.PickInMenu("Add");
                figure.Mouse("click", MouseButtons.Right, 50, 100);
                // The new point is inserted in x order, at 0.25.
                Assert.Equal(new[] { 0, 0.25, 0.5, 1 }, figure.PointsOnCurve.Select(p => p.X));
                Assert.Equal(4, figure.IsBezier.Length);

                // With the last point selected, a right click on the new point offers Delete; the
                // selection stays on the last point.
                figure.Mouse("move", MouseButtons.None, 199, 100);
                figure.Mouse("down", MouseButtons.Left, 199, 100);
                figure.Mouse("up", MouseButtons.Left, 199, 100);
                figure.Mouse("move", MouseButtons.None, 50, 100);
                figure.PickInMenu("Delete");
                figure.Mouse("click", MouseButtons.Right, 50, 100);
                Assert.Equal(new[] { 0, 0.5, 1 }, figure.PointsOnCurve.Select(p => p.X));
                Assert.Equal(3, figure.OutGoingVectors.Length);
                figure.SetPointPosition(1, 0.3);
                Assert.Equal(new[] { 0, 0, 0.3 }, figure.PointsOnCurve.Select(p => p.Y));

                // Pixel (100, 100) is world (0.5, 0), point 1. Dragging to (120, 60) maps to 120 /
                // 200 = 0.6 and (100 - 60) / 100 = 0.4.
                figure.Mouse("move", MouseButtons.None, 100, 100);
                figure.Mouse("down", MouseButtons.Left, 100, 100);
                figure.Mouse("move", MouseButtons.Left, 120, 60);
                figure.Mouse("up", MouseButtons.Left, 120, 60);
                Assert.Equal(0.6, graph.PointsOnCurve[1].X, 9);
                Assert.Equal(0.4, graph.PointsOnCurve[1].Y, 9);
            }
            // Exactly these three events arrive over the whole session, in this order.
            Assert.Equal(new[] { "count 4", "count 3", "move 1" }, events);
        }

        [Fact]
        public void AZoomRectangleFillsThePanelAndOneWithoutExtentKeepsTheView()
        {
            // A flat graph on 200 x 200 pixels: world (x, y) sits at pixel (200 x, 100 - 100 y).
            var graph = new BezierGraph();
            graph.AddPoint(0, 0, 0, 0, 0.1, 0, true, false);
            graph.AddPoint(1, 0, -0.1, 0, 0, 0, true, false);
            var figure = new Figure { Size = new Size(200, 200), Zoom = true };
            figure.SetPath(graph);
            var corners = new List<double>();
            figure.PointerPosition += (x, y) => corners.AddRange(new[] { x, y });
            using (Show(figure))
            {
                // The rectangle from world (0.5, 0.5) to (1, -0.5), then the same view after a press
                // and release without a move and after a drag with no width.
                foreach (int[] drag in new[] { new[] { 100, 50, 200, 150 }, new[] { 30, 30, 30, 30 }, new[] { 50, 50, 50, 150 } })
                {
                    figure.Mouse("down", MouseButtons.Left, drag[0], drag[1]);
                    if (drag[0] != drag[2] || drag[1] != drag[3])
                        figure.Mouse("move", MouseButtons.Left, drag[2], drag[3]);
                    figure.Mouse("up", MouseButtons.Left, drag[2], drag[3]);
                    corners.Clear();
                    // Moving to pixels (0, 0) and (200, 200) reports the world coordinates of the
                    // view's top-left and bottom-right corners through PointerPosition.
                    figure.Mouse("move", MouseButtons.None, 0, 0);
                    figure.Mouse("move", MouseButtons.None, 200, 200);
                    Assert.Equal(new[] { 0.5, 0.5, 1, -0.5 }, corners);
                }
            }
        }

        [Fact]
        public void EvalFollowsTheSegmentBetweenPointsAndHoldsTheEndValuesOutside()
        {
            var graph = new BezierGraph();
            graph.AddPoint(0, 0, 0, 0, 0.25, 0.5, true, false);
            graph.AddPoint(1, 0, -0.25, 0.5, 0.2, 0.2, true, false);
            graph.AddPoint(2, 1, -0.3, -0.3, 0, 0, true, false);
            // First segment: symmetric about x = 0.5, where t = 1/2 gives y = 3/4 of the handle height.
            Assert.Equal(0.375, graph.Eval(0.5), 9);
            foreach (double x in new[] { 0.1, 0.3, 0.45 })
                Assert.Equal(graph.Eval(x), graph.Eval(1 - x), 9);
            // Second segment: every control point on y = x - 1, so the curve is that line.
            foreach (double x in new[] { 1.3, 1.6, 1.9 })
                Assert.Equal(x - 1, graph.Eval(x), 9);
            // Outside the points, Eval holds the first y below the range and the last y from the
            // last x on.
            Assert.Equal(0, graph.Eval(-5));
            Assert.Equal(1, graph.Eval(2));
            Assert.Equal(1, graph.Eval(7));

            // Handles at a third of the X gap: x(t) has no cubic term (x = t, then x = 3 t²).
            var line = new BezierGraph();
            // The x controls 0, 1/3, 2/3 and 1 give x = t, and the y controls 0, 1, 1 and 0 give y
            // = 3 t (1 - t). So Eval(x) = 3 x (1 - x).
            line.AddPoint(0, 0, 0, 0, 1 / 3.0, 1, true, false);
            line.AddPoint(1, 0, -1 / 3.0, 1, 0, 0, true, false);
            var square = new BezierGraph();
            square.AddPoint(0, 0, 0, 0, 0, 0, true, false);
            // The controls are (0, 0), (0, 0), (1, 1) and (3, 3). Then x = 3 t² and y = 3 t², so y
            // = x.
            square.AddPoint(3, 3, -2, -2, 0, 0, true, false);
            foreach (double x in new[] { 0.1, 0.5, 0.8 })
            {
                Assert.Equal(3 * x * (1 - x), line.Eval(x), 9);
                Assert.Equal(x, square.Eval(x), 9);
            }
        }

        [Theory]
        [InlineData(-3, 7.3)]
        [InlineData(0.2, 0.23)]
        [InlineData(-400, 1200)]
        public void AdaptiveGridLinesAreEvenMultiplesOfARoundSpacingInsideTheRange(double min, double max)
        {
            // The last two arguments bound the line count, which is checked below to lie between 5
            // and 25.
            var lines = new AdaptiveGrid(min, max, 5, 25).Lines;
            double d = lines[1] - lines[0];
            double decade = Math.Pow(10, Math.Floor(Math.Log10(d)));
            // The spacing divided by its power of ten must be 1 or 5. For example, d = 0.005 gives
            // decade 0.001 and a ratio of 5.
            Assert.Contains(Math.Round(d / decade, 9), new[] { 1.0, 5.0 });
            Assert.InRange(lines.Count, 5, 25);
            // The first line lies within one step above min, and the last within one step below
            // max.
            Assert.InRange(lines[0], min, min + d);
            Assert.InRange(lines.Last(), max - d, max);
            // Every line is a whole multiple of d, and the gaps between lines are all equal to d.
            Assert.All(lines, x => Assert.Equal(Math.Round(x / d), x / d, 6));
            Assert.All(lines.Skip(1).Zip(lines, (b, a) => b - a), s => Assert.Equal(d, s, 9));
            // A range with min equal to max is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => new AdaptiveGrid(1, 1, 5, 25));
        }
    }
}
