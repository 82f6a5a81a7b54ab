/*
 * Loads the update list XML, turns each Update element into an UpdateInfo and picks the single
 * update to apply, then creates the downloader and installer for it. CheckForUpdate drives the
 * lazy enumeration of _GetAvailableUpdates, so errors retrieving the list surface inside its loop.
 * Relative URIs in the list resolve against the list's own folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using RALLEVEL.AutoUpdater.Common;

namespace RALLEVEL.AutoUpdater
{
  public static class Updater
  {
    private const string UpdateListUri = "http://updates.example/updatelist.xml";

    private static string _EnsureFullUri(string uri) {
      if (!uri.StartsWith("http://") && !uri.StartsWith("https://")) {
        uri = UpdateListUri.Substring(0, UpdateListUri.LastIndexOf('/')) + "/" + uri;
      }
      return uri;
    }

    private static Ixvizo.Lazy<string> _GetReleaseNotes(string uri) {
      return new Ixvizo.Lazy<string>(dluri => {
        using (var wc = new WebClient()) {
          return wc.DownloadString((string)dluri).Trim();
        }
      }, _EnsureFullUri(uri));
    }

    /// <summary>
    /// As an iterator, nothing is fetched until the first enumeration step, and the
    /// UpdaterException for an unreachable or rootless list is thrown there.
    /// </summary>
    private static IEnumerable<UpdateInfo> _GetAvailableUpdates()
    {
      Ixvizo.Log.Trace("Getting update list from URI '{0}'...", UpdateListUri);
      IEnumerable<XElement> xUpdates;
      {
        XDocument doc;
        try {
          doc = XDocument.Load(UpdateListUri);
        } catch (Exception e) {
          Ixvizo.Log.LogException(e);
          throw new UpdaterException("Unable to retrieve the update list.", e);
        }
        if (doc.Root == null) {
          throw new UpdaterException("Unable to retrieve the update list: the update list document is in invalid format (no root).");
        }
        Ixvizo.Log.Trace("Retrieved update list document. Parsing updates...");
        xUpdates = doc.Root.Elements("Update");
      }
      // Each update is parsed on its own: a missing From, To, DownloadMirrors or ReleaseNotes part
      // throws inside the try, and only that update is logged and skipped.
      foreach (var updateElement in from x in xUpdates where x.NodeType != XmlNodeType.Comment select x) {
        UpdateInfo upd;
        try {
          var releaseNotesElement = updateElement.Element("ReleaseNotes");
          var target = UpdateTarget.RALLEVEL; // default
          var targetAttribute = updateElement.Attribute("Target");
          if (targetAttribute != null) {
            try {
              // An unknown Target value is logged and the update keeps the RALLEVEL default.
              target = (UpdateTarget)Enum.Parse(typeof(UpdateTarget), targetAttribute.Value, true);
            }
            catch (Exception) {
              Ixvizo.Log.Error("Unable to convert string '{0}' to UpdateTarget.", targetAttribute.Value);
            }
          }
          // Release notes written as element text are used as they are; an empty element instead
          // names a File whose text is downloaded from its resolved URI and trimmed.
          upd = new UpdateInfo(target,
            Helpers.ParseVersion(updateElement.Attribute("From").Value), Helpers.ParseVersion(updateElement.Attribute("To").Value),
            updateElement.Element("DownloadMirrors").Elements("Mirror").Select(mirrorUriElement => _EnsureFullUri(mirrorUriElement.Attribute("Uri").Value)).ToArray(),
            string.IsNullOrEmpty(releaseNotesElement.Value) ? _GetReleaseNotes(releaseNotesElement.Attribute("File").Value) : (Ixvizo.Lazy<string>)releaseNotesElement.Value
            );
          Ixvizo.Log.Note("Update identified: {0}", upd.ToString());
        } catch (Exception ex) {
          Ixvizo.Log.Warn("Exception occured while parsing an update in the list, skipping...");
          Ixvizo.Log.LogException(ex);
          continue;
        }
        yield return upd;
      }
      Ixvizo.Log.Trace("Finished enumerating updates.");
    }

    public static UpdateInfo CheckForUpdate()
    {
      Ixvizo.Log.Trace("Checking for updates...");
      var mostRecentUpdate = UpdateInfo.Default;
      foreach (var update in _GetAvailableUpdates()) {
        // Updates aimed at the AutoUpdater are compared with this program's version, all others
        // with the installed Rallevel version.
        var cmp = Rallevel.Version;
        if (update.Target == UpdateTarget.AutoUpdater) {
          cmp = Program.Version;
        }
        Ixvizo.Log.Trace("Considering update '{0}' against comparision base version '{1}'...",
          update, cmp);
        if (update.VersionTo <= cmp) {
          Ixvizo.Log.Trace("Skipped update, because it's to-version is lower than or equal to the "+
            "current comparision base version.");
          continue;
        }
        if (!update.IsFullRelease && update.VersionFrom.ToString(3) != cmp.ToString(3)) {
          Ixvizo.Log.Trace("Skipped update, because of from-version mismatch.");
          continue;
        }
        // The higher VersionTo wins, but an AutoUpdater update replaces any other target and is
        // never replaced by one: with RALLEVEL 2.0 chosen, an AutoUpdater 1.5 takes over and a
        // later RALLEVEL 3.0 is skipped.
        if (
            mostRecentUpdate.VersionTo == null || update.VersionTo > mostRecentUpdate.VersionTo || 
            (mostRecentUpdate.Target != UpdateTarget.AutoUpdater && update.Target == UpdateTarget.AutoUpdater)
           ) {
          if (mostRecentUpdate.Target == UpdateTarget.AutoUpdater && update.Target != UpdateTarget.AutoUpdater) {
            Ixvizo.Log.Note("Would-be-relevant update skipped because of the AutoUpdater target priority.");
            continue;
          }
          Ixvizo.Log.Info("Update flagged as most relevant so far.");
          mostRecentUpdate = update;
        }
      }
      if (mostRecentUpdate.IsDefault) {
        Ixvizo.Log.Info("No relevant update was found.");
      }
      return mostRecentUpdate;
    }

    public static IDownloader InitDownloader(UpdateInfo update)
    {
      return new Downloader.Implementations.LibTorrentDownloader(update);
    }

    public static IInstaller InitInstaller(UpdateInfo update)
    {
      return new Installer.Implementations.CompactInstaller(update);
    }
  }

  public class UpdaterException : Exception
  {
    /// <summary>
    /// The message always goes through string.Format, even with no arguments, so literal braces in
    /// it must be doubled.
    /// </summary>
    public UpdaterException(string message, params object[] args) : this(message, (Exception)null, args) { }

    public UpdaterException(string message, Exception innerException, params object[] args) : base(string.Format(message, args), innerException) { }
  }
}
