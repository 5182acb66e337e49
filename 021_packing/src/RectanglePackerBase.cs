/*
 * Base for packing engines: a subclass supplies TryPack, which places a width and height relative
 * to the bin's own origin. Pack converts that result to world coordinates by adding the bin's
 * position, and marks the bin non-empty once something fits. Initialize is an optional hook that
 * does nothing here.
 */
namespace packing
{
    public abstract class RectanglePackerBase
    {
        private float packingAreaWidth;
        private float packingAreaHeight;

        public abstract bool TryPack(float rectangleWidth, float rectangleHeight, out Point3 placement);

        protected RectanglePackerBase(float packingAreaWidth, float packingAreaHeight)
        {
            this.packingAreaWidth = packingAreaWidth;
            this.packingAreaHeight = packingAreaHeight;
        }

        public virtual bool Pack(Rectangle rec, Rectangle bin)
        {
            Point3 location;
            // X and Y are written even when packing fails; callers use the return value and BinID
            // to tell placed rectangles apart.
            bool isPacked = TryPack(rec.Width, rec.Height, out location);
            // IsEmpty can only go from true to false, so a later failure never marks a used bin
            // empty again.
            if(bin.IsEmpty)
                bin.IsEmpty = !isPacked;
            rec.X = (float)location.X + bin.X;
            rec.Y = (float)location.Y + bin.Y;
            return isPacked;
        }

        public virtual void Initialize(float w, float h)
        {
            
        }

        internal float PackingAreaWidth
        {
            get { return packingAreaWidth; }
            set { packingAreaWidth = value; }
        }

        internal float PackingAreaHeight
        {
            get { return packingAreaHeight; }
            set { packingAreaHeight = value; }
        }
    }
}
