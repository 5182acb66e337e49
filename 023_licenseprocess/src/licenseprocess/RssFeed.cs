/*
 * Reads the blog's RSS feed into BlogPost objects and picks random posts or slider images for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.IO;

namespace licenseprocess
{
    public class RssFeed
    {
        /// <summary>
        /// Downloads the whole feed synchronously and parses it with DTD processing ignored and no
        /// external resolver. Each item element becomes a BlogPost, with pubDate parsed by
        /// DateTime.Parse under the current culture. An item lacking title, link, comments or
        /// pubDate makes Element return null, and reading its Value then throws.
        /// </summary>
        public static List<BlogPost> getFeed()
        {
            Uri url = new Uri(Configuration.feedUrl);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            // Open a StreamReader for the xml text.
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // Read xml from stream
                string xml = reader.ReadToEnd();
                XDocument xdoc;
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader xmlReader = XmlReader.Create(new StringReader(xml), settings))
                {
                    xdoc = XDocument.Load(xmlReader);
                }

                // Get all of the "item" nodes.
                List<BlogPost> entries = xdoc.Descendants("item").Select(p => new BlogPost
                {
                    Title = p.Element("title").Value,
                    Link = p.Element("link").Value,
                    Comments = p.Element("comments").Value,
                    PubDate = DateTime.Parse(p.Element("pubDate").Value),
                }).ToList();

                

                return entries;
            };

        }

        public static string getSliderPicture()
        {
            // Next(1, 4) excludes 4, so the file name is slide (1).jpg, slide (2).jpg or slide
            // (3).jpg.
            return Configuration.sliderUri + "slide ("
                + new Random().Next(1, 4).ToString() +").jpg";
        }

        public static BlogPost getRandomFeed()
        {
            List<BlogPost> entries = getFeed();

            // An empty feed gives index 0, and entries[0] then throws ArgumentOutOfRangeException.
            var randomIndex = new Random().Next(0, entries.Count);

            return entries[randomIndex];
        }
    }
}
