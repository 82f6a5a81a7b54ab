/*
 * Holds one news item whose four values are set only through the constructor. Two entries are
 * equal whenever their Uri values match, whatever their title, date or description, and ToString
 * shows the title.
 */
using System;

namespace RALLEVEL.Launcher.NewsFeed
{
    public struct NewsEntry
    {
        public string Title { get; private set; }
        public DateTime Date { get; private set; }
        public Uri Uri { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Chaining to this() sets every field of the struct to its default, so the auto-property
        /// setters below can be called inside a struct constructor.
        /// </summary>
        public NewsEntry(string title, DateTime date, Uri uri, string descr) : this()
        {
            this.Title = title;
            this.Date = date;
            this.Uri = uri;
            this.Description = descr;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is NewsEntry))
                return false;
            try
            {
                return Equals((NewsEntry)obj);
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        public bool Equals(NewsEntry other)
        {
            // Uri overloads ==, so two separate Uri objects for the same address compare equal,
            // and two entries without a Uri also compare equal.
            return Uri == other.Uri;
        }

        public override int GetHashCode()
        {
            // A null Uri hashes to 0, which keeps hashing consistent with Equals for entries that
            // have no link.
            return Uri != null ? Uri.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
