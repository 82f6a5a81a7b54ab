using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace RALLEVEL.Launcher.NewsFeed
{
    /// <summary>
    /// Parses a RALLEVEL news feed.
    /// </summary>
    public class NewsFeedParser
    {
        private const string Uri = @"http://www.gamemod.example/feed/";
        
        /// <summary>
        /// Gets the latest <see cref="NewsEntry"/> items.
        /// </summary>
        /// <returns>An enumerable object containing the news entries.</returns>
        public static IEnumerable<NewsEntry> GetEntries()
        {
            // Ignore skips a DOCTYPE where the default Prohibit would throw, and entities it
            // declares are not expanded. Whitespace-only text nodes are dropped.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true };
            XDocument doc;
            // The feed is read straight from the network, and any fetch or XML error propagates to
            // the caller.
            using (var reader = XmlReader.Create(Uri, settings))
            {
                doc = XDocument.Load(reader);
            }

            // This is a deferred query, so a malformed entry throws only when the result is
            // enumerated.
            return ParseEntries(doc);
        }

        /// <summary>
        /// Parses the specified XML document and returns a <see cref="IEnumerable{T}"/> of <see cref="NewsEntry"/>.
        /// </summary>
        /// <param name="doc">The document to parse. Must not be null.</param>
        /// <returns>An enumerable object containing the parsed news entries.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the specified document is null.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when documente has invalid or incompatible XML structure.</exception>
        public static IEnumerable<NewsEntry> ParseEntries(XDocument doc)
        {
            // The method is not an iterator, so a null doc fails here at the call rather than on
            // enumeration.
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // select a new NewsEntry object from each child node of the root
            return from newsEntryItem in doc.Root.Elements()
                   select new NewsEntry(
                           newsEntryItem.Element("title").Value,
                           DateTime.Parse(newsEntryItem.Element("pubDate").Value),
                           new Uri(newsEntryItem.Element("link").Value),
                           newsEntryItem.Element("description").Value);
        }
    }
}
