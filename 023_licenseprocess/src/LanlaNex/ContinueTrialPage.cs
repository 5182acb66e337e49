namespace LanlaNex
{
    /// <summary>
    /// Ends the wizard when the user goes on with a running trial.
    /// </summary>
    public class ContinueTrialPage : WizardPage
    {
        public ContinueTrialPage(int demoDaysLeft)
        {
            final = true;
            AddText("The trial goes on for " + demoDaysLeft + " more days. Press Finish.", 16, 40);
        }
    }
}
