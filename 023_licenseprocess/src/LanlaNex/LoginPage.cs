/*
 * Next sends the text of the two boxes to the server, and the answer decides whether the wizard
 * moves on; the status line shows the result or the exception's message.
 */
using System;
using System.Windows.Forms;
using licenseprocess;

namespace LanlaNex
{
    /// <summary>
    /// Signs in to the licence server with e-mail and password. A user the server returns raises
    /// LoginSuccessEvent and leads on; anything else raises LoginFailedEvent and stays.
    /// </summary>
    public class LoginPage : WizardPage
    {
        /// <summary>
        /// Carries the user object the server returned to LoginSuccessEvent handlers.
        /// </summary>
        public class LoginSuccesEventArgs : EventArgs
        {
            public ParaUser user;
        }

        public delegate void LoginSuccessEventHandler(LoginSuccesEventArgs args);

        public delegate void LoginFailedEventHandler();

        public event LoginSuccessEventHandler LoginSuccessEvent;

        public event LoginFailedEventHandler LoginFailedEvent;

        PrivoVoClient client;
        TextBox m_emailBox = new TextBox();
        TextBox m_passBox = new TextBox { UseSystemPasswordChar = true };

        public LoginPage(int demoDaysLeft, LicenseInfo licenseInfo, string productCode, PrivoVoClient client)
        {
            this.client = client;
            AddText("Sign in with the account you bought your licence with.", 16, 24);
            // The labels at tops 52 and 104 sit just above the boxes at 74 and 126.
            AddText("E-mail", 52, 20);
            AddText("Password", 104, 20);
            m_emailBox.SetBounds(16, 74, 300, 24);
            m_passBox.SetBounds(16, 126, 300, 24);
            Controls.AddRange(new Control[] { m_emailBox, m_passBox });
        }

        internal override WizardPage OnWizardNext(WizardPage following)
        {
            OnStatusChanged("Signing in...");
            ParaUser user = null;
            try
            {
                user = client.userLogin(m_emailBox.Text, m_passBox.Text);
                // A null answer counts as a refusal; an exception also leaves user null, so both
                // take the failed branch.
                OnStatusChanged(user == null ? "The licence server refused the sign-in." : "Signed in as " + user.email + ".");
            }
            catch (Exception e)
            {
                OnStatusChanged("No sign-in: " + e.Message);
            }
            if (user == null)
            {
                if (LoginFailedEvent != null)
                {
                    LoginFailedEvent();
                }
                // Null keeps the form on this page, so the user can correct the entries and press
                // Next again.
                return null;
            }
            if (LoginSuccessEvent != null)
            {
                // Raised before the form activates the next page, so handlers run before that
                // page's OnSetActive.
                LoginSuccessEvent(new LoginSuccesEventArgs { user = user });
            }
            return following;
        }
    }
}
