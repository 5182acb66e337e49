using System;
using System.Windows.Forms;
using licenseprocess;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// license [demoDaysLeft]: shows the licence wizard for this computer (-1, the default: no
        /// trial started yet) and prints each event it raises. VALRILIX_LICENSE_SERVER points it
        /// at a server.
        /// </summary>
        static void License(string[] args)
        {
            var info = new LicenseInfo { requestCode = Environment.MachineName, version = "1" };
            var form = new LanlaNex.LicenseWizardForm(args.Length > 0 ? int.Parse(args[0]) : -1, info, "Valrilix");
            form.DemoActivatedEvent += () => Console.WriteLine("DemoActivated");
            form.LoginFailedEvent += () => Console.WriteLine("LoginFailed");
            form.LicenseFailedEvent += () => Console.WriteLine("LicenseFailed");
            form.LicenseActivatedEvent += () => Console.WriteLine("LicenseActivated");
            form.NoLicenseEvent += () => Console.WriteLine("NoLicense");
            Application.Run(form);
        }

        /// <summary>feed: prints the blog's posts (date, title, link), then one picked at random.</summary>
        static void Feed(string[] args)
        {
            foreach (BlogPost post in RssFeed.getFeed())
                Console.WriteLine(Post(post));
            Console.WriteLine("random: " + Post(RssFeed.getRandomFeed()));
        }

        static string Post(BlogPost post)
        {
            return post.PubDate.ToString("yyyy-MM-dd HH:mm", Inv) + "\t" + post.Title + "\t" + post.Link;
        }
    }
}
