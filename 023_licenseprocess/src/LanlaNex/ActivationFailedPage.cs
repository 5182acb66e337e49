namespace LanlaNex
{
    /// <summary>
    /// Ends the wizard after a failed activation; raises ActivationFailedEvent when it is shown.
    /// </summary>
    public class ActivationFailedPage : WizardPage
    {
        public delegate void ActivationFailedEventHandler();

        public event ActivationFailedEventHandler ActivationFailedEvent;

        public ActivationFailedPage()
        {
            final = true;
            AddText("No licence was activated. Press Finish.", 16, 40);
        }

        internal override void OnSetActive()
        {
            if (ActivationFailedEvent != null)
            {
                ActivationFailedEvent();
            }
        }
    }
}
