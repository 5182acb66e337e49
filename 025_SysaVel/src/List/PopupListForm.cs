/*
 * Borderless popup that shows the items in an ImageListBox filling the form. It reports the first
 * selection change through ItemSelected and then closes, and it also closes when it loses
 * activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SysaVel;
namespace SysaVel.List
{
    public partial class PopupListForm : Form
    {
        private ImageListBox _listBox;
        private int _selectedIndex = -1;
        public PopupListForm(int imageHeight, int imageWidth, List<ComboItem> items, int selectedIndex)
        {
            InitializeComponent();

            _listBox = new ImageListBox(imageHeight, imageWidth);
            _listBox.Dock = DockStyle.Fill;
            _listBox.Margin = Padding.Empty;
            _selectedIndex = selectedIndex;
            _listBox.Items.AddRange(items.ToArray());
            Controls.Add(_listBox);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The initial index is set before the handler is attached, so restoring it neither
            // raises ItemSelected nor closes the form.
            _listBox.SelectedIndex = _selectedIndex;
            _listBox.SelectedIndexChanged += (p, g) => {
                ItemSelected?.Invoke(this, new ItemSelectionEventArgs(_listBox.SelectedIndex));
                Close();
            };
        }
        public event ItemSelectedEventHandler ItemSelected;
        /// <summary>
        /// Losing activation, for example to another window, closes the popup without raising
        /// ItemSelected.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }
    }
}
