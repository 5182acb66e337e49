using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanlaNex
{
    /// <summary>
    /// Shows the WizardPages added to its Controls one at a time, first the first one added, with
    /// Back, Next (Finish on a final page) and Cancel below them. Progress reported through
    /// bWorker1 carries a status text in its user state, which the status line shows.
    /// </summary>
    public class WizardForm : Form
    {
        protected Button m_nextButton = new Button();
        protected BackgroundWorker bWorker1 = new BackgroundWorker { WorkerReportsProgress = true };
        Button m_backButton = new Button();
        Button m_cancelButton = new Button();
        Label m_statusLabel = new Label();
        List<WizardPage> m_pages = new List<WizardPage>();
        // The pages shown so far, the current one on top; Back pops it.
        Stack<WizardPage> m_shown = new Stack<WizardPage>();
        const int BarHeight = 40;

        public WizardForm()
        {
            ClientSize = new Size(499, 362);
            var bar = new Panel { Dock = DockStyle.Bottom, Width = ClientSize.Width, Height = BarHeight };
            m_statusLabel.SetBounds(8, 4, 228, 32);
            m_backButton.SetBounds(248, 8, 75, 24);
            m_nextButton.SetBounds(329, 8, 75, 24);
            m_cancelButton.SetBounds(416, 8, 75, 24);
            m_statusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_backButton.Anchor = m_nextButton.Anchor = m_cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_backButton.Text = "< Back";
            m_cancelButton.Text = "Cancel";
            bar.Controls.AddRange(new Control[] { m_statusLabel, m_backButton, m_nextButton, m_cancelButton });
            Controls.Add(bar);

            m_backButton.Click += (s, e) => { m_shown.Pop(); Display(); };
            m_nextButton.Click += (s, e) => Next();
            m_cancelButton.Click += (s, e) => Close();
            bWorker1.ProgressChanged += (s, e) => { m_statusLabel.Text = (string)e.UserState; m_statusLabel.Refresh(); };
            ControlAdded += (s, e) => AddPage(e.Control as WizardPage);
        }

        void AddPage(WizardPage page)
        {
            if (page == null)
                return;
            page.SetBounds(0, 0, ClientSize.Width, ClientSize.Height - BarHeight);
            page.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_pages.Add(page);
            if (m_shown.Count == 0)
            {
                m_shown.Push(page);
                page.OnSetActive();
            }
            Display();
        }

        /// <summary>
        /// Finish closes the wizard. Otherwise the current page picks the page to go to, given the
        /// one after it in order; it may stay.
        /// </summary>
        void Next()
        {
            WizardPage page = m_shown.Peek();
            if (page.final)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            int i = m_pages.IndexOf(page);
            WizardPage next = page.OnWizardNext(i + 1 < m_pages.Count ? m_pages[i + 1] : null);
            if (next != null)
            {
                m_statusLabel.Text = "";
                m_shown.Push(next);
                next.OnSetActive();
            }
            Display();
        }

        internal void Display()
        {
            WizardPage page = m_shown.Peek();
            foreach (WizardPage p in m_pages)
                p.Visible = p == page;
            m_backButton.Enabled = m_shown.Count > 1 && !page.final;
            m_nextButton.Text = page.final ? "Finish" : "Next >";
        }
    }
}
