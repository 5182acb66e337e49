using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Linq;
using LanlaNex;
using licenseprocess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the licence wizard's pages against the refusing licence-server stand-in
    /// (stubs/LicenseServer), started here on a free local port before the client reads its
    /// addresses.
    /// </summary>
    public class LicenseTests
    {
        static LicenseTests()
        {
            // Binding to port 0 lets the system choose a free port, which is read and then
            // released for the server to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The server runs in this process, so its BaseDirectory is the test's own, and it
            // serves the same feed.xml that the feed test reads.
            LicenseServer.Program.Start(port);
            // A static constructor runs before the class is first used, so every test sees these
            // addresses.
            Environment.SetEnvironmentVariable("VALRILIX_LICENSE_SERVER", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("VALRILIX_BLOG", "http://127.0.0.1:" + port);
        }

        static LicenseWizardForm Wizard(int demoDaysLeft, List<string> events)
        {
            var form = new LicenseWizardForm(demoDaysLeft, new LicenseInfo { requestCode = "test-machine", version = "1" }, "Valrilix");
            // Each handler appends its event's name, so the list holds the events in the order
            // they were raised.
            form.DemoActivatedEvent += () => events.Add("DemoActivated");
            form.LoginFailedEvent += () => events.Add("LoginFailed");
            form.LicenseFailedEvent += () => events.Add("LicenseFailed");
            form.LicenseActivatedEvent += () => events.Add("LicenseActivated");
            form.NoLicenseEvent += () => events.Add("NoLicense");
            return form;
        }

        static IEnumerable<T> Find<T>(Control c) where T : Control
        {
            // Depth-first and pre-order over the descendants, excluding c itself: a child is
            // listed before the controls inside it.
            return c.Controls.Cast<Control>().SelectMany(x => (x is T ? new[] { (T)x } : new T[0]).Concat(Find<T>(x)));
        }

        static void Press(Control c, string text)
        {
            // Single throws unless exactly one button in the subtree has this text, so a missing
            // or ambiguous button fails the test at once.
            Find<Button>(c).Single(b => b.Text == text).PerformClick();
        }

        static WizardPage Shown(Form form)
        {
            // Exactly one WizardPage among the form's direct children may be visible; Single
            // throws otherwise.
            return form.Controls.OfType<WizardPage>().Single(p => p.Visible);
        }

        [Fact]
        public void RefusedTrialRaisesNoDemoActivated()
        {
            var events = new List<string>();
            using (var form = Wizard(-1, events))
            {
                // Show makes the buttons visible, which PerformClick needs before it raises Click.
                form.Show();
                Press(form, "Next >");
                Press(form.startTrialPage, "Start trial");
                Assert.Empty(events);
                Assert.False(form.client.demoFileExists());
                Assert.Same(form.startTrialPage, Shown(form));
                Assert.Single(Find<Button>(form), b => b.Text == "Next >");
            }
        }

        [Fact]
        public void RefusedLoginRaisesLoginFailedAndStays()
        {
            var events = new List<string>();
            using (var form = Wizard(12, events))
            {
                form.Show();
                Press(form, "Next >");
                TextBox[] boxes = Find<TextBox>(form.loginPage).ToArray();
                boxes[0].Text = "ann@example.org";
                boxes[1].Text = "secret";
                Press(form, "Next >");
                // Only LoginFailed is raised, and no user reaches the activation page.
                Assert.Equal(new[] { "LoginFailed" }, events);
                Assert.Same(form.loginPage, Shown(form));
                Assert.Null(form.activationPage.user);
            }
        }

        [Fact]
        public void RefusedActivationRaisesLicenseFailedAndEndsOnTheFailedPage()
        {
            var events = new List<string>();
            using (var wizard = Wizard(12, events))
            using (var form = new WizardForm())
            {
                // The wizard's own activation and result pages, still wired to it, with the user
                // the wizard hands over after a sign-in; the stand-in grants none to reach them.
                wizard.activationPage.user = new ParaUser { userName = "ann", email = "ann@example.org" };
                // A WinForms control has one parent, so adding the pages here moves them out of
                // the wizard's own controls.
                form.Controls.AddRange(new Control[] { wizard.activationPage, wizard.activatedPage, wizard.activationFaildPage });
                form.Show();
                Assert.Empty(Find<ListBox>(wizard.activationPage).Single().Items);
                Press(form, "Next >");
                // A refused activation raises LicenseFailed and then NoLicense, in that order.
                Assert.Equal(new[] { "LicenseFailed", "NoLicense" }, events);
                Assert.Same(wizard.activationFaildPage, Shown(form));
                // Finish on the failed page must hide the hosting form.
                Press(form, "Finish");
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void FeedHoldsTheBlogsPosts()
        {
            // The feed is read from the same feed.xml that the in-process server serves, so the
            // parsed posts must match its items in order.
            XElement[] items = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "feed.xml")).Descendants("item").ToArray();
            List<BlogPost> posts = RssFeed.getFeed();
            Assert.Equal(items.Select(i => i.Element("title").Value), posts.Select(p => p.Title));
            // Both sides are compared in UTC, so neither the offset in pubDate nor the local time
            // zone matters.
            Assert.Equal(items.Select(i => DateTimeOffset.Parse(i.Element("pubDate").Value).UtcDateTime), posts.Select(p => p.PubDate.ToUniversalTime()));
            Assert.Contains(RssFeed.getRandomFeed().Link, posts.Select(p => p.Link));
        }

        [Theory]
        [InlineData(-1, "FirstPage StartTrialPage LoginPage ActivationPage ActivatedPage ActivationFailedPage")]
        [InlineData(12, "SecondPage LoginPage ActivationPage ActivatedPage ActivationFailedPage ContinueTrialPage")]
        public void PagesDependOnWhetherATrialHasStarted(int demoDaysLeft, string pages)
        {
            using (var form = Wizard(demoDaysLeft, new List<string>()))
            {
                form.Show();
                // With -1 no trial has started and with 12 one is running; the two cases differ in
                // the order of the form's pages and in the first page shown.
                Assert.Equal(pages, string.Join(" ", form.Controls.OfType<WizardPage>().Select(p => p.GetType().Name)));
                Assert.Equal(pages.Split(' ')[0], Shown(form).GetType().Name);
            }
        }

        [Fact]
        public void ARefusedLicenceListIsNull()
        {
            Assert.Null(new PrivoVoClient().listLicenses());
        }
    }
}
