namespace LanlaNex
{
    /// <summary>
    /// Ends the wizard after an activation; raises LicenseActivatedEvent when it is shown.
    /// </summary>
    public class ActivatedPage : WizardPage
    {
        public delegate void LicenseActivatedEventHandler();

        public event LicenseActivatedEventHandler LicenseActivatedEvent;

        public ActivatedPage()
        {
            final = true;
            AddText("Your licence is activated on this computer. Press Finish.", 16, 40);
        }

        internal override void OnSetActive()
        {
            if (LicenseActivatedEvent != null)
            {
                LicenseActivatedEvent();
            }
        }
    }
}
