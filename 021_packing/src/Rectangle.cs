/*
 * An axis-aligned rectangle used both as an item to pack and as a bin. It keeps cached Right and
 * Top edges and comparers for sorting.
 */
using System.Collections.Generic;

namespace packing
{
    public class Rectangle
    {
        private float x;

        private float y;

        internal float Right;

        internal float Top;

        internal int ID;

        internal float Width, Height;

        internal List<int> Childs;

        /// <summary>
        /// Right is recomputed from the current Width, so Width must be set before X; changing
        /// Width later leaves Right stale. The same holds for Y and Top.
        /// </summary>
        internal float X
        {
            get { return x; }
            set
            {
                x = value;
                Right = x + Width;
            }
        }

        internal float Y
        {
            get { return y; }
            set
            {
                y = value;
                Top = y + Height;
            }
        }

        internal float Area()
        {
            return Width * Height;
        }

        /// <summary>
        /// Stays -1 until the rectangle is packed; GetRectangle treats a negative value as not
        /// placed.
        /// </summary>
        internal int BinID = -1;

        internal bool IsEmpty = true;

        /// <summary>
        /// Places the rectangle at the origin by setting the edges directly, since x and y stay 0.
        /// </summary>
        public Rectangle(float width, float height)
        {
            Width = Right = width;
            Height = Top = height;
            Childs = new List<int>();
        }

        /// <summary>
        /// Sets the size before the position so the X and Y setters compute correct edges.
        /// </summary>
        public Rectangle(float width, float height, float _x, float _y)
        {
            Width = width;
            Height = height;
            X = _x;
            Y = _y;
            Childs = new List<int>();
        }

        /// <summary>
        /// Ascending by area, unlike the other comparers, which sort largest first.
        /// </summary>
        public static int Compare(Rectangle rec1, Rectangle rec2)
        {
            float a = rec1.Area();
            float b = rec2.Area();

            if (a>b) return 1;
            if (a<b) return -1;
            return 0;
        }

        public static int CompareWidth(Rectangle rec1, Rectangle rec2)
        {
            if (rec1.Width < rec2.Width) return 1;
            if (rec1.Width > rec2.Width) return -1;
            return 0;
        }

        public static int CompareHeight(Rectangle rec1, Rectangle rec2)
        {
            if (rec1.Height < rec2.Height) return 1;
            if (rec1.Height > rec2.Height) return -1;
            return 0;
        }

        public static int ComareLongestDimension(Rectangle rec1, Rectangle rec2)
        {
            float rec1LongestDimension = rec1.Width > rec1.Height ? rec1.Width : rec1.Height;
            float rec2LongestDimension = rec2.Width > rec2.Height ? rec2.Width : rec2.Height;

            if (rec1LongestDimension < rec2LongestDimension) return 1;
            if (rec1LongestDimension > rec2LongestDimension) return -1;
            return 0;
        }

        /// <summary>
        /// Strict overlap test: rectangles that only share an edge, such as x ranges 0 to 10 and 10
        /// to 20, do not intersect.
        /// </summary>
        internal bool Intersects(Rectangle rec)
        {
            return !(x >= rec.Right || Right <= rec.X || y >= rec.Top || Top <= rec.Y);
        }
    }
}
