using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SysaVel;
using SysaVel.Bezier;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// controls [image files ...]: opens a panel with a ThumnailSelector holding the pictures and a
        /// BezierFigure editing a three-point graph, and prints the controls' events until it is closed.
        /// </summary>
        static void Controls(string[] args)
        {
            var form = new Form { Text = "controls", StartPosition = FormStartPosition.Manual, Location = Point.Empty, ClientSize = new Size(320, 320) };
            var selector = new ThumnailSelector { Dock = DockStyle.Top, Label = "pick a picture", ImageWidth = 64, MaxImageNum = 3 };
            foreach (string file in args)
                selector.AddThumbnail(file);
            var graph = new BezierGraph();
            graph.AddPoint(0, 0, 0, 0, 0.15, 0.3, true, false);
            graph.AddPoint(0.5, 0.6, -0.15, 0, 0.15, 0, true, false);
            graph.AddPoint(1, 0.2, -0.15, -0.2, 0, 0, true, false);
            var figure = new BezierFigure { Dock = DockStyle.Fill };
            figure.SetPath(graph);
            Func<int, string> point = i => string.Format(Inv, "{0} ({1:0.###}, {2:0.###})", i, figure.PointsOnCurve[i].X, figure.PointsOnCurve[i].Y);
            selector.AfterIndexChanged += (s, e) => Console.WriteLine("AfterIndexChanged " + e.Selected + " " + selector.Items[e.Selected].ImageSource);
            figure.DragStarted += (s, e) => Console.WriteLine("DragStarted");
            figure.DragStopped += (s, e) => Console.WriteLine("DragStopped");
            figure.PointPositionChange += (s, e) => Console.WriteLine("PointPositionChange " + point(e.index));
            figure.PointTypeChanged += (s, e) => Console.WriteLine("PointTypeChanged " + point(e.index) + " bezier " + figure.IsBezier[e.index] + " corner " + figure.IsCorner[e.index]);
            figure.PointAddRemove += (s, e) => Console.WriteLine("PointAddRemove " + figure.NumberOfPoints + " points: " + string.Join(" ", Enumerable.Range(0, figure.NumberOfPoints).Select(point)));
            form.Controls.Add(figure);
            form.Controls.Add(selector);
            Application.Run(form);
        }
    }
}
