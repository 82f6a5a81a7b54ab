/*
 * Repairs a build from a list of corrupted files using two threads. A downloader thread fetches
 * replacement files one at a time into temporary files next to their targets, while the
 * operation's own thread drains installQueue, applying deletes, moves and replacements through a
 * FileTransaction. Delete entries enter installQueue in the constructor, downloaded entries follow
 * as each download ends, and SignalFinished lets the install loop end. The transaction is
 * committed only when no cancel or download error occurred; otherwise PerformCleanup rolls it
 * back.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using Ixvizo;
using Ixvizo.IO;
using Ixvizo.Threading;
using File = System.IO.File;

namespace RALLEVEL.Launcher.Repair
{
    /// <summary>
    /// Provides functionality for repairing builds (e.g. re-downloading corrupt files).
    /// </summary>
    public sealed class BuildRepairer : Ixvizo.Threading.AsyncOperation
    {
        /// <summary>
        /// The base URI where the updated build files can be downloaded from.
        /// </summary>
        public const String BaseDownloadUri = "http://updates.game-builds.example/build/";

        #region Static

        /// <summary>
        /// The temporary download name is the target path plus this suffix, e.g. Game/a.pak becomes
        /// Game/a.pak.downloadtemp.tmp; PerformCleanup deletes every file with it under the root
        /// folder.
        /// </summary>
        public const String DownloadTempFileExtension = ".downloadtemp.tmp";

        /// <summary>
        /// Progress units for installing one entry; a downloaded entry adds 100 more for its
        /// download percentage.
        /// </summary>
        private const Double _InstallProgress = 5;

        private static String _GetTempFilePath(String filePath)
        {
            return filePath + DownloadTempFileExtension;
        }

        #endregion Static

        private readonly ManualResetEvent pauseWaitEvent = new ManualResetEvent(true);
        /// <summary>
        /// Set by the completion handler and awaited by the downloader, so only one download runs
        /// at a time.
        /// </summary>
        private readonly AutoResetEvent fileDownloadWaitEvent = new AutoResetEvent(false);
        private readonly WebClient webClient = new WebClient();
        private readonly BlockingQueue<CorruptedFileInfo> installQueue = new BlockingQueue<CorruptedFileInfo>();
        private readonly Queue<CorruptedFileInfo> downloadQueue = new Queue<CorruptedFileInfo>();
        private readonly FileTransaction fileInstallTrans = new FileTransaction();

        private readonly Int32 corruptFileCount;
        private readonly Double maxProgress;

        private readonly Thread downloaderThread;
        
        private AsyncOperationState opState;
        private CancelRequest cancelRequest;
        private Boolean isDownloaderFinished;
        private Exception downloadError;

        private RepairProgressReport currentDownloadingFileProgressReport;
        private Double savedProgressPercent;

        /// <summary>
        /// Budgets progress per entry: for two downloads and one delete, maxProgress is 2 × 105 + 5
        /// = 215.
        /// </summary>
        public BuildRepairer(CorruptedFileInfo[] fileList) : base(null, AsyncOperationOptions.AllowSingleCancellation)
        {
            corruptFileCount = fileList.Length;

            webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;

            downloaderThread = new Thread(_ExecuteDownloader);
            downloaderThread.Name = "RALLEVEL.Launcher.Repair.BuildRepairer.Downloader";

            foreach (CorruptedFileInfo fileInfo in fileList)
            {
                if (fileInfo.Action == CorruptedFileAction.Delete)
                {
                    installQueue.Enqueue(fileInfo);
                    maxProgress += _InstallProgress;
                }
                else
                {
                    downloadQueue.Enqueue(fileInfo);
                    maxProgress += (100 + _InstallProgress);
                }
            }
        }

        void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Maps the 0–100 percent of the current file onto the overall scale by offsetting it
            // with the progress saved just before this download began.
            opState.SetProgress(savedProgressPercent + e.ProgressPercentage, maxProgress, currentDownloadingFileProgressReport);
        }

        void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            opState.SetProgress(savedProgressPercent + 100, maxProgress, currentDownloadingFileProgressReport);
            // The error is stored before the event is set, so the downloader reads it only after
            // it is written.
            downloadError = e.Error;
            fileDownloadWaitEvent.Set();
        }

        private void _ExecuteDownloader()
        {
            foreach (CorruptedFileInfo fileInfo in downloadQueue)
            {
                WaitIfPaused();
                
                if (cancelRequest != null)
                {
                    cancelRequest.Acknowladge();
                    break;
                }

                currentDownloadingFileProgressReport = new RepairProgressReport(fileInfo, RepairFileStatus.Downloading);
                opState.ReportProgress(0, currentDownloadingFileProgressReport);

                String tempFilePath = _GetTempFilePath(fileInfo.FilePath);

                fileInstallTrans.CreatePath(Path.GetDirectoryName(tempFilePath));

                savedProgressPercent = opState.CurrentProgress;
                webClient.DownloadFileAsync(new Uri(BaseDownloadUri + RepairHelpers.GetRelativePath(fileInfo.FilePath)), tempFilePath);

                fileDownloadWaitEvent.WaitOne();
                // A failed download stops the downloads; the repair then fails and rolls back.
                if (downloadError != null)
                    break;

                installQueue.Enqueue(fileInfo);

                opState.ReportProgress(0, new RepairProgressReport(fileInfo, RepairFileStatus.WaitingForInstall));
            }

            WaitIfPaused();
            // Finished is set before the last check, so a cancel coming in between is
            // acknowledged here and the installer does not wait for this thread; a cancel seen in
            // the loop has been acknowledged already.
            isDownloaderFinished = true;
            if (cancelRequest != null && !cancelRequest.DidAcknowladge)
                cancelRequest.Acknowladge();

            // Lets the install loop in RunOperation end once the queued entries have been
            // installed.
            installQueue.SignalFinished();
        }

        protected void WaitIfPaused()
        {
            pauseWaitEvent.WaitOne();
        }

        private void _DeleteExtraEmptyDirs()
        {
            Log.Trace("Deleting extra empty directories...");

            // Candidates are the root's direct subfolders plus every folder below Game. A folder
            // is deleted when it holds no files at any depth, and the Exists check skips folders
            // already removed along with a deleted parent.
            IEnumerable<String> dirList = Directory.GetDirectories(Launcher.RallevelRootFolder);
            String gameDir = Helpers.CombinePaths(Launcher.RallevelRootFolder, "Game");
            if (Directory.Exists(gameDir))
                dirList = dirList.Concat(Directory.GetDirectories(gameDir, "*", SearchOption.AllDirectories));

            foreach (String dir in dirList.Where(d => Directory.Exists(d) && (Directory.GetFiles(d, "*", SearchOption.AllDirectories).Length == 0)))
                Directory.Delete(dir, true);

            Log.Trace("Directories deleted.");
        }

        protected override void RunOperation(AsyncOperationState operationState, Object userState)
        {
            opState = operationState;
            operationState.SetProgress(0, maxProgress);

            downloaderThread.Start();

            // Enumerates installQueue while the downloader keeps adding to it, so entries install
            // as soon as their download ends.
            foreach (CorruptedFileInfo fileInfo in installQueue)
            {
                WaitIfPaused();
                if (cancelRequest != null)
                {
                    // While the downloader may still be running, the installer acknowledges and
                    // then waits for the downloader's acknowledgement too. This way no download is
                    // left writing when the cancel exception unwinds into cleanup.
                    if (!isDownloaderFinished)
                    {
                        cancelRequest.Acknowladge();
                        cancelRequest.WaitAllAcknowladged();
                    }
                    operationState.ThrowIfCancelled();

                    // Should not be possible
                    throw new InvalidOperationException();
                }

                opState.ReportProgress(0, new RepairProgressReport(fileInfo, RepairFileStatus.Installing));

                switch (fileInfo.Action)
                {
                    case CorruptedFileAction.Delete:
                        fileInstallTrans.DeleteFile(fileInfo.FilePath);
                        break;
                    case CorruptedFileAction.Install:
                        fileInstallTrans.MoveFile(_GetTempFilePath(fileInfo.FilePath), fileInfo.FilePath);
                        break;
                    case CorruptedFileAction.Reinstall:
                        fileInstallTrans.ReplaceFile(fileInfo.FilePath, _GetTempFilePath(fileInfo.FilePath));
                        break;
                }

                opState.ReportProgress(_InstallProgress, new RepairProgressReport(fileInfo, RepairFileStatus.Done));

            }
            // A cancel that ended the downloads before anything was queued is seen here.
            operationState.ThrowIfCancelled();
            // The install loop ended without a cancel, but a failed download stopped the
            // downloader early, so the work done so far is not committed and cleanup rolls it
            // back.
            if (downloadError != null)
                throw new LauncherException("Unable to download a file of your RALLEVEL build: " + downloadError.Message, downloadError);
            fileInstallTrans.Commit();

            // Runs only after a commit, so empty folders left by deleted or moved files are
            // removed from the finished build.
            _DeleteExtraEmptyDirs();
        }

        protected override void PerformCleanup()
        {
            // Any status other than completed undoes the transaction. An InvalidOperationException
            // from Rollback is ignored so that cleanup still deletes temp files and detaches the
            // handlers.
            if (Status != AsyncOperationStatus.Completed)
            {
                try { fileInstallTrans.Rollback(); }
                catch (InvalidOperationException) { }
            }

            foreach (String file in Directory.GetFiles(Launcher.RallevelRootFolder, "*" + DownloadTempFileExtension, SearchOption.AllDirectories))
                File.Delete(file);

            webClient.DownloadProgressChanged -= webClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted -= webClient_DownloadFileCompleted;

            base.PerformCleanup();
        }

        public override void Cancel()
        {
            base.Cancel();
            // Two acknowledgements are expected, matching the two places in this class that
            // acknowledge: the downloader thread and the install loop.
            cancelRequest = new CancelRequest(2);
        }

        public override void Pause()
        {
            // Resetting the event blocks both threads at their next WaitIfPaused call; a download
            // already in progress is not stopped.
            pauseWaitEvent.Reset();
        }

        public override void Resume()
        {
            pauseWaitEvent.Set();
        }
    }
}
