/*
 * Thumbnail picker control: a PictureBox shows the image of the selected ComboItem, and clicking
 * it opens a PopupListForm below the control that lists all Items. The popup's ItemSelected sets
 * SelectedIndex, which reloads the picture, and AfterIndexChanged then passes the index on.
 * ItemSelectionEventArgs carries that index between the two.
 */
using SysaVel.List;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SysaVel
{
    public class ComboItem
    {
        public ComboItem(string imageSource)
        {
            ImageSource = imageSource;
        }

        public string Title { get; set; }
        public string ImageSource { get; set; }
    }
    public class ItemSelectionEventArgs : EventArgs
    {
        public int Selected { get; set; }
        public ItemSelectionEventArgs(int index)
        {
            Selected = index;
        }
    }
    public partial class ThumnailSelector : UserControl
    {
        public int MaxImageNum { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        /// <summary>
        /// Setting it always tries to reload the picture; an index out of range or a missing file
        /// leaves the current picture as it is.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex; set
            {
                _selectedIndex = value;
                SetCurrentImage();
            }
        }

        public List<ComboItem> Items;
        public string Label { get; set; }

        private PopupListForm _popup;
        private int _selectedIndex = -1;
        public ThumnailSelector()
        {
            InitializeComponent();
            // This runs before pictureBox and Items exist; -1 fails the first range check, so
            // neither is read.
            SelectedIndex = -1;
            pictureBox = new PictureBox();
            pictureBox.Location = Location;
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            Controls.Add(pictureBox);
            // A zero ImageHeight falls back to the control's height at construction.
            ImageHeight = ImageHeight == 0 ? Height : ImageHeight;
            Items = new List<ComboItem>();
            pictureBox.Click += (e, g) => { OpenPopup(); };
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Label is copied only here, so later changes to it are not shown.
            label1.Text = Label;
        }
        void SetCurrentImage()
        {
            try
            {
                // Any failure while loading is swallowed, leaving the previous picture and the
                // label as they were.
                if (_selectedIndex >= 0 && _selectedIndex < Items.Count)
                {
                    var source = Items[_selectedIndex].ImageSource;
                    if (File.Exists(source))
                    {
                        var image = Image.FromFile(source);
                        // The placeholder label is hidden only once a picture has loaded.
                        label1.Visible = false;
                        // The picture shown before is released once the new one replaces it.
                        var previous = pictureBox.Image;
                        pictureBox.Image = image;
                        previous?.Dispose();
                    }
                }
            }
            catch (Exception) { }

        }

        void OpenPopup()
        {
            if (Items != null && Items.Count > 0)
            {
                // Screen point of the control's bottom-left corner, so the popup opens just under
                // the control at the same width.
                var location = this.PointToScreen(new Point(0, this.Bounds.Height));
                _popup = new PopupListForm(ImageHeight, ImageWidth, Items, SelectedIndex);
                _popup.StartPosition = FormStartPosition.Manual;
                _popup.Location = new Point(location.X, location.Y);
                _popup.Width = Width;
                // With MaxImageNum 3 and ImageHeight 60, the popup is 3 × 62 = 186 pixels tall; a
                // value of 0 or less keeps the form's own height.
                _popup.Height = this.MaxImageNum > 0 ? this.MaxImageNum * (this.ImageHeight + ImageListBox.ItemMargin) : _popup.Height;
                _popup.ItemSelected += _popup_ItemSelected;
                // A new popup is created on every open and shown without blocking.
                _popup.Show(this);
            }

        }

        /// <summary>
        /// Adding items changes neither the selection nor the picture.
        /// </summary>
        public void AddItem(ComboItem item)
        {
            Items.Add(item);
        }
        public void AddThumbnail(string imageSource)
        {
            Items.Add(new ComboItem(imageSource));
        }
        public event ItemSelectedEventHandler AfterIndexChanged;
        private void _popup_ItemSelected(object sender, ItemSelectionEventArgs e)
        {
            SelectedIndex = e.Selected;
            SetCurrentImage();
            AfterIndexChanged?.Invoke(this, new ItemSelectionEventArgs(e.Selected));
        }
    }
}
