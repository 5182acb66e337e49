using System.Collections.Generic;

namespace packing
{
    /// <summary>
    /// Places each rectangle at an anchor point, the corners that packed rectangles leave at their
    /// lower right and upper left, nearest the origin first. Only a part of the bin is in use at
    /// first, as large as the rectangle given to Initialize; it grows along its shorter side when
    /// nothing more fits in it.
    /// </summary>
    public class ArevaloRectanglePacker : RectanglePackerBase
    {
        private List<Point3> anchors = new List<Point3> { new Point3() };

        private List<Rectangle> packed = new List<Rectangle>();

        private float usedWidth;

        private float usedHeight;

        public ArevaloRectanglePacker(float packingAreaWidth, float packingAreaHeight)
            : base(packingAreaWidth, packingAreaHeight)
        {
            usedWidth = packingAreaWidth;
            usedHeight = packingAreaHeight;
        }

        public override void Initialize(float w, float h)
        {
            usedWidth = w < PackingAreaWidth ? w : PackingAreaWidth;
            usedHeight = h < PackingAreaHeight ? h : PackingAreaHeight;
        }

        public override bool TryPack(float rectangleWidth, float rectangleHeight, out Point3 placement)
        {
            while (true)
            {
                foreach (Point3 a in anchors)
                {
                    var rec = new Rectangle(rectangleWidth, rectangleHeight, (float)a.X, (float)a.Y);
                    if (rec.Right <= usedWidth && rec.Top <= usedHeight && !packed.Exists(rec.Intersects))
                    {
                        placement = a;
                        packed.Add(rec);
                        anchors.Remove(a);
                        AddAnchor(new Point3(rec.Right, rec.Y, 0));
                        AddAnchor(new Point3(rec.X, rec.Top, 0));
                        return true;
                    }
                }

                if (!Grow())
                {
                    placement = new Point3();
                    return false;
                }
            }
        }

        private void AddAnchor(Point3 p)
        {
            int i = anchors.FindIndex(a => a.X + a.Y > p.X + p.Y);
            anchors.Insert(i < 0 ? anchors.Count : i, p);
        }

        /// <summary>
        /// Doubles the shorter side of the area in use, or the other one when the shorter already
        /// spans the bin; false when the whole bin is in use.
        /// </summary>
        private bool Grow()
        {
            bool widen = usedWidth < PackingAreaWidth && (usedWidth <= usedHeight || usedHeight >= PackingAreaHeight);
            if (widen)
                usedWidth = usedWidth * 2 < PackingAreaWidth && usedWidth > 0 ? usedWidth * 2 : PackingAreaWidth;
            else if (usedHeight < PackingAreaHeight)
                usedHeight = usedHeight * 2 < PackingAreaHeight && usedHeight > 0 ? usedHeight * 2 : PackingAreaHeight;
            else
                return false;
            return true;
        }
    }
}
