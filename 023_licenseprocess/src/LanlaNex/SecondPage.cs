using System.Windows.Forms;

namespace LanlaNex
{
    /// <summary>
    /// Opens the wizard during a trial: shows the days left and leads on to activating a licence
    /// or, while days are left, to continuing the trial.
    /// </summary>
    public class SecondPage : WizardPage
    {
        RadioButton m_continueButton = new RadioButton { Text = "Continue the trial" };

        public SecondPage(int demoDaysLeft)
        {
            AddText(demoDaysLeft > 0 ? "Your trial has " + demoDaysLeft + " days left." : "Your trial has ended.", 16, 40);
            var activate = new RadioButton { Text = "Activate a licence", Checked = true };
            activate.SetBounds(16, 64, 300, 24);
            m_continueButton.SetBounds(16, 92, 300, 24);
            m_continueButton.Enabled = demoDaysLeft > 0;
            Controls.AddRange(new Control[] { activate, m_continueButton });
        }

        internal override WizardPage OnWizardNext(WizardPage following)
        {
            return m_continueButton.Checked ? Sibling<ContinueTrialPage>() : following;
        }
    }
}
