/*
 * Owner-drawn list box that paints each ComboItem as a thumbnail loaded from its ImageSource path.
 * The focused row sits on a blue band and other rows on light gray. A missing or unreadable image
 * leaves only a dark gray line at the top of the row.
 */
using SysaVel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SysaVel.List
{
    public partial class ImageListBox : ListBox
    {
        /// <summary>
        /// Gap in pixels above each picture; ThumnailSelector also uses it when sizing the popup's
        /// height.
        /// </summary>
        public static int ItemMargin = 2;
        private int _itemWidth { get; }
        public ImageListBox(int imageHeight, int imageWidth)
        {
            InitializeComponent();
            DrawMode = DrawMode.OwnerDrawFixed;
            // Rows are fixed at the image height, and the picture inside is shortened by
            // ItemMargin: a height of 60 gives a 58-pixel image drawn 2 pixels down.
            ItemHeight = imageHeight;
            _itemWidth = imageWidth;
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                ComboItem item = Items[e.Index] as ComboItem;

                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                {
                    var rowRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, ItemHeight + ItemMargin - 1);

                    e.Graphics.FillRectangle(Brushes.Blue, rowRect);
                }
                else
                {
                    var rowRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, ItemHeight + ItemMargin);
                    e.Graphics.FillRectangle(Brushes.LightGray, rowRect);
                }
                // The file is read again on every paint of the row, and any failure while loading
                // or drawing falls back to the dark gray line.
                if (File.Exists(item.ImageSource))
                {
                    try
                    {
                        var image = Image.FromFile(item.ImageSource);
                        e.Graphics.DrawLine(Pens.LightGray, e.Bounds.X, e.Bounds.Y, e.Bounds.X + _itemWidth, e.Bounds.Y);
                        var rect = new Rectangle(e.Bounds.X, e.Bounds.Y + ItemMargin, _itemWidth, ItemHeight - ItemMargin);
                        e.Graphics.DrawImage(image, rect);
                        // The picture is read for this row's paint only and released after it.
                        image.Dispose();
                    }
                    catch (Exception)
                    {
                        e.Graphics.DrawLine(Pens.DarkGray, e.Bounds.X, e.Bounds.Y, e.Bounds.X + _itemWidth, e.Bounds.Y);
                    }
                }
                else
                {
                    e.Graphics.DrawLine(Pens.DarkGray, e.Bounds.X, e.Bounds.Y, e.Bounds.X + _itemWidth, e.Bounds.Y);
                }
            }
        }
    }
}
