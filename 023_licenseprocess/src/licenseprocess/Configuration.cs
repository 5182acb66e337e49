namespace licenseprocess
{
    /// <summary>
    /// Endpoint addresses. Only serverUri is a field. The server-based getters read it on every
    /// access, so changing it moves all of them.
    /// </summary>
    class Configuration
    {
        public static string serverUri = "https://www.licensing-vendor.example";
        public static string purchaseUri { get { return "http://vendor-blog.example/parametric-array/?page_id=131"; } }
        public static string resetPassLink { get { return serverUri + "/license_manager/ResetPassWord/Request/email/"; } }
        public static string latestVersionLink { get { return serverUri + "/license_manager/CheckUpdate"; } }
        public static string demoLicenseUri { get { return serverUri + "/license_manager/DemoLicense2/"; } }
        public static string loginUri { get { return serverUri + "/license_manager/Login/"; } }
        public static string LicensesUri { get { return serverUri + "/license_manager/Licenses/"; } }
        /// <summary>
        /// Keep the trailing slash, because download paths are appended to it directly.
        /// </summary>
        public static string LicenseDownloadUri { get { return serverUri + "/license_manager/DownloadLicense/"; } }
        public static string LicenseActivateUri { get { return serverUri + "/license_manager/Activate/"; } }
        public static string UpgradeLicenseUri { get { return serverUri + "/license_manager/Upgrade/"; } }
        public static string feedUrl { get { return "http://vendor-blog.example/parametric-array/?feed=rss2"; } }
        public static string licenseManagerUri { get { return serverUri + "/license_manager/Login/"; } }
    }
}
