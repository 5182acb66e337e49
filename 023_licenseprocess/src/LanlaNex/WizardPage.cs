using System;
using System.Linq;
using System.Windows.Forms;

namespace LanlaNex
{
    /// <summary>
    /// One page of a WizardForm. The form tells the page when it is shown and asks it where Next
    /// leads; the page reports what it is doing through StatusChangedEvent.
    /// </summary>
    public class WizardPage : UserControl
    {
        public class StatusEventArgs : EventArgs
        {
            public string status;

            public StatusEventArgs(string status)
            {
                this.status = status;
            }
        }

        public delegate void StatusChangedEventHandler(StatusEventArgs args);

        public event StatusChangedEventHandler StatusChangedEvent;

        /// <summary>
        /// A final page ends the wizard: Next reads Finish there and Back is off.
        /// </summary>
        internal bool final;

        protected void OnStatusChanged(string status)
        {
            if (StatusChangedEvent != null)
            {
                StatusChangedEvent(new StatusEventArgs(status));
            }
        }

        internal virtual void OnSetActive()
        {
        }

        /// <summary>
        /// Returns the page Next leads to, or null to stay on this one; following is the page after
        /// this one in the wizard's order.
        /// </summary>
        internal virtual WizardPage OnWizardNext(WizardPage following)
        {
            return following;
        }

        protected T Sibling<T>() where T : WizardPage
        {
            return Parent.Controls.OfType<T>().First();
        }

        /// <summary>
        /// Adds a label at the given height across the page.
        /// </summary>
        protected Label AddText(string text, int top, int height)
        {
            var label = new Label { Text = text };
            label.SetBounds(16, top, 460, height);
            Controls.Add(label);
            return label;
        }
    }
}
