/*
 * Holds the account details that userLogin returns and that activateLicense and upgradeLicense
 * send back as form fields.
 */
using System.Net.Http;
using Newtonsoft.Json;
using licenseprocess;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace licenseprocess
{
    public class ParaUser
    {
        public string userName { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string tel { get; set; }
        public string address { get; set; }
        public string country { get; set; }

        public ParaUser()
        {

        }

        public override string ToString()
        {
            // Null fields concatenate as empty text, so missing names leave runs of spaces.
            return userName + " " + firstName + " " + lastName + " " + email;
        }
    }
}
