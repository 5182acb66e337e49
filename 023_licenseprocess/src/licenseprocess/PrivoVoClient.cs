/*
 * Talks to the license server over HTTP and keeps the license, demo and cookie files in one folder
 * under the machine-wide application data directory. Every request made through sendPostRequest or
 * sendGetRequest gets a fresh HttpClientHandler that is given the single cookies container, so
 * cookies set by one reply are sent with later calls on the same instance. On a new instance that
 * container is empty, so listLicenses, activateLicense, upgradeLicense and downloadLicenseFile
 * carry no cookies until userLogin has run. Server replies are JSON, deserialized into the small
 * nested result classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace licenseprocess
{
    public class PrivoVoClient
    {

        /// <summary>
        /// Holds the cookies shared by every request handler. Server replies store their cookies
        /// here, later requests send them back, and userLogin writes them to cooks.dat.
        /// </summary>
        CookieContainer cookies;
        /// <summary>
        /// Makes sure the data folder and its Valrilix subfolder exist, because every file path
        /// below lives inside them.
        /// </summary>
        public PrivoVoClient()
        {
            cookies = new CookieContainer();

            if (!Directory.Exists(getParaDataLocation()))
            {
                Directory.CreateDirectory(getParaDataLocation());
            }

            if (!Directory.Exists(getLicFolderLocation()))
            {
                Directory.CreateDirectory(getLicFolderLocation());
            }
                

        }

        /// <summary>
        /// Posts only the client field to the update endpoint and returns the reply body unparsed.
        /// </summary>
        public string getLatestVersion()
        {
            
            
            var postResult = sendPostRequest(Configuration.latestVersionLink);
            return postResult.responseString;

        }

      

        /// <summary>
        /// Example: version "3" gives ...\ValriNia\Valrilix\paramarray3_lic.dat.
        /// </summary>
        public string getLicFileLocation(string version)
        {
            return Path.Combine(getLicFolderLocation(), string.Format("paramarray{0}_lic.dat", version));
        }

        public string getDemoFileLocation()
        {
            return Path.Combine(getLicFolderLocation(), "demo.dat");
        }

        public string getCookiesFileLocation()
        {
            return Path.Combine(getLicFolderLocation(), "cooks.dat");
        }

        /// <summary>
        /// All license, demo and cookie files share this one folder.
        /// </summary>
        public string getLicFolderLocation()
        {
            return Path.Combine(getParaDataLocation(), "Valrilix");
        }

        public string getParaDataLocation()
        {
            // CommonApplicationData is the machine-wide folder shared by all users, not a per-user
            // profile.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"ValriNia");
        }


        public bool licFileExists(string version)
        {
            return System.IO.File.Exists(getLicFileLocation(version));
        }

        /// <summary>
        /// ReadAllText throws if the file is missing, so check licFileExists first.
        /// </summary>
        public string readLicFile(string version)
        {
            return System.IO.File.ReadAllText(getLicFileLocation(version));
        }

        public bool demoFileExists()
        {
            return System.IO.File.Exists(getDemoFileLocation());

        }

        public string readDemoFile()
        {
            return System.IO.File.ReadAllText(getDemoFileLocation());
        }

        /// <summary>
        /// Checks the folder again because it may have been removed since the constructor created
        /// it. WriteAllText replaces any earlier demo file.
        /// </summary>
        public void writeDemoFile(string content)
        {
            if (!System.IO.Directory.Exists(getLicFolderLocation()))
                System.IO.Directory.CreateDirectory(getLicFolderLocation());

            System.IO.File.WriteAllText(getDemoFileLocation(), content);
        }

        /// <summary>
        /// Saves only the cookies the container would send to serverUri, so cookies for other hosts
        /// are dropped. userLogin calls this after every successful login, overwriting cooks.dat
        /// each time.
        /// </summary>
        public void serializeCookies(CookieContainer cookies)
        {
            var saved = new List<SavedCookie>();
            foreach (Cookie cook in cookies.GetCookies(new Uri(Configuration.serverUri)))
            {
                // Only these five attributes are kept. Flags such as Secure or HttpOnly are lost.
                saved.Add(new SavedCookie { Name = cook.Name, Value = cook.Value, Path = cook.Path, Domain = cook.Domain, Expires = cook.Expires });
            }
            File.WriteAllText(getCookiesFileLocation(), JsonConvert.SerializeObject(saved));

        }

        /// <summary>
        /// Rebuilds a container from cooks.dat and returns it without touching the cookies field,
        /// so this instance's own requests do not use it. ReadAllText throws if the file does not
        /// exist.
        /// </summary>
        public CookieContainer deSerializeCookies()
        {
            CookieContainer cookies = new CookieContainer();
            var saved = JsonConvert.DeserializeObject<List<SavedCookie>>(File.ReadAllText(getCookiesFileLocation()));
            foreach (var cook in saved)
            {
                cookies.Add(new Cookie(cook.Name, cook.Value, cook.Path, cook.Domain) { Expires = cook.Expires });
            }
            return cookies;
        }
        
        /// <summary>
        /// Returns the server's DemoResult as it came back. Storing the License text with
        /// writeDemoFile is up to the caller.
        /// </summary>
        public DemoResult sendDemoRequest(string requestCode, string version)
        {
            var postResult = sendPostRequest(Configuration.demoLicenseUri, new KeyValuePair<string, string>("req", requestCode),
                new KeyValuePair<string, string>("version", version));
            var result = JsonConvert.DeserializeObject<DemoResult>(postResult.responseString);

            return result;
        }


        /// <summary>
        /// The userName argument is sent as the email form field.
        /// </summary>
        public ParaUser userLogin(string userName, string passWord)
        {
            try
            {

                var result = sendPostRequest(Configuration.loginUri, new KeyValuePair<string, string>("email", userName),
                    new KeyValuePair<string, string>("pass", passWord));

                LoginResult loginResult = JsonConvert.DeserializeObject<LoginResult>(result.responseString);
                // result.cookies is the same container the request used, so assigning it keeps the
                // cookies the login reply set. A rejected login returns null and writes nothing.
                if (loginResult.Login == true)
                {
                    cookies = result.cookies;
                    serializeCookies(cookies);
                    return loginResult.User;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                throw;
            }

        }


        public List<LicenseInfo> listLicenses()
        {
            try
            {

                // Uses the parameterless overload, so only the client field is posted, along with
                // whatever cookies the shared container holds.
                var result = sendPostRequest(Configuration.LicensesUri);

                LicenseList loginResult = JsonConvert.DeserializeObject<LicenseList>(result.responseString);
                // A Result of false gives null rather than an empty list.
                if (loginResult.Result == true)
                {
                    
                    return loginResult.Licenses;
                }
                else
                {
                    return null;
                }


            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Any failure, whether an HTTP error or a file write error, is caught and ignored. The
        /// only way to see whether the download worked is to check licFileExists afterwards.
        /// </summary>
        public void downloadLicenseFile(string ulid, string version)
        {
            try
            {

                WebClient myWebClient = new WebClient();
                //get cookie 
                string value = "";
                // WebClient does not use the shared container, so every cookie that would go to
                // loginUri is copied by hand into a single Cookie header.
                foreach (var cook in cookies.GetCookies(new Uri(Configuration.loginUri)))
                {
                    // Example: cookies a=1 and b=2 produce the header value a=1; b=2.
                    value += (value.Length > 0 ? "; " : "") + cook.ToString();
                }
                myWebClient.Headers.Add(HttpRequestHeader.Cookie, value);


                // Example: ulid "42" requests .../DownloadLicense/client/PrivoVoClient/ulid/42. An
                // existing file for that version is overwritten.
                myWebClient.DownloadFile(new Uri(Configuration.LicenseDownloadUri
                    + "client/PrivoVoClient/ulid/"
                    + ulid),
                    getLicFileLocation(version));
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// user must not be null, because its fields are read directly.
        /// </summary>
        public ActivationResult activateLicense(string userName, string requestCode, string ulid, ParaUser user)
        {
            var result = sendPostRequest(Configuration.LicenseActivateUri, new KeyValuePair<string, string>("ulid", ulid),
                new KeyValuePair<string, string>("uname", userName), new KeyValuePair<string, string>("req", requestCode),
                new KeyValuePair<string, string>("first_name", user.firstName), new KeyValuePair<string, string>("last_name", user.lastName),
                new KeyValuePair<string, string>("address", user.address), new KeyValuePair<string, string>("tel", user.tel),
                new KeyValuePair<string, string>("country", user.country));

            ActivationResult activationResult = JsonConvert.DeserializeObject<ActivationResult>(result.responseString);

            return activationResult;
        }

        public UpgradeResult upgradeLicense(string ulid, string productCode, string userName, string requestCode, ParaUser user)
        {
            // Sends the same profile fields as activateLicense, but the user name and request code
            // go as user_name and request_code instead of uname and req.
            var result = sendPostRequest(Configuration.UpgradeLicenseUri, new KeyValuePair<string, string>("ulid", ulid),
                new KeyValuePair<string, string>("product_code", productCode), new KeyValuePair<string, string>("user_name", userName),
                new KeyValuePair<string, string>("request_code", requestCode),
                new KeyValuePair<string, string>("first_name", user.firstName), new KeyValuePair<string, string>("last_name", user.lastName),
                new KeyValuePair<string, string>("address", user.address), new KeyValuePair<string, string>("tel", user.tel),
                new KeyValuePair<string, string>("country", user.country));

            UpgradeResult upgradeResult = JsonConvert.DeserializeObject<UpgradeResult>(result.responseString);

            return upgradeResult;
        }

        /// <summary>
        /// A JSON-friendly copy of a Cookie, written by serializeCookies and read back by
        /// deSerializeCookies.
        /// </summary>
        private class SavedCookie
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public string Path { get; set; }
            public string Domain { get; set; }
            public DateTime Expires { get; set; }
        }

        /// <summary>
        /// responseString is the body of a 2xx reply. cookies is the client's own shared container,
        /// not a per-request copy.
        /// </summary>
        public class PostResult
        {
            public string responseString { get; set; }
            public CookieContainer cookies { get; set; }
            public PostResult(string response, CookieContainer cookies)
            {
                this.responseString = response;
                this.cookies = cookies;
            }


        }

        public class ResponseString
        {

            public class ResponseModel
            {
                public bool success { get; set; }
                public string message { get; set; }

            }

            public ResponseModel response;
        }

        /// <summary>
        /// Newtonsoft matches these properties to the reply's JSON keys by name without regard to
        /// case, so renaming a property changes what gets read.
        /// </summary>
        public class LoginResult
        {
            public bool Login { get; set; }
            public ParaUser User { get; set; }

        }

        public class ActivationResult
        {
            public bool Result { get; set; }
            public string ErrorString { get; set; }
        }
        public class UpgradeResult
        {
            public bool Result { get; set; }
            public string ErrorString { get; set; }
        }

        public class LicenseList
        {
            public bool Result { get; set; }
            public List<LicenseInfo> Licenses { get; set; }
        }

        public class DemoResult
        {
            public bool Result { get; set; }
            public string License { get; set; }
        }

        /// <summary>
        /// Catches every exception raised while requesting. It returns the body for a 2xx status,
        /// the status name such as NotFound for any other status, and the text Exception on any
        /// error. It also prints the final URI to the console.
        /// </summary>
        public string sendGetRequest(string path, params KeyValuePair<string, string>[] parameters)
        {
            var handler = new HttpClientHandler()
            {
                AllowAutoRedirect = false,
                UseCookies = true,


            };
            handler.CookieContainer = cookies;

            using (var client = new HttpClient(handler))
            {
                try
                {
                    bool firstParam = true;
                    foreach (var entry in parameters)
                    {
                        if (firstParam)
                        {
                            // Example: parameters (a,1) and (b,2) turn path into path?a=1&b=2.
                            // Keys and values are not escaped, so a value containing & or =
                            // changes the query.
                            path = path + "?" + entry.Key + "=" + entry.Value;
                            firstParam = false;
                        }
                        else
                            path = path + "&" + entry.Key + "=" + entry.Value;


                    }
                    Uri requestUri = new Uri(path);

                    Console.WriteLine(requestUri.ToString());
                    var result = client.GetAsync(requestUri);
                    // Reading Result blocks the calling thread until the request finishes. No
                    // timeout is set here, so HttpClient's default applies.
                    if (result.Result.IsSuccessStatusCode)
                    {
                        var resultString = result.Result.Content.ReadAsStringAsync().Result;
                        return resultString;
                    }
                    else
                    {
                        return result.Result.StatusCode.ToString();
                    }
                }
                catch (Exception)
                {
                    return "Exception";
                }
            }
        }

        /// <summary>
        /// Form-posts the parameters plus client=PrivoVoClient with a 20 second timeout. Redirects
        /// are not followed, so a redirect counts as a non-2xx status, and every non-2xx status
        /// returns null. Network errors and timeouts propagate to the caller.
        /// </summary>
        public PostResult sendPostRequest(string path, params KeyValuePair<string, string>[] parameters)
        {
            Uri requestUri = new Uri(path);

            var handler = new HttpClientHandler()
            {
                AllowAutoRedirect = false,
                UseCookies = true

            };

            handler.CookieContainer = cookies;

            using (var client = new HttpClient(handler))
            {
                client.Timeout = TimeSpan.FromSeconds(20);
                // ToDictionary throws ArgumentException on a repeated key, and Add throws if a
                // caller passes its own client parameter.
                var httpContent = parameters.ToDictionary(x => x.Key, x => x.Value);
                httpContent.Add("client", "PrivoVoClient");

                FormUrlEncodedContent postData = new FormUrlEncodedContent(httpContent);


                try
                {
                    var result = client.PostAsync(requestUri, postData).Result;
                    if (result.IsSuccessStatusCode)
                    {
                        var resultString = result.Content.ReadAsStringAsync().Result;

                        // Passing the shared container lets userLogin keep the cookies this reply
                        // set.
                        var presult = new PostResult(resultString, this.cookies);
                        return presult;

                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }


        /// <summary>
        /// Works like the overload above with no extra fields, except that it also swallows
        /// exceptions and returns null for them. Callers therefore see every failure only as a null
        /// result.
        /// </summary>
        public PostResult sendPostRequest(string path)
        {
            Uri requestUri = new Uri(path);

            var handler = new HttpClientHandler()
            {
                AllowAutoRedirect = false,
                UseCookies = true

            };

            handler.CookieContainer = cookies;

            using (var client = new HttpClient(handler) 
            {
                Timeout = TimeSpan.FromSeconds(20)
            })
            {
                var httpContent = new Dictionary<string, string>();
                httpContent.Add("client", "PrivoVoClient");

                FormUrlEncodedContent postData = new FormUrlEncodedContent(httpContent);


                try
                {
                    var result = client.PostAsync(requestUri, postData).Result;
                    if (result.IsSuccessStatusCode)
                    {
                        var resultString = result.Content.ReadAsStringAsync().Result;

                        var presult = new PostResult(resultString, this.cookies);
                        return presult;

                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }

        }
    }

}
