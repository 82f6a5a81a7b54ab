/*
 * Finds and repairs corrupted files of the game build in a modal Windows Forms dialog. It is
 * entered in one of two ways: with autoScan, a BuildVerifier is started once the dialog is shown
 * and its events fill the list; with a ready array of corrupted files, the list is filled
 * directly. Both paths end in _InitializeCorruptedBuild, which creates a BuildRepairer and enables
 * the Repair button, and the repairer's progress events then update each list row by its file-path
 * key. Worker events reach the controls through SafeInvoke, and the isFinished and isCancelling
 * flags decide in FormClosing whether the window may close or must first ask the user and cancel
 * the running operation.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Ixvizo;
using Ixvizo.Threading;

using RALLEVEL.Launcher.Properties;

namespace RALLEVEL.Launcher.Repair
{
    public partial class RepairDialog : Form
    {
        #region constants, fields
        private const string CorruptedBuildInfoMessage
            = "Some critical files of your RALLEVEL build have been corrupted.\r\n" +
              "The program can download and reinstall them, repairing your game installation.";
        /// <summary>
        /// Shown while the verifier runs; verifier_Progress appends the file currently being
        /// checked.
        /// </summary>
        private const string ScanningBuildInfoMessage =
            "Scanning your RALLEVEL build for corrupted files... Please wait.";

        /// <summary>
        /// Starts signalled. repairer_Progress sets it after each row update, and the Cancelled
        /// branch of repairer_Finished waits on it, resets it while closing, then sets it again.
        /// </summary>
        private readonly ManualResetEvent guiUpdateEventWaitHandle = new ManualResetEvent(true);

        /// <summary>
        /// Created only in _InitializeCorruptedBuild, and the verifier only in the auto-scan path,
        /// so either may be null; pause, resume, cancel and unsubscribe all check for null.
        /// </summary>
        private BuildRepairer repairer;
        private BuildVerifier verifier;

        /// <summary>
        /// Set once an operation has ended (completed, cancelled, failed, or nothing to repair), so
        /// FormClosing lets the window close without asking.
        /// </summary>
        private bool isFinished;
        /// <summary>
        /// Set after the user confirms cancelling; until isFinished follows, further close attempts
        /// are refused without asking again.
        /// </summary>
        private bool isCancelling;
        #endregion

        #region (de)initialization
        public RepairDialog(bool autoScan)
        {
            InitializeComponent();

            // Removes the designer's sample rows so only real corrupted files appear.
            c_lvCorruptedFiles.Items.Clear();
            if (autoScan)
                _InitializeVerifyBuild();
        }

        /// <summary>
        /// Returns null when DidPass is true, optionally telling the user so; otherwise shows a
        /// repair dialog for CorruptedFileList modally and returns it after it has closed.
        /// </summary>
        public static RepairDialog VerifyBuildShowDialog(bool displayMessage)
        {
            var verifier = BuildVerifier.Initialize();

            if (verifier.DidPass)
            {
                if (displayMessage)
                {
                    MessageBox.Show("Your RALLEVEL build has been verified successfully - no corrupted files found.",
                                    "Build verified", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return null;
            }
            var repairDialog = new RepairDialog(verifier.CorruptedFileList);
            repairDialog.ShowDialog();
            return repairDialog;
        }

        public RepairDialog(CorruptedFileInfo[] corruptedFileList)
            : this(false)
        {
            // The list is filled as the verifier would have filled it.
            foreach (var fileInfo in corruptedFileList)
                verifier_CorruptedFileFound(this, new ValueEventArgs<CorruptedFileInfo>(fileInfo));
            // The repairer is built over the same array whose entries were just added as rows.
            _InitializeCorruptedBuild(corruptedFileList);
        }

        /// <summary>
        /// LauncherException messages are shown as they are; any other exception is also reported
        /// as a crash. isFinished is set before SafeClose so FormClosing closes without the
        /// confirmation box.
        /// </summary>
        private void _HandleOperationException(Exception exception)
        {
            Log.LogException(exception);

            if (exception is LauncherException)
                Helpers.ShowError("{0}", "Launcher error", exception.Message);
            else
            {
                ErrorReporter.ReportCrash(exception);
                Helpers.ShowError("An error has occured while your build was being verified.\n" +
                                  "An error report was submitted to the developer.\n{0}", exception);
            }

            isFinished = true;
            this.SafeClose();
        }

        #endregion

        #region build pause / resume
        /// <summary>
        /// The repairer is checked first, so at most one operation is paused. Used around the
        /// cancel confirmation so work does not advance while the user decides.
        /// </summary>
        private void _PauseOperation()
        {
            if (repairer != null && repairer.IsWorking)
                repairer.Pause();
            else if (verifier != null && verifier.IsWorking)
                verifier.Pause();
        }

        private void _ResumeOperation()
        {
            if (repairer != null && repairer.IsWorking)
                repairer.Resume();
            else if (verifier != null && verifier.IsWorking)
                verifier.Resume();
        }
        #endregion

        #region build verify
        private void _InitializeVerifyBuild()
        {
            // All four handlers are attached before Start runs, so no event is missed.
            verifier = BuildVerifier.Initialize();
            verifier.Finished += verifier_Finished;
            verifier.Progress += verifier_Progress;
            verifier.CorruptedFileFound += verifier_CorruptedFileFound;
            verifier.FileAccessError += verifier_FileAccessError;

            c_lblInfo.Text = ScanningBuildInfoMessage;
            // The scan starts once the dialog is shown, so that the verifier's events find its
            // window.
            Shown += (s, e) => verifier.Start();
        }

        private void verifier_Finished(object sender, AsyncOperationFinishedEventArgs<Unit> e)
        {
            this.SafeInvoke(() =>
            {
                // A cancelled scan closes silently; isFinished lets FormClosing allow it.
                if (e.Status == AsyncOperationStatus.Cancelled)
                {
                    isFinished = true;
                    this.Close();
                    return;
                }
                if (e.Status == AsyncOperationStatus.ThrewException)
                {
                    _HandleOperationException(e.ExceptionThrown);
                    return;
                }

                if (verifier.DidPass)
                {
                    // no corrupted files found
                    isFinished = true;
                    MessageBox.Show("Your RALLEVEL build appears to be valid, no need to repair.",
                                    "Build verified", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.Close();
                    return;
                }
                // The rows are already in the list from verifier_CorruptedFileFound; this only
                // switches the dialog into repair mode.
                _InitializeCorruptedBuild(verifier.CorruptedFileList);
            });
        }

        private void verifier_Progress(object sender, AsyncOperationProgressEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // Convert.ToInt32 rounds, e.g. 42.6 becomes 43; the bar keeps its default range of
                // 0 to 100.
                c_pbProgress.Value = Convert.ToInt32(e.ProgressPercent);

                if (e.UserProgressState != null)
                {
                    string relativePath = ((string)e.UserProgressState);
                    // Strips the root and the separator after it: with root "C:\R" (length 4),
                    // "C:\R\Game\a.pak" becomes Substring(5), "Game\a.pak".
                    if (relativePath.StartsWith(Launcher.RallevelRootFolder))
                        relativePath = relativePath.Substring(Launcher.RallevelRootFolder.Length + 1);

                    c_lblInfo.Text = ScanningBuildInfoMessage + "\nChecking file: " + relativePath + "...";
                }
            });
        }

        /// <summary>
        /// Same stripping as in verifier_Progress; a path outside the root folder is returned
        /// unchanged.
        /// </summary>
        private static string _GetRelativePath(string absolutePath)
        {
            if (absolutePath.StartsWith(Launcher.RallevelRootFolder))
                return absolutePath.Substring(Launcher.RallevelRootFolder.Length + 1);
            return absolutePath;
        }

        private void verifier_CorruptedFileFound(object sender, ValueEventArgs<CorruptedFileInfo> e)
        {
            this.SafeInvoke(() =>
            {
                // The row key is the full FilePath, which repairer_Progress uses to find the row
                // again; the shown text is the relative path and the image key is "pending".
                var lvi = c_lvCorruptedFiles.Items.Add(e.Value.FilePath, RepairHelpers.GetRelativePath(e.Value.FilePath), "pending");
                // Sub-items follow the column order File path, Action, Status, so the status text
                // sits at SubItems[2].
                lvi.SubItems.Add(e.Value.Action.ToString());
                lvi.SubItems.Add("Pending...");
                // Delete rows are red, Install rows blue; any other action keeps the default
                // colour.
                switch (e.Value.Action)
                {
                    case CorruptedFileAction.Delete:
                        lvi.ForeColor = Color.Red;
                        break;

                    case CorruptedFileAction.Install:
                        lvi.ForeColor = Color.Blue;
                        break;
                }
            });
        }

        /// <summary>
        /// Asks the user modally and passes the choice back through SendFeedback; any result other
        /// than Abort or Retry becomes Ignore.
        /// </summary>
        private void verifier_FileAccessError(object sender, FileAccessErrorEventArgs e)
        {
            var ret = MessageBox.Show(
                string.Format("The program has been unable to open the '{0}' in your RALLEVEL build folder.\n" +
                              "Ignoring the file will make it uneiglible for repair.",
                              RepairHelpers.GetRelativePath(e.FilePath)),
                "File access error",
                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);

            FileAccessErrorAction action;
            if (ret == DialogResult.Abort)
                action = FileAccessErrorAction.Abort;
            else if (ret == DialogResult.Retry)
                action = FileAccessErrorAction.Retry;
            else
                action = FileAccessErrorAction.Ignore;

            e.SendFeedback(action);
        }

        #endregion

        #region build repair
        private void _InitializeCorruptedBuild(CorruptedFileInfo[] corruptedFileList)
        {
            repairer = new BuildRepairer(corruptedFileList);
            repairer.Progress += repairer_Progress;
            repairer.Finished += repairer_Finished;

            c_lblInfo.Text = CorruptedBuildInfoMessage;
            // Repair can start only from here, once a repairer exists for c_btnRepair_Click to
            // start.
            c_btnRepair.Enabled = true;
        }

        private void repairer_Progress(object sender, AsyncOperationProgressEventArgs e)
        {
            // Reports without a RepairProgressReport are dropped, and the wait handle is not set
            // for them.
            if (e.UserProgressState == null)
                return;

            var report = (RepairProgressReport)e.UserProgressState;
            this.SafeInvoke(() =>
            {
                // Tag holds "{0} - Repair build"; "F" gives two decimals, so 37.5 becomes "37.50%
                // - Repair build".
                this.Text = string.Format(Tag.ToString(), e.ProgressPercent.ToString("F") + "%");
                c_pbProgress.Value = Convert.ToInt32(e.ProgressPercent);

                // Looks the row up by the FilePath key given in verifier_CorruptedFileFound.
                var lvi = c_lvCorruptedFiles.Items[report.File.FilePath];
                var currentFileStatusItem = lvi.SubItems[2];
                string statusString = "";
                string imageIndexKey = "";
                switch (report.Status)
                {
                    case RepairFileStatus.Downloading:
                        // "N" also gives two decimals, e.g. 12.5 shows as "12.50%".
                        statusString = report.FileProgressPercent.ToString("N") + "%";
                        imageIndexKey = "downloading";
                        break;
                    case RepairFileStatus.WaitingForInstall:
                        statusString = "Queued...";
                        imageIndexKey = "installing";
                        break;
                    case RepairFileStatus.Installing:
                        statusString = "Installing...";
                        imageIndexKey = "installing";
                        break;
                    case RepairFileStatus.Done:
                        statusString = "Done";
                        imageIndexKey = "done";
                        break;
                }
                // A status not handled above leaves empty text and an empty image key.
                currentFileStatusItem.Text = statusString;
                lvi.ImageKey = imageIndexKey;
            });

            guiUpdateEventWaitHandle.Set();
        }

        private void repairer_Finished(object sender, AsyncOperationFinishedEventArgs<Unit> e)
        {
            this.SafeInvoke(() =>
            {
                switch (e.Status)
                {
                    case AsyncOperationStatus.Cancelled:
                        // Waits until the last progress update has set the handle, and holds it
                        // reset while the form closes.
                        guiUpdateEventWaitHandle.WaitOne();
                        guiUpdateEventWaitHandle.Reset();

                        isFinished = true;
                        this.Close();

                        guiUpdateEventWaitHandle.Set();
                        break;

                    case AsyncOperationStatus.ThrewException:
                        _HandleOperationException(e.ExceptionThrown);
                        break;

                    case AsyncOperationStatus.Completed:
                        // The title becomes "Done - Repair build"; isFinished is set before Close
                        // so no confirmation is asked.
                        this.Text = string.Format(Tag.ToString(), "Done");
                        isFinished = true;
                        MessageBox.Show("Your RALLEVEL build has been repaired successfully.",
                                        "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.Close();
                        break;
                }
            });
        }

        #endregion

        #region form handlers
        private void RepairDialog_Shown(object sender, EventArgs e)
        {
            // Keys must match the image keys given to rows: "pending" on creation, then
            // "downloading", "installing" or "done" from repairer_Progress.
            c_lvCorruptedFiles.SmallImageList = new ImageList();
            c_lvCorruptedFiles.SmallImageList.Images.Add("pending", Resources.DownloadIcon);
            c_lvCorruptedFiles.SmallImageList.Images.Add("downloading", Resources.DownloadIcon);
            c_lvCorruptedFiles.SmallImageList.Images.Add("installing", Resources.DownloadIcon);
            c_lvCorruptedFiles.SmallImageList.Images.Add("done", Resources.CheckedIcon);
        }

        private void c_btnRepair_Click(object sender, EventArgs e)
        {
            // Disabled before Start so a second click cannot start the repairer again.
            c_btnRepair.Enabled = false;
            repairer.Start();
        }

        private void c_btnCancel_Click(object sender, EventArgs e)
        {
            // Goes through RepairDialog_FormClosing, which asks for confirmation unless already
            // finished.
            this.Close();
        }

        /// <summary>
        /// When the user confirms and an operation is still working, only a cancel is requested and
        /// closing is refused; the Finished handler's Cancelled branch then closes the form. If
        /// nothing is working, the form closes at once. Answering No resumes the work and keeps the
        /// dialog open.
        /// </summary>
        private void RepairDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool canClose = false;
            if (isFinished)
                canClose = true;
            else if (!isCancelling)
            {
                _PauseOperation();
                var ret = MessageBox.Show("Are you sure you want to cancel?\n" +
                                          "You won't be able to play RALLEVEL until your game is fully repaired.",
                                          "Confirmation",
                                          MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                _ResumeOperation();
                if (ret == DialogResult.Yes)
                {
                    isCancelling = true;
                    Helpers.TryInvoke(() =>
                    {
                        if (repairer != null && repairer.IsWorking)
                            repairer.Cancel();
                        else if (verifier != null && verifier.IsWorking)
                            verifier.Cancel();
                        else
                            canClose = true;
                    });
                }
            }

            if (!canClose)
                e.Cancel = true;
        }

        private void RepairDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaches every handler so the verifier and repairer no longer call into this closed
            // form.
            this.Shown -= RepairDialog_Shown;

            this.FormClosing -= RepairDialog_FormClosing;
            this.FormClosed -= RepairDialog_FormClosed;

            c_btnRepair.Click -= c_btnRepair_Click;
            c_btnCancel.Click -= c_btnCancel_Click;

            if (verifier != null)
            {
                verifier.Finished -= verifier_Finished;
                verifier.CorruptedFileFound -= verifier_CorruptedFileFound;
                verifier.FileAccessError -= verifier_FileAccessError;
                verifier.Progress -= verifier_Progress;
            }

            if (repairer != null)
            {
                repairer.Finished -= repairer_Finished;
                repairer.Progress -= repairer_Progress;
            }
        }
        #endregion
    }
}
