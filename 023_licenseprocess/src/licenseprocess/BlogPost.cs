/*
 * Holds one RSS feed entry, as RssFeed.getFeed fills it from an item element.
 */
using System;

namespace licenseprocess
{
    public class BlogPost
    {
        public string Title { get; set; }

        public string Link { get; set; }

        public string Comments { get; set; }

        public DateTime PubDate { get; set; }
    }
}
