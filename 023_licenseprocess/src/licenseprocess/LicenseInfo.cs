/*
 * Holds one license record as listLicenses deserializes it from the server's JSON, with most
 * values kept as raw strings.
 */
namespace licenseprocess
{
    public class LicenseInfo
    {
        /// <summary>
        /// Members are numbered from 1, so a licenseType absent from the JSON stays 0, which
        /// matches no named member.
        /// </summary>
        public enum LicenseType{ Commercial=1, Unlimited=2, Student=3, Demo=4};
        
        public string userLicenseId { get; set; }    
        public string licenseId { get; set; }    
        public string licenseName { get; set; }    
        public LicenseType licenseType { get; set; }    
        public string expireDate { get; set; }    
        public string userName { get; set; }    
        public string requestCode { get; set; }    
        public string demoCode { get; set; }    
        public string lastEditTime { get; set; }    
        public string version { get; set; }
        public string productId { get; set; }
        public int upgradePurchased { get; set; }
        public string paymentButton { get; set; }
        public string startDate { get; set; }
        public string latestVersion { get; set; }

    }
}
