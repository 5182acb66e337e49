/*
 * Collects padded rectangles, orders them according to Algorithm, and places them one at a time
 * into bins laid out left to right. The engine is chosen by Algorithm: 1 and 2 use the simple
 * packer, 3 Cygon and 4 Arevalo. When the current bin is full, a new engine and bin are created,
 * and the same rectangle is tried again. GetRectangle reports placed positions with the padding
 * removed.
 */
using System.Collections.Generic;
using System;

namespace packing
{
    public class RectanglePacker
    {

        private Rectangle currentBin;

        public float MinDistance = 0;

        public float BinDistance = 0;

        private int bins = 0;

        private RectanglePackerBase packerEngine;

        public int Algorithm;

        List<Rectangle> rectangles;

        List<Rectangle> sortedRectangles;

        public RectanglePacker()
        {
            rectangles = new List<Rectangle>();
        }

        /// <summary>
        /// MinDistance must be set before loading, because half of it is added to each side. With w
        /// = 10 and MinDistance = 2 the stored width is 12. Negative sizes are clamped to 0.
        /// </summary>
        public void LoadRectangle(float w, float h)
        {
            Rectangle rec;
            if(w<0)
            {
                w = 0;
            }
            if(h<0)
            {
                h = 0;
            }
            rec = new Rectangle(w + MinDistance, h + MinDistance);
            rectangles.Add(rec);
            // ID is the rectangle's index in the load order.
            rec.ID = rectangles.Count-1;
        }

        public void Reset()
        {
            rectangles.Clear();
        }

        /// <summary>
        /// Algorithm 2 sorts tallest first and 4 sorts by longest side, largest first; other values
        /// keep load order.
        /// </summary>
        public void Initialize()
        {
            sortedRectangles = new List<Rectangle>(rectangles);

            switch (Algorithm)
            {
                case 1:
                    break;
                case 2:
                    sortedRectangles.Sort(Rectangle.CompareHeight);
                    break;
                case 3:
                    break;
                case 4:
                    sortedRectangles.Sort(Rectangle.ComareLongestDimension);
                    break;
                default:
                    break;
            }
        }

        public void MakeNewBin(float binWidth, float binHeight, float x, float y, float z)
        {
            switch (Algorithm)
            {
                case 1:
                    packerEngine = new SimpleRectanglePacker(binWidth, binHeight);
                    break;
                case 2:
                    packerEngine = new SimpleRectanglePacker(binWidth, binHeight);
                    break;
                case 3:
                    packerEngine = new CygonRectanglePacker(binWidth, binHeight);
                    break;
                case 4:
                    packerEngine = new ArevaloRectanglePacker(binWidth, binHeight);
                    // Seeds the engine with the first rectangle's size, so at least one rectangle
                    // must be loaded.
                    packerEngine.Initialize(sortedRectangles[0].Width, sortedRectangles[0].Height);
                    break;
                default:
                    break;
            }

            // Bins sit side by side: with binWidth 100, BinDistance 10 and x 0, they start at 0,
            // 110 and 220. The counter is incremented afterwards, so rectangles in the first bin
            // get BinID 1.
            currentBin = new Rectangle(binWidth, binHeight, bins * (binWidth + BinDistance) + x, y);
            bins++;
        }
        public void StartPacking(float w, float h, float x, float y, float z)
        {
            Initialize();
            bins = 0;
            MakeNewBin(w, h, x, y, z);
            // If a rectangle fails in a bin that is still empty, it cannot fit any bin, so it is
            // skipped with BinID -1 rather than opening bins forever.
            for (int i = 0; i < rectangles.Count; )
            {
                Rectangle rec = sortedRectangles[i];
                if (packerEngine.Pack(rec, currentBin))
                {
                    rec.BinID = bins;
                    i++;
                    continue;
                }
                else if (currentBin.IsEmpty)
                    i++;
                else
                    MakeNewBin(w, h, x, y, z);
            }
            
            
        }

        /// <summary>
        /// Index is 1-based. Adding half of MinDistance moves from the padded corner to the real
        /// one: X = 5 with MinDistance 2 gives 6.
        /// </summary>
        public Point3 GetRectangle(int i)
        {
            if(i>=1 && i<rectangles.Count+1)
            {
                if(rectangles[i-1].BinID>=0)
                    return new Point3(rectangles[i - 1].X + .5 * MinDistance,
                        rectangles[i - 1].Y + .5 * MinDistance,
                        0);
                else
                    return new Point3();
            }
            else
            {
                return new Point3();
            }
        }   
    }

}
