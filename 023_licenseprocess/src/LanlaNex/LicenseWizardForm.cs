/*
 * Builds a license wizard whose page set depends on the remaining demo days. Each page event is
 * relayed outward as one of the form's own parameterless events. A single client instance is
 * shared by the login and activation pages. A successful login passes its user to the activation
 * page. Status messages from both of those pages go to bWorker1 through ReportProgress.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;

namespace LanlaNex
{
    public class LicenseWizardForm : WizardForm
    {
        #region Pages

        public StartTrialPage startTrialPage;
        public LoginPage loginPage;
        public ContinueTrialPage continueTrialPage;
        public FirstPage firstPage;
        public ActivationPage activationPage;
        public ActivatedPage activatedPage;
        public ActivationFailedPage activationFaildPage;
        public SecondPage secondPage;
        /// <summary>
        /// Created once in the constructor and handed to both loginPage and activationPage, so both
        /// pages work through the same client object.
        /// </summary>
        public licenseprocess.PrivoVoClient client;
        public licenseprocess.ParaUser user;
        #endregion
        public LicenseWizardForm(int demoDaysLeft, licenseprocess.LicenseInfo licenseInfo, string productCode)
        {
            InitializeComponent();

            // Created before the pages because the LoginPage and ActivationPage constructors take
            // it as an argument.
            client = new licenseprocess.PrivoVoClient();
       
            startTrialPage = new StartTrialPage(licenseInfo);
            startTrialPage.OnDemoActivatedEvent += new StartTrialPage.DemoActivatedEventHnadler(startTrialPage_OnDemoActivatedEvent);             
            secondPage = new SecondPage(demoDaysLeft);
            loginPage = new LoginPage(demoDaysLeft, licenseInfo, productCode, client);
            loginPage.LoginSuccessEvent += new LoginPage.LoginSuccessEventHandler(loginPage_LoginSuccessEvent);
            loginPage.LoginFailedEvent += new LoginPage.LoginFailedEventHandler(loginPage_LoginFailedEvent);        
            activationPage = new ActivationPage(client, licenseInfo,productCode);
            activationPage.LicenseFailedEvent += new ActivationPage.LicenseFailedEventHandler(activationPage_LicenseFailedEvent);
            activatedPage = new ActivatedPage();
            activatedPage.LicenseActivatedEvent += new ActivatedPage.LicenseActivatedEventHandler(activatedPage_LicenseActivatedEvent);
            activationFaildPage = new ActivationFailedPage();
            activationFaildPage.ActivationFailedEvent += new ActivationFailedPage.ActivationFailedEventHandler(activationFaildPage_ActivationFailedEvent);          
            continueTrialPage = new ContinueTrialPage(demoDaysLeft);

            // Both handlers send status into bWorker1.ReportProgress.
            loginPage.StatusChangedEvent += new WizardPage.StatusChangedEventHandler(loginPage_StatusChangedEvent);
            activationPage.StatusChangedEvent += new WizardPage.StatusChangedEventHandler(activationPage_StatusChangedEvent);
            // A value of -1 selects the first-run set, which opens with a new FirstPage and
            // startTrialPage. Any other value, such as 5, selects secondPage and ends with
            // continueTrialPage. The login, activation, activated and failed pages appear in both
            // sets. Pages built for the other set are still constructed and subscribed, but they
            // are never added to Controls.
            if ( demoDaysLeft == -1)
            {
                this.Controls.AddRange(new Control[] { new FirstPage(), startTrialPage, loginPage, 
                activationPage, activatedPage,activationFaildPage});
            }
            else
            {

                this.Controls.AddRange(new Control[] { secondPage, loginPage,  activationPage, 
                activatedPage,activationFaildPage, continueTrialPage});
            }
           
        }
        /// <summary>
        /// Progress is always reported as 0, so only the status object carries information to
        /// whatever handles the worker's progress.
        /// </summary>
        void activationPage_StatusChangedEvent(WizardPage.StatusEventArgs args)
        {         
            bWorker1.ReportProgress(0, args.status);
        }

        void loginPage_StatusChangedEvent(WizardPage.StatusEventArgs args)
        {       
            bWorker1.ReportProgress(0,args.status);
        }

        /// <summary>
        /// A failure reported by the failed-activation page surfaces as NoLicenseEvent. This is
        /// separate from LicenseFailedEvent, which the activation page raises.
        /// </summary>
        void activationFaildPage_ActivationFailedEvent()
        {
            OnNoLicenseEvent();
        }

        void activatedPage_LicenseActivatedEvent()
        {
            OnLicenseActivatedEvent();
        }

        void activationPage_LicenseFailedEvent()
        {
            OnLicenseFailedEvent();
        }

        void loginPage_LoginFailedEvent()
        {
            OnLoginFailedEvent();
        }

        /// <summary>
        /// Copies the logged-in user onto activationPage, so activation has the user that LoginPage
        /// produced.
        /// </summary>
        void loginPage_LoginSuccessEvent(LoginPage.LoginSuccesEventArgs args)
        {
            activationPage.user = args.user;            
        }

        void startTrialPage_OnDemoActivatedEvent()
        {           
            OnDemoActivated();
        }
        
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // m_nextButton
            // 
            this.m_nextButton.Click += new System.EventHandler(this.m_nextButton_Click);
            // 
            // MyWizardForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(499, 362);
            this.Name = "MyWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Para 3d License";            
            this.ResumeLayout(false);

        }
        private void m_nextButton_Click(object sender, EventArgs e)
        {
        }

        #region Events

        public event DemoActivated DemoActivatedEvent;
        /// <summary>
        /// The null check skips the call when nothing has subscribed; invoking an empty event would
        /// throw a NullReferenceException.
        /// </summary>
        protected virtual void OnDemoActivated()
        {
            if (DemoActivatedEvent != null)
            {
                DemoActivatedEvent();
            }
        }

        public delegate void DemoActivated();

        public event LoginFailedEventHandler LoginFailedEvent;

        /// <summary>
        /// The same null-checked raise pattern is repeated for each of the form's events.
        /// </summary>
        public void OnLoginFailedEvent()
        {
            if (LoginFailedEvent != null)
            {
                LoginFailedEvent();
            }
        }

        public delegate void LoginFailedEventHandler();

        public event LicenseFailedEventHandler LicenseFailedEvent;
     
        public void OnLicenseFailedEvent()
        {
            if (LicenseFailedEvent != null)
            {
                LicenseFailedEvent();
            }
        }

        public delegate void LicenseFailedEventHandler();

        public event LicenseActivatedEventHandler LicenseActivatedEvent;

        public void OnLicenseActivatedEvent()
        {           
            if (LicenseActivatedEvent != null)
            {
                LicenseActivatedEvent();
            }
        }

        public delegate void LicenseActivatedEventHandler();

        public event NoLicenseEventHandler NoLicenseEvent;

        /// <summary>
        /// Raised only through activationFaildPage_ActivationFailedEvent in the code shown.
        /// </summary>
        public void OnNoLicenseEvent()
        {
            if (NoLicenseEvent != null)
            {
                NoLicenseEvent();
            }
        }

        public delegate void NoLicenseEventHandler();
        #endregion
    }
}
