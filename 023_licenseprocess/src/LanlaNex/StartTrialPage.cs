/*
 * The Start trial button runs the request, and its result replaces the page's text. On success the
 * page turns final, so the wizard's button becomes Finish.
 */
using System;
using System.Windows.Forms;
using licenseprocess;

namespace LanlaNex
{
    /// <summary>
    /// Asks the licence server for a trial licence for this computer. Only a licence the server
    /// grants is written and raises OnDemoActivatedEvent; Next goes on to signing in.
    /// </summary>
    public class StartTrialPage : WizardPage
    {
        public delegate void DemoActivatedEventHnadler();

        public event DemoActivatedEventHnadler OnDemoActivatedEvent;

        LicenseInfo licenseInfo;
        Label m_text;

        public StartTrialPage(LicenseInfo licenseInfo)
        {
            this.licenseInfo = licenseInfo;
            m_text = AddText("Start a free trial on this computer, or press Next to activate a licence.", 16, 60);
            var start = new Button { Text = "Start trial" };
            start.SetBounds(16, 84, 120, 24);
            start.Click += (s, e) => StartTrial();
            Controls.Add(start);
        }

        void StartTrial()
        {
            // A new client is made for each press.
            var client = new PrivoVoClient();
            try
            {
                PrivoVoClient.DemoResult result = client.sendDemoRequest(licenseInfo.requestCode, licenseInfo.version);
                // A granted result without a licence counts as a refusal, and nothing is written.
                if (!result.Result || result.License == null)
                {
                    m_text.Text = "The licence server did not grant a trial for this computer.";
                    return;
                }
                client.writeDemoFile(result.License);
            }
            catch (Exception e)
            {
                m_text.Text = "No trial: " + e.Message;
                return;
            }
            m_text.Text = "Your trial has started. Press Finish.";
            // Display must follow setting final, since it relabels Next as Finish and disables
            // Back; Parent must be a WizardForm for the cast.
            final = true;
            ((WizardForm)Parent).Display();
            if (OnDemoActivatedEvent != null)
            {
                // Raised only after the demo file is written and the page is shown as final.
                OnDemoActivatedEvent();
            }
        }
    }
}
