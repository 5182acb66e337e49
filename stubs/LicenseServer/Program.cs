// Stand-in for the licence server and the blog feed that the licence client (023_licenseprocess)
// calls. It is not that server: it listens on 127.0.0.1 only, answers each path the client calls
// in the shape the client reads, and always refuses: no sign-in, no licence list, no activation, no
// trial, no licence file. GET with feed=rss2 serves feed.xml from beside this program.
// Usage: LicenseServer <port>; then set VALRILIX_LICENSE_SERVER and VALRILIX_BLOG to
// http://127.0.0.1:<port> for the program that uses the client.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public static class Program
    {
        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("refusing licence server on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts answering on a background thread and returns at once.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                    Answer(listener.GetContext());
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            string type = "application/json", body;
            if (context.Request.HttpMethod == "GET" && context.Request.QueryString["feed"] == "rss2")
            {
                type = "application/rss+xml";
                body = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "feed.xml"));
            }
            else if (path == "/license_manager/Login")
                body = "{\"Login\": false}";
            else if (path == "/license_manager/Licenses")
                body = "{\"Result\": false}";
            else if (path == "/license_manager/Activate" || path == "/license_manager/Upgrade")
                body = "{\"Result\": false, \"ErrorString\": \"This server grants no licence.\"}";
            else if (path == "/license_manager/DemoLicense2")
                body = "{\"Result\": false, \"License\": null}";
            else if (path == "/license_manager/CheckUpdate")
            {
                type = "text/plain";
                body = typeof(Program).Assembly.GetName().Version.ToString();
            }
            else
            {
                // DownloadLicense and anything else: no file.
                context.Response.StatusCode = 404;
                body = "";
            }
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + context.Response.StatusCode);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
