namespace LanlaNex
{
    /// <summary>
    /// Opens the wizard while no trial has started.
    /// </summary>
    public class FirstPage : WizardPage
    {
        public FirstPage()
        {
            AddText("Welcome. The next page starts a free trial on this computer; after it you can "
                + "sign in and activate a licence you bought instead.", 16, 60);
        }
    }
}
