/*
 * Declares a delegate type for handlers taking a sender and ItemSelectionEventArgs.
 */
using System.Windows.Forms;

namespace SysaVel
{
    public delegate void ItemSelectedEventHandler(object sender, ItemSelectionEventArgs args);
}
