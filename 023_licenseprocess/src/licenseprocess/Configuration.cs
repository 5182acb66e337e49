/*
 * Builds every web address the licensing client and the feed reader use, from a server root and a
 * blog root that are each read once when the type initializes. The getters then append fixed paths
 * to those roots on every read.
 */
using System;

namespace licenseprocess
{
    /// <summary>
    /// Endpoint addresses. The server-based getters read the serverUri field on every access, so
    /// changing it moves all of them. The environment variables
    /// VALRILIX_LICENSE_SERVER and VALRILIX_BLOG, when set, replace the server and blog addresses.
    /// </summary>
    class Configuration
    {
        /// <summary>
        /// This field is public and writable, so assigning it also changes the host whose cookies
        /// PrivoVoClient.serializeCookies saves. It does not change sliderUri, which was already
        /// computed.
        /// </summary>
        public static string serverUri = Setting("VALRILIX_LICENSE_SERVER", "https://www.licensing-vendor.example");
        /// <summary>
        /// Reads the same variable as serverUri but defaults to http. It is computed once, when the
        /// type initializes.
        /// </summary>
        public static string sliderUri = Setting("VALRILIX_LICENSE_SERVER", "http://www.licensing-vendor.example") + "/license_manager/demo_slider/";
        static string blogUri = Setting("VALRILIX_BLOG", "http://vendor-blog.example");
        public static string purchaseUri { get { return blogUri + "/parametric-array/?page_id=131"; } }
        public static string resetPassLink { get { return serverUri + "/license_manager/ResetPassWord/Request/email/"; } }
        public static string latestVersionLink { get { return serverUri + "/license_manager/CheckUpdate"; } }
        public static string demoLicenseUri { get { return serverUri + "/license_manager/DemoLicense2/"; } }
        public static string loginUri { get { return serverUri + "/license_manager/Login/"; } }
        public static string LicensesUri { get { return serverUri + "/license_manager/Licenses/"; } }
        public static string LicenseDownloadUri { get { return serverUri + "/license_manager/DownloadLicense/"; } }
        public static string LicenseActivateUri { get { return serverUri + "/license_manager/Activate/"; } }
        public static string UpgradeLicenseUri { get { return serverUri + "/license_manager/Upgrade/"; } }
        public static string feedUrl { get { return blogUri + "/parametric-array/?feed=rss2"; } }
        public static string licenseManagerUri { get { return serverUri + "/license_manager/Login/"; } }

        static string Setting(string name, string production)
        {
            // Only an unset variable, which yields null, falls back to the built-in address. A set
            // value is used as given, and every path appended to it starts with a slash, so the
            // value should not end in one.
            return Environment.GetEnvironmentVariable(name) ?? production;
        }
    }
}
