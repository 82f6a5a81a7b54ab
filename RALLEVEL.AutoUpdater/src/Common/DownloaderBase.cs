using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using Ixvizo;
using RALLEVEL.AutoUpdater.Downloader;

namespace RALLEVEL.AutoUpdater.Common
{
    /// <summary>Base of the downloader implementations. Contains default message maps.</summary>
    public abstract class DownloaderBase : IDownloader
    {
        #region Local constants

        /// <summary>The file name that is used as local file name while downloading the torrent file.</summary>
        public const string LocalTorrentFileName = "update.torrent";

        #endregion

        /// <summary>Initializes a new instance of the base downloader.</summary>
        /// <param name="update">Information containing the update itself. You MUST provide a valid
        /// UpdateInfo instance as its properties may be used in child classes.</param>
        protected DownloaderBase(UpdateInfo update)
        {
            Update = update;
            // Both the torrent file and the downloaded payload live in Update.DownloadPath, so
            // FolderPath is derived from this path rather than stored separately.
            TorrentPath = Helpers.CombinePaths(Update.DownloadPath, LocalTorrentFileName);
        }

        #region Virtual interface implementations

        public abstract void Start();
        public abstract void StartSeeding();
        public abstract void Pause();
        public abstract void Resume();
        public abstract void Cancel();
        public abstract void Cancel(Action callback);

        #endregion

        #region Properties

        /// <summary>Gets the information of the update that this downloader downloads.</summary>
        public UpdateInfo Update { get; private set; }

        /// <summary>Gets a value indicating whether the downloader, its operating threads and all its resources
        /// has been disposed.</summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>Gets a value indicating if this downloader can be in a state right now that allows cancelling
        /// the operation.</summary>
        public virtual bool CanCancel { get; protected set; }

        /// <summary>Gets a value indicating if this downloader can be in a state right now that allows pausing the
        /// operation.</summary>
        public virtual bool CanPause { get; protected set; }

        /// <summary>Gets the absolute path of the folder in which the downloaded files are located on disk.</summary>
        public virtual string FolderPath
        {
            get
            {
                // Always the folder of TorrentPath; a subclass that overrides TorrentPath moves
                // this folder along with it.
                return Path.GetDirectoryName(TorrentPath);
            }
        }

        /// <summary>Gets the absolute path of the torrent file used to download this update.</summary>
        public virtual string TorrentPath { get; protected set; }

        /// <summary>Gets a value indicating whether the downloader is currently working by actively downloading
        /// or uploading, exchanging peers, hashing torrent or does anything that is runtime.</summary>
        public virtual bool IsWorking
        {
            // Stopping counts as working, so callers treat a downloader that is still winding down
            // as busy.
            get { return (Status == DownloaderStatus.Hashing || Status == DownloaderStatus.Downloading || Status == DownloaderStatus.Stopping); }
        }

        /// <summary>Gets the progress of the downloader/seeder in the range of 0-100.00%.</summary>
        public virtual double Progress { get; protected set; }

        /// <summary>Gets the current status of the downloader.</summary>
        public virtual DownloaderStatus Status { get; protected set; }

        /// <summary>Gets a value indicating whether the downloader is in seeding mode.</summary>
        public virtual bool IsSeeding { get; protected set; }

        /// <summary>Gets the downloader's target's torrent file's total size in bytes.</summary>
        public virtual long TotalSize { get; protected set; }

        #endregion

        #region Event processing

        /// <summary>Raises the <see cref="IDownloader.ProgressChanged"/> event with the provided new percentage value.</summary>
        /// <param name="progress">The new progress as a double-type percentage.</param>
        /// <param name="totalSize">The total size of the target in bytes.</param>
        protected void RaiseProgressChanged(double progress, long totalSize)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, new DownloaderProgressEventArgs(progress, totalSize));
        }

        /// <summary>Raises the <see cref="IDownloader.StatusChanged"/> event with the provided new
        /// status property value.</summary>
        /// <param name="oldStatus">The status the object had before.</param>
        /// <param name="newStatus">The new status.</param>
        protected void RaiseStatusChanged(DownloaderStatus oldStatus, DownloaderStatus newStatus)
        {
            if (StatusChanged != null)
                StatusChanged(this, new DownloaderStatusEventArgs(oldStatus, newStatus));
        }

        /// <summary>Raises the <see cref="IDownloader.PeerCountChanged"/> event with the provided new values.</summary>
        /// <param name="leechers">New leechers count.</param>
        /// <param name="seeders">New seeders count.</param>
        protected void RaisePeerCountChanged(int leechers, int seeders)
        {
            if (PeerCountChanged != null)
                PeerCountChanged(this, new DownloaderPeerEventArgs(leechers, seeders));
        }

        /// <summary>Raises the <see cref="IDownloader.DownloadSpeedChanged"/> event with the provided
        /// up/download speeds.</summary>
        /// <param name="downloadSpeed">New download speed in bytes per second.</param>
        /// <param name="uploadSpeed">New upload speed in bytes per second.</param>
        protected void RaiseDownloadSpeedChanged(long downloadSpeed, long uploadSpeed)
        {
            if (DownloadSpeedChanged != null)
                DownloadSpeedChanged(this, new DownloaderSpeedEventArgs(downloadSpeed, uploadSpeed));
        }

        #endregion

        #region Actions

        /// <summary>Helper method that handles the process of changing the downloader's status, raising relevant events.</summary>
        /// <param name="newStatus">New downloader status.</param>
        protected virtual void ChangeStatus(DownloaderStatus newStatus)
        {
            // Setting the same status again is a no-op, so no log entry and no StatusChanged event
            // are produced for repeated calls.
            if (Status == newStatus)
                return;

            // The old value is captured before assignment so the event can report both the old and
            // the new status.
            DownloaderStatus old = Status;
            Status = newStatus;
            Log.Note("Downloader changed status from {0} to {1}.", old, newStatus);
            RaiseStatusChanged(old, newStatus);
        }

        /// <summary>
        /// Mirrors are tried strictly in enumeration order and the first call that does not throw
        /// wins; an empty sequence returns false without any attempt.
        /// </summary>
        private bool _DownloadTorrentFileInternal(IEnumerable<string> mirrors, Action<Uri, string> downloadFile)
        {
            string filePath = TorrentPath;
            Log.Trace("Downloading the torrent file from the first suitable mirror...");

            foreach (string mirror in mirrors)
            {
                try
                {
                    // With the async overload this only proves the download was started, not that
                    // it finished; completion is reported later through DownloadFileCompleted.
                    downloadFile(new Uri(mirror), filePath);
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception from one mirror, including a malformed URI, is logged and the
                    // loop moves on to the next mirror.
                    Log.Note("Failed to download torrent file from mirror '{0}', jumping to next mirror. Error: {1}", mirror, e.Message);
                }
            }

            Log.Warn("Could not download the torrent file from any mirrors provided.");
            return false;
        }

        /// <summary>Downloads the torrent file from one of the mirrors provided in the list. Tries each URL until one
        /// is successful. Method blocks until file is downloaded or no file available.</summary>
        /// <param name="mirrors">An enumerable list of mirror URLs. Each item will be tried in order.</param>
        /// <returns>True, if an URL was successful and the torrent file was downloaded successfully, false otherwise.</returns>
        protected virtual bool DownloadTorrentFile(IEnumerable<string> mirrors)
        {
            // The blocking overload downloads to TorrentPath and overwrites any earlier file
            // there.
            using (var wc = new WebClient())
                return _DownloadTorrentFileInternal(mirrors, wc.DownloadFile);
        }

        /// <summary>Downloads the torrent file from one of the mirrors provided in the list. Tries each URL until one
        /// is successful. Method is non-blocking and invokes the callback when completed or a file is unavailable.</summary>
        /// <param name="mirrors">An enumerable list of mirror URLs. Each item will be tried in order.</param>
        /// <param name="callback">The callback method to invoke once the operation is performed.</param>
        protected virtual void DownloadTorrentFile(IEnumerable<string> mirrors, Action<bool> callback)
        {
            using (var wc = new WebClient())
            {
                // The handler is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe.
                AsyncCompletedEventHandler onCompleted = null;
                onCompleted = (s, e) =>
                {
                    // Unsubscribing first keeps a reused WebClient from calling this callback a
                    // second time.
                    wc.DownloadFileCompleted -= onCompleted;

                    // A cancelled download reports false without logging an error.
                    if (e.Cancelled)
                    {
                        callback(false);
                        return;
                    }

                    // Only handle connection errors and so on here; the mirrors after the failed one
                    // are tried in turn.
                    if (e.Error != null)
                    {
                        Log.Error("Error while downloading torrent file.");
                        Log.LogException(e.Error);
                        DownloadTorrentFile(mirrors.SkipWhile(m => m != ((Uri)e.UserState).OriginalString).Skip(1), callback);
                        return;
                    }

                    // The callback runs at most once per call, either from this handler, from
                    // the start-failure path below or from the call for the remaining mirrors.
                    callback(true);
                };

                wc.DownloadFileCompleted += onCompleted;

                // Reaching here with false means no mirror even started a download, so no
                // completion event will come and the callback has to be called directly.
                if (!_DownloadTorrentFileInternal(mirrors, (uri, path) => wc.DownloadFileAsync(uri, path, uri)))
                {
                    // Removing the handler before calling back keeps a late event from firing the
                    // callback twice.
                    wc.DownloadFileCompleted -= onCompleted;
                    Log.Error("Could not start the download of the torrent file from any mirrors.");
                    callback(false);
                }
            }
        }

        #endregion

        #region Virtual methods from IDownloader

        public abstract void Dispose();

        public event EventHandler<DownloaderStatusEventArgs> StatusChanged;
        public event EventHandler<DownloaderProgressEventArgs> ProgressChanged;
        public event EventHandler<DownloaderSpeedEventArgs> DownloadSpeedChanged;
        public event EventHandler<DownloaderPeerEventArgs> PeerCountChanged;

        #endregion
    }
}
