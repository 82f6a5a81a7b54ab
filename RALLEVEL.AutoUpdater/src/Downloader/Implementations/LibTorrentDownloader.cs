/*
 * Downloads an update through a DorsaNor torrent object and reports its state by polling it. Start
 * makes sure the download folder and torrent file exist, adds the torrent and schedules
 * _UpdateStats through a DelayedAction. Each tick reads torrent index 0, raises progress, peer and
 * speed events, and maps the native state to a DownloaderStatus that sets CanPause and CanCancel.
 * Pause and Resume toggle isPaused, which _TranslateState reads on the next tick. Cancel stops the
 * torrent on the caller's thread, the callback overload does it on the thread pool, and Dispose
 * cancels the polling before disposing the torrent.
 */
using System;
using System.IO;
using System.Threading;
using Ixvizo;
using QuanoFen;
using RALLEVEL.AutoUpdater.Common;

namespace RALLEVEL.AutoUpdater.Downloader.Implementations
{
    public class LibTorrentDownloader : DownloaderBase
    {
        #region Constants
        /// <summary>
        /// Passed as the port option to the DorsaNor object that each instance creates.
        /// </summary>
        const int Port = 4072;
        #endregion

        #region Vars
        /// <summary>
        /// Created once per downloader; _UpdateStats reads only index 0, the torrent that Start
        /// adds.
        /// </summary>
        readonly DorsaNor torrent;
        /// <summary>
        /// Null until Start runs, so Dispose checks it before cancelling.
        /// </summary>
        DelayedAction statsUpdater;
        /// <summary>
        /// Set by Pause and cleared by Resume; while it is true, native downloading states are
        /// reported as Paused.
        /// </summary>
        bool isPaused;
        #endregion

        #region Properties
        /// <summary>
        /// Hashing, Downloading and Stopping count as working; Idle, Paused, Completed and Stopped
        /// do not.
        /// </summary>
        public override bool IsWorking
        {
            get
            {
                return Status == DownloaderStatus.Hashing
                       || Status == DownloaderStatus.Downloading
                       || Status == DownloaderStatus.Stopping;
            }
        }
        #endregion

        #region Constructor
        public LibTorrentDownloader(UpdateInfo update)
            : base(update)
        {
            torrent = new DorsaNor();
            torrent.SetOption(DorsaNor.ConfigOption.port, Port);
        }
        #endregion

        #region Methods
        private void _InitStatsUpdater()
        {
            statsUpdater = DelayedAction.Execute(Timeout.Infinite, 300, _UpdateStats);
        }
        void _UpdateStats()
        {
            // Cancel sets these statuses itself, so polling stops here; otherwise a later tick
            // could translate the torrent's state again and replace Stopped.
            if (Status == DownloaderStatus.Stopping || Status == DownloaderStatus.Stopped)
            {
                statsUpdater.Cancel();
                return;
            }

            DorsaNor.TorrentInfo details = torrent.GetTorrentInfo(0);
            // TotalSize is read on the first tick where it is still zero; a native value of 0 is
            // read again on the next tick.
            if (TotalSize == 0)
            {
                TotalSize = details.total_wanted;
                Log.Note("Total download size: {0}", TotalSize);
            }

            // Scales the native progress to a percentage, e.g. 0.25 becomes 25; the event fires
            // only when this value changes.
            double progress = details.progress * 100f;
            if (Progress != progress)
            {
                Progress = progress;
                RaiseProgressChanged(progress, TotalSize);
            }

            // Peer counts and rates are raised on every tick, whether they changed or not.
            RaisePeerCountChanged(details.num_peers, details.num_seeds);
            RaiseDownloadSpeedChanged(details.download_rate, details.upload_rate);

            DownloaderStatus newStatus = _TranslateState(details.state);
            if (Status != newStatus)
            {
                DownloaderStatus oldStatus = Status;
                Status = newStatus;

                // Idle, which comes from an untranslated state, leaves CanPause and CanCancel as
                // they were.
                if (Status == DownloaderStatus.Downloading || Status == DownloaderStatus.Hashing)
                {
                    CanPause = true;
                    CanCancel = true;
                }
                else if (Status == DownloaderStatus.Stopping || Status == DownloaderStatus.Stopped)
                {
                    CanPause = false;
                    CanCancel = false;
                }
                else if (Status == DownloaderStatus.Paused || Status == DownloaderStatus.Completed)
                {
                    CanPause = false;
                    CanCancel = true;
                }

                Log.Note("Downloader changed status from {0} to {1}.", oldStatus, newStatus);
                RaiseStatusChanged(oldStatus, newStatus);
            }
        }
        /// <summary>
        /// Maps native states to statuses, with one side effect: a seeding state sets IsSeeding.
        /// </summary>
        DownloaderStatus _TranslateState(DorsaNor.State state)
        {
            switch (state)
            {
                case DorsaNor.State.allocating:
                case DorsaNor.State.checking_resume_data:
                case DorsaNor.State.queued_for_checking:
                case DorsaNor.State.checking_files:
                    return DownloaderStatus.Hashing;

                case DorsaNor.State.downloading:
                case DorsaNor.State.downloading_metadata:
                    // E.g. after Pause, a native downloading state becomes Paused, which is the
                    // status Resume requires.
                    return isPaused ? DownloaderStatus.Paused : DownloaderStatus.Downloading;

                case DorsaNor.State.finished:
                    return DownloaderStatus.Completed;

                case DorsaNor.State.seeding:
                    // Only Cancel clears this flag again.
                    IsSeeding = true;
                    return DownloaderStatus.Completed;

                default:
                    Log.Error("Cannot translate native DorsaNor.State '{0}'.", state.ToString());
                    // An unknown state is logged and reported as Idle.
                    return DownloaderStatus.Idle;
            }
        }

        public override void Start()
        {
            // Creates Update.DownloadPath before the torrent file is fetched or the torrent is
            // added.
            if (!Directory.Exists(Update.DownloadPath))
            {
                Log.Trace("Creating folder '{0}' for the update...", Update.DownloadPath);
                Directory.CreateDirectory(Update.DownloadPath);
                Log.Trace("Folder created successfully.");
            }

            // An existing torrent file is reused; otherwise the mirrors are tried, and if they all
            // fail an UpdaterException is thrown before anything is added.
            if (!File.Exists(TorrentPath))
            {
                if (!DownloadTorrentFile(Update.DownloadMirrors))
                    throw new UpdaterException("Unable to download the torrent file from any known mirrors.");
            }

            Log.Trace("Starting download...");
            torrent.AddTorrent(TorrentPath, FolderPath);

            // Polling starts only after the torrent is added, so the first tick has index 0 to
            // read.
            _InitStatsUpdater();
        }
        /// <summary>
        /// Adding the torrent over the files already downloaded checks them and seeds them.
        /// </summary>
        public override void StartSeeding()
        {
            Start();
        }
        /// <summary>
        /// Only a Downloading status can pause; in any other status a warning is logged and nothing
        /// changes.
        /// </summary>
        public override void Pause()
        {
            if (Status != DownloaderStatus.Downloading)
            {
                Log.Warn("The torrent is not downloading in this moment and cannot be paused.");
                return;
            }

            Log.Trace("Download paused.");

            // The flag is set before the native pause, so the next tick reports Paused even while
            // the native state is still downloading.
            isPaused = true;
            torrent.Pause();
        }
        public override void Resume()
        {
            if (Status != DownloaderStatus.Paused)
            {
                Log.Warn("The downloader's status is {0}, not paused: cannot resume", Status);
                return;
            }

            Log.Trace("Resuming download...");

            // Cleared before the native resume, so the next downloading state is reported as
            // Downloading again.
            isPaused = false;
            torrent.Resume();
        }

        public override void Cancel()
        {
            // A repeated cancel returns quietly, before the CanCancel check, so it does not throw.
            if (Status == DownloaderStatus.Stopping || Status == DownloaderStatus.Stopped)
                return;

            if (!CanCancel)
                throw new UpdaterException("The operation cannot be aborted at this point.");

            // Set this status to prevent duplicate abort operations
            ChangeStatus(DownloaderStatus.Stopping);
            // The status is then set to Stopped directly, as polling stops on Stopping and no tick
            // would set it.
            torrent.Stop();

            IsSeeding = false;
            ChangeStatus(DownloaderStatus.Stopped);
        }
        public override void Cancel(Action callback)
        {
            if (Status == DownloaderStatus.Stopping || Status == DownloaderStatus.Stopped)
                return;

            if (!CanCancel)
                throw new UpdaterException("The operation cannot be aborted at this point.");

            // The checks above run first so that an invalid cancel throws on the caller's thread.
            // The worker calls Cancel, which checks again, and runs the callback only after Cancel
            // returns; a null callback is skipped.
            Action<object> worker = objCallback =>
            {
                Cancel();
                var action = objCallback as Action;
                if (action != null)
                    action();
            };
            
            // The callback travels as the work item's state object and is cast back to Action
            // inside the worker.
            ThreadPool.QueueUserWorkItem(worker.Invoke, callback);
        }

        public override void Dispose()
        {
            if (IsDisposed)
                return;

            // The timer is cancelled first, so no tick polls the disposed session; errors from
            // native disposal are ignored.
            if (statsUpdater != null)
                statsUpdater.Cancel();
            Helpers.TryIgnore(torrent.Dispose); // Just in case

            // Set last, so a second call returns at the IsDisposed check.
            IsDisposed = true;
        }
        #endregion
    }
}
