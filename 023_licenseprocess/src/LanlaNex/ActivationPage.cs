/*
 * When the wizard shows the page, it refills the list from the server. When Next is pressed, it
 * sends the signed-in user, this computer's request code and the chosen licence's id, then checks
 * that the licence file for this version is on disk. Each failing step overwrites one error text,
 * which the status line reports on the failed path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using licenseprocess;

namespace LanlaNex
{
    /// <summary>
    /// Lists the signed-in user's licences and activates the chosen one for this computer. Only
    /// an activation the server grants, with its licence file downloaded, leads to ActivatedPage;
    /// anything else raises LicenseFailedEvent and leads to ActivationFailedPage.
    /// </summary>
    public class ActivationPage : WizardPage
    {
        public delegate void LicenseFailedEventHandler();

        public event LicenseFailedEventHandler LicenseFailedEvent;

        /// <summary>
        /// Must be set before Next; a null user makes the activation call throw, which ends on
        /// ActivationFailedPage with the exception's message.
        /// </summary>
        public ParaUser user;

        PrivoVoClient client;
        LicenseInfo licenseInfo;
        /// <summary>
        /// Shows each LicenseInfo item by its licenseName member.
        /// </summary>
        ListBox m_licenseList = new ListBox { DisplayMember = "licenseName" };

        public ActivationPage(PrivoVoClient client, LicenseInfo licenseInfo, string productCode)
        {
            this.client = client;
            this.licenseInfo = licenseInfo;
            AddText("Choose the licence to activate on this computer.", 16, 24);
            m_licenseList.SetBounds(16, 44, 460, 200);
            Controls.Add(m_licenseList);
        }

        internal override void OnSetActive()
        {
            OnStatusChanged("Reading your licences...");
            m_licenseList.Items.Clear();
            List<LicenseInfo> licenses = null;
            try
            {
                licenses = client.listLicenses();
            }
            catch (Exception)
            {
            }
            // A thrown call and a null answer both leave licenses null and the list empty.
            if (licenses != null)
            {
                m_licenseList.Items.AddRange(licenses.ToArray());
            }
            OnStatusChanged(licenses == null ? "The licence server listed no licences." : licenses.Count + " licences.");
        }

        internal override WizardPage OnWizardNext(WizardPage following)
        {
            var license = m_licenseList.SelectedItem as LicenseInfo;
            // Kept when nothing is selected; later steps replace it, so the status shows the last
            // reason.
            string error = "No licence was chosen.";
            if (license != null)
            {
                OnStatusChanged("Activating...");
                try
                {
                    PrivoVoClient.ActivationResult result = client.activateLicense(user.userName, licenseInfo.requestCode, license.userLicenseId, user);
                    error = result.ErrorString;
                    if (result.Result)
                    {
                        client.downloadLicenseFile(license.userLicenseId, licenseInfo.version);
                        // A granted activation counts only once the downloaded file exists for
                        // this version.
                        if (client.licFileExists(licenseInfo.version))
                        {
                            OnStatusChanged("Licence activated.");
                            return following;
                        }
                        error = "The licence file could not be downloaded.";
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }
            OnStatusChanged("No activation: " + error);
            if (LicenseFailedEvent != null)
            {
                LicenseFailedEvent();
            }
            // Sibling takes the first ActivationFailedPage among the form's controls and throws
            // when there is none.
            return Sibling<ActivationFailedPage>();
        }
    }
}
