namespace packing
{
    /// <summary>
    /// Packs rectangles in rows (shelves) from the bottom left: each goes to the right of the
    /// last one; when the row is full a new row opens on top of the tallest rectangle in it.
    /// </summary>
    public class SimpleRectanglePacker : RectanglePackerBase
    {
        private float shelfX;

        private float shelfY;

        private float shelfHeight;

        public SimpleRectanglePacker(float packingAreaWidth, float packingAreaHeight)
            : base(packingAreaWidth, packingAreaHeight)
        {
        }

        public override bool TryPack(float rectangleWidth, float rectangleHeight, out Point3 placement)
        {
            float x = shelfX, y = shelfY, height = shelfHeight;
            if (x + rectangleWidth > PackingAreaWidth)
            {
                x = 0;
                y += height;
                height = 0;
            }

            if (x + rectangleWidth > PackingAreaWidth || y + rectangleHeight > PackingAreaHeight)
            {
                placement = new Point3();
                return false;
            }

            placement = new Point3(x, y, 0);
            shelfX = x + rectangleWidth;
            shelfY = y;
            shelfHeight = height > rectangleHeight ? height : rectangleHeight;
            return true;
        }
    }
}
