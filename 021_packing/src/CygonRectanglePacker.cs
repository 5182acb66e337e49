using System.Collections.Generic;

namespace packing
{
    /// <summary>
    /// Keeps the height profile (skyline) of the bin as a row of flat segments from left to right
    /// and puts each rectangle where its bottom comes lowest, leftmost on a tie.
    /// </summary>
    public class CygonRectanglePacker : RectanglePackerBase
    {
        private struct Segment
        {
            public float X, Y, Width;

            public Segment(float x, float y, float width)
            {
                X = x;
                Y = y;
                Width = width;
            }
        }

        private List<Segment> skyline = new List<Segment>();

        public CygonRectanglePacker(float packingAreaWidth, float packingAreaHeight)
            : base(packingAreaWidth, packingAreaHeight)
        {
            skyline.Add(new Segment(0, 0, packingAreaWidth));
        }

        public override bool TryPack(float rectangleWidth, float rectangleHeight, out Point3 placement)
        {
            int best = -1;
            float bestY = float.MaxValue;
            for (int i = 0; i < skyline.Count; i++)
            {
                float x = skyline[i].X;
                if (x + rectangleWidth > PackingAreaWidth)
                    break;

                // The rectangle rests on the highest segment under its width.
                float y = 0;
                for (int j = i; j < skyline.Count && skyline[j].X < x + rectangleWidth; j++)
                    if (skyline[j].Y > y)
                        y = skyline[j].Y;

                if (y + rectangleHeight <= PackingAreaHeight && y < bestY)
                {
                    best = i;
                    bestY = y;
                }
            }

            if (best < 0)
            {
                placement = new Point3();
                return false;
            }

            float left = skyline[best].X, right = left + rectangleWidth;
            placement = new Point3(left, bestY, 0);

            // The segments under the rectangle give way to its top; the last one may stick out.
            int k = best;
            while (k < skyline.Count && skyline[k].X + skyline[k].Width <= right)
                skyline.RemoveAt(k);
            if (k < skyline.Count && skyline[k].X < right)
            {
                Segment s = skyline[k];
                skyline[k] = new Segment(right, s.Y, s.X + s.Width - right);
            }
            skyline.Insert(best, new Segment(left, bestY + rectangleHeight, rectangleWidth));
            return true;
        }
    }
}
