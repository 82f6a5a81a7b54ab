/*
 * Runs one update in a single window. A downloader fetches the files, and when it reports
 * Completed a pre-install check runs and an installer applies them. Progress, size, speed and
 * status labels are filled from format strings kept in each label's Tag. The form is built hidden
 * and minimized, its first Shown event starts the download, and minimizing later hides it in the
 * tray with throttled balloons. Closing first cancels the active worker and closes again through
 * SafeClose; closing after completion swaps build folders, deletes update files and may start the
 * Launcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using RALLEVEL.AutoUpdater.Common;
using RALLEVEL.AutoUpdater.Downloader;
using RALLEVEL.AutoUpdater.Installer;
using Ixvizo;

namespace RALLEVEL.AutoUpdater
{
  public class UpdaterForm : Form
  {
    /// <summary>
    /// Balloon tips stay up for 1750 ms, and a new one may appear at most once every 2000 ms;
    /// requests inside that gap are deferred.
    /// </summary>
    private const int BalloonVisibleMilliseconds = 1750;
    private const int BalloonAllowDisplayEveryMilliseconds = 2000;

    #region Controls

    /// <summary>
    /// Holds components such as the tray icon, so disposing the form through Dispose below disposes
    /// them as well.
    /// </summary>
    private System.ComponentModel.IContainer components;
    #pragma warning disable 108 // WinForm Designer's requirement
    private System.Windows.Forms.TextBox c_tbReleaseNotes;
    private System.Windows.Forms.Label c_lblUpdateName;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ProgressBar c_pbProgress;
    private System.Windows.Forms.Button c_btnPauseResume;
    private System.Windows.Forms.Label c_lblSize;
    private System.Windows.Forms.Label c_lblProgress;
    private System.Windows.Forms.Label c_lblUpdateStatus;
    private System.Windows.Forms.Label c_lblSpeed;
    private System.Windows.Forms.CheckBox c_cbPreserveDownloads;
    private System.Windows.Forms.Button c_btnCancel;
    private System.Windows.Forms.Panel c_pnlSpeedContainer;
    private System.Windows.Forms.Panel c_pnlProgressPanel;
    private System.Windows.Forms.NotifyIcon c_niTrayIcon;
    private System.Windows.Forms.CheckBox c_cbStartLauncher;
    #pragma warning restore 108
    #endregion
    #region Designer

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Labels and the title keep their format template in Tag and show it raw in Text until code
    /// fills it. Each setter formats from Tag, so the template survives every change of Text.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      var resources = new ComponentResourceManager(typeof(UpdaterForm));
      c_tbReleaseNotes = new System.Windows.Forms.TextBox();
      c_lblUpdateName = new System.Windows.Forms.Label();
      label2 = new System.Windows.Forms.Label();
      c_pbProgress = new System.Windows.Forms.ProgressBar();
      c_btnPauseResume = new System.Windows.Forms.Button();
      c_lblSize = new System.Windows.Forms.Label();
      c_lblProgress = new System.Windows.Forms.Label();
      c_lblUpdateStatus = new System.Windows.Forms.Label();
      c_lblSpeed = new System.Windows.Forms.Label();
      c_cbPreserveDownloads = new System.Windows.Forms.CheckBox();
      c_btnCancel = new System.Windows.Forms.Button();
      c_pnlSpeedContainer = new System.Windows.Forms.Panel();
      c_pnlProgressPanel = new System.Windows.Forms.Panel();
      c_niTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
      c_cbStartLauncher = new System.Windows.Forms.CheckBox();
      c_pnlSpeedContainer.SuspendLayout();
      c_pnlProgressPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // c_tbReleaseNotes
      // 
      c_tbReleaseNotes.AcceptsReturn = true;
      c_tbReleaseNotes.AcceptsTab = true;
      c_tbReleaseNotes.Location = new Point(12, 51);
      c_tbReleaseNotes.Multiline = true;
      c_tbReleaseNotes.Name = "c_tbReleaseNotes";
      c_tbReleaseNotes.ReadOnly = true;
      c_tbReleaseNotes.ScrollBars = ScrollBars.Both;
      c_tbReleaseNotes.Size = new Size(591, 354);
      c_tbReleaseNotes.TabIndex = 0;
      c_tbReleaseNotes.TabStop = false;
      // 
      // c_lblUpdateName
      // 
      c_lblUpdateName.AutoSize = true;
      c_lblUpdateName.Location = new Point(12, 9);
      c_lblUpdateName.Name = "c_lblUpdateName";
      c_lblUpdateName.Size = new Size(212, 13);
      c_lblUpdateName.TabIndex = 1;
      c_lblUpdateName.Tag = "Downloading and installing {1} update {0}...";
      c_lblUpdateName.Text = "Downloading and installing {1} update {0}...";
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Font = new Font("Microsoft Sans Serif", 8.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
      label2.Location = new Point(22, 33);
      label2.Name = "label2";
      label2.Size = new Size(86, 15);
      label2.TabIndex = 3;
      label2.Text = "Release notes";
      // 
      // c_pbProgress
      // 
      c_pbProgress.Location = new Point(11, 427);
      c_pbProgress.Name = "c_pbProgress";
      c_pbProgress.Size = new Size(592, 23);
      c_pbProgress.TabIndex = 0;
      // 
      // c_btnPauseResume
      // 
      c_btnPauseResume.Location = new Point(447, 478);
      c_btnPauseResume.Name = "c_btnPauseResume";
      c_btnPauseResume.Size = new Size(75, 23);
      c_btnPauseResume.TabIndex = 1;
      c_btnPauseResume.Text = "Pause";
      c_btnPauseResume.UseVisualStyleBackColor = true;
      c_btnPauseResume.Click += new EventHandler(c_btnPauseResume_Click);
      // 
      // c_lblSize
      // 
      c_lblSize.AutoEllipsis = true;
      c_lblSize.Location = new Point(14, 411);
      c_lblSize.Name = "c_lblSize";
      c_lblSize.Size = new Size(327, 13);
      c_lblSize.TabIndex = 6;
      c_lblSize.Tag = "Downloaded: {1} / {0} ({2} remaining)";
      c_lblSize.Text = "Downloaded: {1} / {0} ({2} remaining)";
      // 
      // c_lblProgress
      // 
      c_lblProgress.AutoSize = true;
      c_lblProgress.Dock = DockStyle.Right;
      c_lblProgress.Location = new Point(31, 0);
      c_lblProgress.Name = "c_lblProgress";
      c_lblProgress.Size = new Size(68, 13);
      c_lblProgress.TabIndex = 7;
      c_lblProgress.Tag = "Progress: {0}";
      c_lblProgress.Text = "Progress: {0}";
      // 
      // c_lblUpdateStatus
      // 
      c_lblUpdateStatus.AutoEllipsis = true;
      c_lblUpdateStatus.Location = new Point(14, 453);
      c_lblUpdateStatus.Name = "c_lblUpdateStatus";
      c_lblUpdateStatus.Size = new Size(425, 13);
      c_lblUpdateStatus.TabIndex = 8;
      c_lblUpdateStatus.Tag = "{0}";
      c_lblUpdateStatus.Text = "(c_lblUpdateStatus)";
      // 
      // c_lblSpeed
      // 
      c_lblSpeed.AutoSize = true;
      c_lblSpeed.Dock = DockStyle.Right;
      c_lblSpeed.Location = new Point(81, 0);
      c_lblSpeed.Name = "c_lblSpeed";
      c_lblSpeed.Size = new Size(175, 13);
      c_lblSpeed.TabIndex = 9;
      c_lblSpeed.Tag = "Download / upload speed: {0} / {1}";
      c_lblSpeed.Text = "Download / upload speed: {0} / {1}";
      // 
      // c_cbPreserveDownloads
      // 
      c_cbPreserveDownloads.AutoSize = true;
      c_cbPreserveDownloads.Location = new Point(11, 482);
      c_cbPreserveDownloads.Name = "c_cbPreserveDownloads";
      c_cbPreserveDownloads.Size = new Size(228, 17);
      c_cbPreserveDownloads.TabIndex = 11;
      c_cbPreserveDownloads.Text = "Preserve downloaded files (Updates folder)";
      c_cbPreserveDownloads.UseVisualStyleBackColor = true;
      // 
      // c_btnCancel
      // 
      c_btnCancel.Location = new Point(528, 478);
      c_btnCancel.Name = "c_btnCancel";
      c_btnCancel.Size = new Size(75, 23);
      c_btnCancel.TabIndex = 12;
      c_btnCancel.Text = "Cancel";
      c_btnCancel.UseVisualStyleBackColor = true;
      c_btnCancel.Click += new EventHandler(c_btnCancel_Click);
      // 
      // c_pnlSpeedContainer
      // 
      c_pnlSpeedContainer.Controls.Add(c_lblSpeed);
      c_pnlSpeedContainer.Location = new Point(347, 411);
      c_pnlSpeedContainer.Name = "c_pnlSpeedContainer";
      c_pnlSpeedContainer.Size = new Size(256, 16);
      c_pnlSpeedContainer.TabIndex = 13;
      // 
      // c_pnlProgressPanel
      // 
      c_pnlProgressPanel.Controls.Add(c_lblProgress);
      c_pnlProgressPanel.Location = new Point(503, 451);
      c_pnlProgressPanel.Name = "c_pnlProgressPanel";
      c_pnlProgressPanel.Size = new Size(99, 15);
      c_pnlProgressPanel.TabIndex = 14;
      // 
      // c_niTrayIcon
      // 
      c_niTrayIcon.Text = "RALLEVEL AutoUpdater";
      c_niTrayIcon.BalloonTipClicked += new EventHandler(c_niTrayIcon_BalloonTipClicked);
      c_niTrayIcon.MouseClick += new MouseEventHandler(c_niTrayIcon_MouseClick);
      c_niTrayIcon.MouseMove += new MouseEventHandler(c_niTrayIcon_MouseMove);
      // 
      // c_cbStartLauncher
      // 
      c_cbStartLauncher.AutoSize = true;
      c_cbStartLauncher.Checked = true;
      c_cbStartLauncher.CheckState = CheckState.Checked;
      c_cbStartLauncher.Location = new Point(245, 482);
      c_cbStartLauncher.Name = "c_cbStartLauncher";
      c_cbStartLauncher.Size = new Size(174, 17);
      c_cbStartLauncher.TabIndex = 15;
      c_cbStartLauncher.Text = "Start the Launcher after update";
      c_cbStartLauncher.UseVisualStyleBackColor = true;
      // 
      // UpdaterForm
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(614, 504);
      this.Controls.Add(c_cbStartLauncher);
      this.Controls.Add(c_pnlProgressPanel);
      this.Controls.Add(c_pnlSpeedContainer);
      this.Controls.Add(c_btnCancel);
      this.Controls.Add(c_cbPreserveDownloads);
      this.Controls.Add(c_lblUpdateStatus);
      this.Controls.Add(c_lblSize);
      this.Controls.Add(c_btnPauseResume);
      this.Controls.Add(c_pbProgress);
      this.Controls.Add(label2);
      this.Controls.Add(c_lblUpdateName);
      this.Controls.Add(c_tbReleaseNotes);
      this.FormBorderStyle = FormBorderStyle.Fixed3D;
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.Name = "UpdaterForm";
      this.Tag = "{0} {1} - RALLEVEL Auto Updater";
      this.Text = "{0} {1} - RALLEVEL Auto Updater";
      this.FormClosing += new FormClosingEventHandler(UpdaterForm_FormClosing);
      this.FormClosed += new FormClosedEventHandler(UpdaterForm_FormClosed);
      this.Shown += new EventHandler(UpdaterForm_Shown);
      c_pnlSpeedContainer.ResumeLayout(false);
      c_pnlSpeedContainer.PerformLayout();
      c_pnlProgressPanel.ResumeLayout(false);
      c_pnlProgressPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
    #region Initialization

    /// <summary>
    /// True while the download runs, or while the installer is installing or finalizing. Once an
    /// installer exists, its status alone decides the result and replaces the downloader's answer.
    /// </summary>
    public bool IsWorking
    {
      get
      {
        bool working = false;
        if (downloader != null)
          working = downloader.IsWorking;
        if (installer != null)
          working = installer.Status == InstallerStatus.Installing ||
                    installer.Status == InstallerStatus.Finalizing;
        return working;
      }
    }

    /// <summary>
    /// Fills the update title from the target and three-part version, then requests release notes.
    /// The handlers are attached before TryEvaluate, so a value produced during that call still
    /// reaches the text box. The PreserveFiles checkbox is loaded from the helper and writes back
    /// on every change. The form ends hidden and minimized until UpdaterForm_Shown brings it up.
    /// </summary>
    public UpdaterForm(UpdateInfo update)
    {
      InitializeComponent();

      this._InitTrayIcon();

      this._SetStatus("Initializing...");

      this.update = update;
      this.helper = new UpdateHelper(this.update);

      this.c_lblUpdateName.Text = string.Format(c_lblUpdateName.Tag.ToString(), this.update.VersionTo.ToString(3), Helpers.ToDescrStr(this.update.Target));
      this.c_tbReleaseNotes.Text = "Retrieving release notes...";
      this.update.ReleaseNotes.ValueAvailable += this.ReleaseNotes_ValueAvailable;
      this.update.ReleaseNotes.ProviderError += this.ReleaseNotes_ProviderError;
      this.update.ReleaseNotes.TryEvaluate();

      this.c_btnPauseResume.Select();
      this.c_cbPreserveDownloads.Checked = this.helper.PreserveFiles;
      this.c_cbPreserveDownloads.CheckedChanged += (s, e) => this.helper.PreserveFiles = this.c_cbPreserveDownloads.Checked;

      this.Visible = false;
      this.WindowState = FormWindowState.Minimized;
    }

    /// <summary>
    /// Gives the tray icon a menu to restore or close the window and loads the same icon resource
    /// the form uses.
    /// </summary>
    private void _InitTrayIcon()
    {
      var resources = new ComponentResourceManager(typeof(UpdaterForm));
      var ctx = new ContextMenuStrip();
      ctx.Items.AddRange(new ToolStripItem[]
        {
          new ToolStripMenuItem("Restore window", null, (s, e) => this._RestoreWindow()),
          new ToolStripMenuItem("Close", null, (s, e) => this.Close())
        });
      this.c_niTrayIcon.ContextMenuStrip = ctx;
      this.c_niTrayIcon.Icon = ((Icon)(resources.GetObject("$this.Icon")));
    }

    /// <summary>
    /// Shows a balloon only while the tray icon is visible and no sooner than 2000 ms after the
    /// last one. Example: a call 500 ms after the last balloon gives waitInterval 1500, so one
    /// delayed call is scheduled 1500 ms later. Calls in that time simply return, because
    /// isBalloonDisplayDelayed allows only one pending call. Otherwise the text shows percent,
    /// phase, target and version, or a completion message.
    /// </summary>
    private void _DisplayInfoBalloon()
    {
      if (!this.c_niTrayIcon.Visible)
        return;

      if (this.lastDisplayedInfoBalloon != null)
      {
        // Time left before another balloon may appear; zero or more means it is still too soon.
        double waitInterval = BalloonAllowDisplayEveryMilliseconds - (DateTime.Now - this.lastDisplayedInfoBalloon.Value).TotalMilliseconds;
        if (waitInterval >= 0)
        {
          if (!this.isBalloonDisplayDelayed)
          {
            this.isBalloonDisplayDelayed = true;
            DelayedAction.Execute((int)waitInterval, this._DisplayInfoBalloon);
          }
          return;
        }
      }

      this.lastDisplayedInfoBalloon = DateTime.Now;
      this.isBalloonDisplayDelayed = false;

      string text;
      switch (this.activePhase)
      {
        // Nothing has started yet, so no balloon is shown, though the time has already been
        // recorded.
        case UpdaterPhase.Idle:
          return;
        case UpdaterPhase.Completed:
          text = string.Format("Completed installing {0} {1} update.", Helpers.ToDescrStr(this.update.Target), this.update.VersionString);
          break;
        default:
          text = string.Format("{0}% {1} {2} {3}",
            this.currentPercent.ToString("N", NumberFormatInfo.InvariantInfo),
            this.activePhase.ToString(),
            Helpers.ToDescrStr(this.update.Target),
            this.update.VersionString);
          break;
      }

      this.c_niTrayIcon.ShowBalloonTip(BalloonVisibleMilliseconds, "RALLEVEL AutoUpdater", text, ToolTipIcon.Info);
    }

    /// <summary>
    /// Both stay null until their phase starts; IsWorking and FormClosed check for that.
    /// </summary>
    private RALLEVEL.AutoUpdater.Common.IDownloader downloader;
    private RALLEVEL.AutoUpdater.Common.IInstaller installer;
    #endregion

    #region Behaviour

    /// <summary>
    /// Brings the window back from the tray with the state saved when it was minimized, or Normal,
    /// the enum default, if none was saved.
    /// </summary>
    private void _RestoreWindow()
    {
      this.Visible = true;
      this.c_niTrayIcon.Visible = false;
      this.WindowState = this.originalState;
    }

    /// <summary>
    /// Hides a visible window into the tray and does nothing while the form is hidden, as during
    /// construction. The state is saved only when not already minimized, so the saved state is
    /// never Minimized.
    /// </summary>
    private void _MinimizeWindow()
    {
      if (!this.Visible)
        return;

      if (this.WindowState != FormWindowState.Minimized)
      {
        this.originalState = this.WindowState;
        this.WindowState = FormWindowState.Minimized;
      }
      this.c_niTrayIcon.Visible = true;
      this.Visible = false;

      this._DisplayInfoBalloon();
    }

    /// <summary>
    /// Phase shown in balloons and in the title; it stays Idle until the download starts.
    /// </summary>
    private UpdaterPhase activePhase;
    /// <summary>
    /// Last percent passed to _SetProgress, reused by balloons.
    /// </summary>
    private double currentPercent;
    /// <summary>
    /// Last formatted status, used to skip repeats.
    /// </summary>
    private string lastStatusMessage;
    private readonly UpdateInfo update;
    private readonly UpdateHelper helper;
    private FormWindowState originalState;
    /// <summary>
    /// Time of the last balloon, null until the first one.
    /// </summary>
    private DateTime? lastDisplayedInfoBalloon;
    /// <summary>
    /// True while a deferred balloon is pending.
    /// </summary>
    private bool isBalloonDisplayDelayed;

    private void ReleaseNotes_ProviderError(object sender, ExceptionEventArgs e)
    {
      Helpers.SafeInvoke(this, () => c_tbReleaseNotes.Text = "Error retrieving release notes: " + e.Exception.Message);
    }

    /// <summary>
    /// Turns every line break into CRLF, which a multiline TextBox needs. CRLF is first collapsed
    /// to LF so it does not become CR CR LF. Example: "a\r\nb\nc" becomes "a\r\nb\r\nc".
    /// </summary>
    private void ReleaseNotes_ValueAvailable(object sender, ValueEventArgs<string> e)
    {
      Helpers.SafeInvoke(this, () => c_tbReleaseNotes.Text = e.Value.Replace("\r\n", "\n").Replace("\n", "\r\n"));
    }

    private void UpdaterForm_Shown(object sender, EventArgs e) {
      // Making the form visible below raises Shown again under Mono; the download starts once.
      this.Shown -= UpdaterForm_Shown;
      // Resets all readouts to zero before the downloader starts sending events.
      this._SetStatus("Waiting for seeders...");
      this._SetProgress(0);
      this._SetDownloadSize(0, 0, 0);
      this._SetDownloadSpeeds(0, 0);
      this._SetDownloadPeers(0, 0);

      this._InitStartDownload();

      // The state is restored first: a form made visible while minimized goes to the tray.
      this.WindowState = FormWindowState.Normal;
      this.Visible = true;
    }

    /// <summary>
    /// Stores the percent for balloons, then updates the label, bar and title. The bar value comes
    /// from Convert.ToInt32, which rounds halves to even: 42.5 gives 42 and 99.5 gives 100.
    /// </summary>
    void _SetProgress(double percent)
    {
      this.currentPercent = percent;
      Helpers.SafeInvoke(this, () =>
        {
          var percentStr = percent.ToString("N", NumberFormatInfo.InvariantInfo) + "%";
          c_lblProgress.Text = string.Format(c_lblProgress.Tag.ToString(), percentStr);
          c_pbProgress.Value = Convert.ToInt32(percent);
          // With the title Tag this reads, for example, "42.50% Downloading - RALLEVEL Auto
          // Updater".
          this.Text = string.Format(this.Tag.ToString(), percentStr, activePhase);
        });
    }

    /// <summary>
    /// Formats the status with args and drops it when it equals the last message. It is logged
    /// unless it contains "extracting". Logging happens even after the form is disposed; only the
    /// label update is skipped.
    /// </summary>
    void _SetStatus(string status, params object[] args)
    {
      string msg = string.Format(status, args);
      if (lastStatusMessage == msg)
        return;
      lastStatusMessage = msg;

      if(!msg.Contains("extracting"))  /* Do not spam logs */
        Ixvizo.Log.Note("Updater status: {0}", msg);

      if (this.IsDisposed)
        return;

      Helpers.SafeInvoke(this, () =>
        c_lblUpdateStatus.Text = string.Format(c_lblUpdateStatus.Tag.ToString(), msg));
    }

    void _SetDownloadSpeeds(long downloadSpeed, long uploadSpeed)
    {
      if (this.IsDisposed)
        return;

      Helpers.SafeInvoke(this, () => 
        c_lblSpeed.Text = string.Format(c_lblSpeed.Tag.ToString(), Helpers.FormatSize(downloadSpeed), Helpers.FormatSize(uploadSpeed)));
    }

    void _SetDownloadPeers(int seeders, int leechers)
    {
    }

    /// <summary>
    /// Fills in the total, downloaded and remaining sizes. The Tag orders them as {1} / {0} ({2}),
    /// so downloaded appears before total.
    /// </summary>
    void _SetDownloadSize(long total, long downloaded, long remaining)
    {
      if (this.IsDisposed)
        return;

      Helpers.SafeInvoke(this, () =>
        c_lblSize.Text = string.Format(c_lblSize.Tag.ToString(),
          Helpers.FormatSize(total), Helpers.FormatSize(downloaded), Helpers.FormatSize(remaining)));
    }

    /// <summary>
    /// Creates the downloader for this update and attaches every handler before Start, so no early
    /// event is missed. The phase becomes Downloading only after Start returns. Any exception is
    /// logged and shown, the form closes through SafeClose, and the phase stays Idle.
    /// </summary>
    void _InitStartDownload()
    {
      try
      {
        downloader = Updater.InitDownloader(update);
        downloader.StatusChanged += downloader_StatusChanged;
        downloader.ProgressChanged += downloader_ProgressChanged;
        downloader.DownloadSpeedChanged += downloader_DownloadSpeedChanged;
        downloader.PeerCountChanged += downloader_PeerCountChanged;
        downloader.Start();
      }
      catch (Exception ex)
      {
        Ixvizo.Log.Error("Failed to start download, exception below.");
        Ixvizo.Log.LogException(ex);
        Helpers.ShowError("{0}\nPlease try again later. If the problem persists, contact the developer.", "Failed to start download", ex.Message);
        SafeClose();
        return;
      }

      this.activePhase = UpdaterPhase.Downloading;
    }

    /// <summary>
    /// Ignores events once the downloader itself is stopping or stopped. On the first move out of
    /// Idle into hashing or downloading, the size labels show the whole size as remaining. Button
    /// states follow the downloader's CanPause and CanCancel, and each new status sets the phase
    /// and message; Completed hands over to the installer.
    /// </summary>
    void downloader_StatusChanged(object sender, DownloaderStatusEventArgs e)
    {
      if (downloader.Status == DownloaderStatus.Stopping || downloader.Status == DownloaderStatus.Stopped)
        return;

      if (e.OldStatus == DownloaderStatus.Idle)
      {
        if (e.NewStatus == DownloaderStatus.Hashing || e.NewStatus == DownloaderStatus.Downloading)
        {
          this._SetDownloadSize(downloader.TotalSize, 0, downloader.TotalSize);
        }
      }

      Helpers.SafeInvoke(this, () =>
      {
        c_btnPauseResume.Enabled = downloader.CanPause;
        c_btnCancel.Enabled = downloader.CanCancel;
        switch (e.NewStatus)
        {
          case DownloaderStatus.Hashing:
            activePhase = UpdaterPhase.Checking;
            _SetStatus("Checking downloaded update files' integrity...");
            break;
          case DownloaderStatus.Downloading:
            activePhase = UpdaterPhase.Downloading;
            // Coming from Idle or Hashing, no data has arrived yet, so the text says it is waiting
            // for seeders; coming from Paused, it reads as downloading again.
            if (e.OldStatus == DownloaderStatus.Idle || e.OldStatus == DownloaderStatus.Hashing)
              _SetStatus("Waiting for seeders...");
            else
              _SetStatus("Downloading update...");
            break;
          case DownloaderStatus.Paused:
            _SetStatus("Download paused.");
            _SetDownloadSpeeds(0, 0);
            // Kept enabled whatever CanPause says, so a paused download can always be resumed.
            c_btnPauseResume.Enabled = true;
            break;
          case DownloaderStatus.Stopping:
            _SetStatus("Stopping download...");
            break;
          case DownloaderStatus.Stopped:
            _SetStatus("Download stopped.");
            break;
          case DownloaderStatus.Completed:
            _SetStatus("Finalizing download and initializing extraction...");
            _InitStartInstaller();
            break;
        }
      });
    }

    /// <summary>
    /// Refreshes percent and sizes on each progress event. The first event during Downloading
    /// replaces "Waiting for seeders..." with "Downloading update...", and _SetStatus drops the
    /// identical messages that follow.
    /// </summary>
    void downloader_ProgressChanged(object sender, DownloaderProgressEventArgs e)
    {
      if (downloader.Status == DownloaderStatus.Stopping || downloader.Status == DownloaderStatus.Stopped)
        return;

      _SetProgress(e.Progress);
      _SetDownloadSize(e.TotalSize, e.DownloadedSize, e.RemainingSize);
      if (downloader.Status == DownloaderStatus.Downloading)
        _SetStatus("Downloading update...");
    }

    void downloader_DownloadSpeedChanged(object sender, DownloaderSpeedEventArgs e)
    {
      if (downloader.Status == DownloaderStatus.Stopping || downloader.Status == DownloaderStatus.Stopped)
        return;

      _SetDownloadSpeeds(e.DownloadSpeed, e.UploadSpeed);
    }

    void downloader_PeerCountChanged(object sender, DownloaderPeerEventArgs e)
    {
      if (downloader.Status == DownloaderStatus.Stopping || downloader.Status == DownloaderStatus.Stopped)
        return;

      _SetDownloadPeers(e.SeederCount, e.LeecherCount);
    }

    /// <summary>
    /// Repeats the running-process check until it passes, re-running Perform on the same check
    /// after each Retry; Cancel closes the form and returns false. A passing check can still list
    /// processes whose state is uncertain, and those need an OK before it returns true.
    /// </summary>
    bool _PerformPrecheck()
    {
      var check = PreInstallCheck.InitPerform();
      while(!check.DidPass)
      {
        if (MessageBox.Show("The updater cannot start installing the update because the following processes are still running:\n" + string.Join("\n", check.RunningProcessesPath) +
          "\n\nPlease close them to allow the updater to proceed.",
          "Updater cannot proceed", MessageBoxButtons.RetryCancel,
          MessageBoxIcon.Warning) == DialogResult.Cancel)
        {
          this.Close();
          return false;
        }
        
        check.Perform();
      }

      if(check.SuspiciousProcessesPath.Any() && 
        MessageBox.Show("The updater could not determine for certain whether the following processes are running:\n" + string.Join("\n", check.SuspiciousProcessesPath) +
          "\n\nPlease double-check that no Crysis and RALLEVEL related programs are currently running, since it can cause the installer to fail.\nPress OK to proceed with the installing and Cancel to abort it.",
          "Updater warning", MessageBoxButtons.OKCancel,
          MessageBoxIcon.Warning) == DialogResult.Cancel)
      {
        this.Close();
        return false;
      }

      return true;
    }

    /// <summary>
    /// Runs once the download completes and stops if the precheck fails, which has already closed
    /// the form. Handlers are attached before Start. An UpdaterException from Start goes through
    /// installer_Error, so it is reported like errors raised later; other exceptions are not caught
    /// here.
    /// </summary>
    void _InitStartInstaller()
    {
      if (!this._PerformPrecheck())
        return;

      installer = Updater.InitInstaller(update);
      installer.StatusChanged += installer_StatusChanged;
      installer.ProgressChanged += installer_ProgressChanged;
      installer.Error += installer_Error;
      try { installer.Start(); }
      catch (UpdaterException ex)
      {
        installer_Error(installer, new UpdaterErrorEventArgs(ex.Message, ex));
        return;
      }

      _DisplayInfoBalloon();
    }

    /// <summary>
    /// Button states still follow the downloader. Completed sets the phase that FormClosed needs
    /// for its folder swap and cleanup, fills the bar, and turns Cancel into an enabled Close
    /// button so the closing check lets the user out.
    /// </summary>
    void installer_StatusChanged(object sender, InstallerStatusEventArgs e)
    {

      Helpers.SafeInvoke(this, () =>
      {
        c_btnPauseResume.Enabled = downloader.CanPause;
        c_btnCancel.Enabled = downloader.CanCancel;
        switch (e.NewStatus)
        {
          case InstallerStatus.Installing: activePhase = UpdaterPhase.Installing; _SetStatus("Installing update..."); _SetProgress(0); break;
          case InstallerStatus.Cancelling: _SetStatus("Cancelling installation and reverting changes..."); break;
          case InstallerStatus.Cancelled: _SetStatus("Installation cancelled, changes reverted."); break;
          case InstallerStatus.Finalizing: _SetStatus("Finalizing installation..."); break;
          case InstallerStatus.Completed: activePhase = UpdaterPhase.Completed; _SetStatus("The update has been installed successfully."); _SetProgress(100); _DisplayInfoBalloon();
            c_btnCancel.Text = "Close"; c_btnCancel.Enabled = true;  break;
        }
      });
    }

    /// <summary>
    /// Updates the percent and, when a file name is given, names the current file in the status
    /// line.
    /// </summary>
    void installer_ProgressChanged(object sender, InstallerProgressEventArgs e)
    {
      _SetProgress(e.Progress);
      if(e.CurrentFileName != null)
        _SetStatus("Installing {0}...", e.CurrentFileName);
    }

    /// <summary>
    /// Sends an automatic report with the full exception text and puts the message in the status
    /// line. It then brings the window out of the tray and to the front before showing the error
    /// box.
    /// </summary>
    void installer_Error(object sender, UpdaterErrorEventArgs e)
    {
      var report = ErrorReporter.CreateReport("[AutoReport] [Installation error] " + e.GetException().ToString());
      report.SendReport();

      _SetStatus(e.ErrorMessage);

      Helpers.SafeInvoke(this, () =>
        {
          if (!this.Visible)
            _RestoreWindow();
          this.BringToFront();
          Helpers.ShowError("An error has occured while installing. If the problem persists, please contact the developer." + "\nError message: " + e.ErrorMessage, "Installation error");
        });
    }


    /// <summary>
    /// Toggles on the current status: a paused download resumes and the button reads Pause, while
    /// any other status pauses it and the button reads Resume.
    /// </summary>
    private void c_btnPauseResume_Click(object sender, EventArgs e)
    {
      if (downloader.Status == DownloaderStatus.Paused)
      {
        downloader.Resume();
        c_btnPauseResume.Text = "Pause";
      }
      else
      {
        downloader.Pause();
        c_btnPauseResume.Text = "Resume";
      }
    }

    private void c_btnCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Closes through Helpers.SafeInvoke; used as the cancellation callback and after a failed
    /// download start.
    /// </summary>
    public void SafeClose()
    {
      Helpers.SafeInvoke(this, this.Close);
    }

    private void c_niTrayIcon_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
        this._RestoreWindow();
    }

    private void c_niTrayIcon_BalloonTipClicked(object sender, EventArgs e)
    {
      this._RestoreWindow();
    }

    /// <summary>
    /// Hovering over the tray icon asks for a balloon, which the throttle limits to one per 2000
    /// ms.
    /// </summary>
    private void c_niTrayIcon_MouseMove(object sender, MouseEventArgs e)
    {
      this._DisplayInfoBalloon();
    }

    /// <summary>
    /// Set on the first pass through FormClosing. The later close started from SafeClose then skips
    /// the user checks, even though both buttons are disabled by then.
    /// </summary>
    private bool isCancelling;

    /// <summary>
    /// Any resize that ends minimized sends the window to the tray.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      if (this.WindowState == FormWindowState.Minimized)
        this._MinimizeWindow();
    }

    /// <summary>
    /// For a user close that is not yet cancelling, a disabled Cancel button blocks closing, and
    /// running work asks for confirmation. Close() also reports UserClosing, which is why
    /// isCancelling is checked. Next both buttons are disabled. A working or seeding downloader, or
    /// an installing installer, is cancelled with SafeClose as the callback and this close is
    /// cancelled, so the form closes when cancellation finishes.
    /// </summary>
    private void UpdaterForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (e.CloseReason == CloseReason.UserClosing && !this.isCancelling)
      {
        if (!c_btnCancel.Enabled)
        {
          e.Cancel = true;
          MessageBox.Show("Unable to close the updater at this point because it could cause data loss or corruption. Sorry!",
            "Updater cannot close", MessageBoxButtons.OK, MessageBoxIcon.Stop);
          return;
        }
        if (this.IsWorking &&
          MessageBox.Show("The Auto-updater is still working. Are you sure you want to interrupt the update process?",
            "Updater working", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
        {
          e.Cancel = true;
          return;
        }
      }

      this.isCancelling = true;

      this._SetStatus(this.activePhase == UpdaterPhase.Completed ? "Closing updater..." : "Cancelling update...");

      c_btnPauseResume.Enabled = false;
      c_btnCancel.Enabled = false;

      if (downloader != null && (downloader.IsWorking || downloader.IsSeeding))
      {
        downloader.Cancel(this.SafeClose);
        e.Cancel = true;
      }
      else if (this.activePhase == UpdaterPhase.Installing && installer.IsWorking)
      {
        installer.Cancel(this.SafeClose);
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Detaches every event handler and disposes the tray icon, so late events cannot reach the
    /// closed form. The downloader is cancelled and disposed on a thread-pool thread so the window
    /// does not wait for it; the installer is disposed at once.
    /// </summary>
    private void UpdaterForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      this.Shown -= UpdaterForm_Shown;
      this.FormClosing -= UpdaterForm_FormClosing;
      this.FormClosed -= UpdaterForm_FormClosed;
      this.c_niTrayIcon.MouseClick -= c_niTrayIcon_MouseClick;
      this.c_niTrayIcon.MouseMove -= c_niTrayIcon_MouseMove;
      this.c_niTrayIcon.BalloonTipClicked -= c_niTrayIcon_BalloonTipClicked;
      this.c_niTrayIcon.Dispose();

      this.c_btnPauseResume.Click -= c_btnPauseResume_Click;
      this.c_btnCancel.Click -= c_btnCancel_Click;

      if (this.downloader != null)
      {
        this.downloader.StatusChanged -= downloader_StatusChanged;
        this.downloader.ProgressChanged -= downloader_ProgressChanged;
        this.downloader.PeerCountChanged -= downloader_PeerCountChanged;
        this.downloader.DownloadSpeedChanged -= downloader_DownloadSpeedChanged;

        ThreadPool.QueueUserWorkItem(s =>
        {
          this.downloader.Cancel();
          this.downloader.Dispose();
        });
      }
      if (installer != null)
      {
        installer.ProgressChanged -= this.installer_ProgressChanged;
        installer.StatusChanged -= this.installer_StatusChanged;
        installer.Error -= installer_Error;

        installer.Dispose();
      }

      // Only a completed install swaps folders, deletes the update files and may start the
      // Launcher.
      if (this.activePhase == UpdaterPhase.Completed)
      {
        // For a full release, the folder holding update.DownloadPath becomes the build folder;
        // this is skipped when the installed version reads 0.0.0.
        if (update.IsFullRelease && Rallevel.Version.ToString(3) != "0.0.0")
        {
          string newDir;
          // For example, version 1.4.2 gives "rallevel-old-v1.4.2".
          string oldDir = "rallevel-old-v" + Rallevel.Version.ToString(3);

          /* delete the old files, or move them into the Mods folder */
          if (MessageBox.Show(string.Format("The updater has successfully installed {0}. Your old RALLEVEL build (version {1}) is, however, still intact. Would you like to delete it?" +
              "\n\n{2}", 
              (Helpers.ToDescrStr(this.update.Target) + ' ' + this.update.VersionTo.ToString(3)),
              Rallevel.Version.ToString(3),
              string.Format("Note: if you press No, you will find your old RALLEVEL build in the '{0}' folder.", oldDir)),
            "Delete old build?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
          {
            Log.Info("User wants the old RALLEVEL build deleted, so lets do so...");
            Directory.Delete(Rallevel.Folder, true);
          }
          else
          {
            // Keeps the old build under the Mods folder with the versioned name shown to the user.
            newDir = Helpers.CombinePaths(Rallevel.ModsFolder, oldDir);
            Log.Info("User decided not to delete the old RALLEVEL build folder. So we're moving it to {0}, to make place for the new build...", newDir);
            Directory.Move(Rallevel.Folder, newDir);
          }
          
          /* Now we can rename the new build folder into the current rallevel build folder's name */
          Log.Trace("Renaming the new build folder to the current RALLEVEL build folder's name...");
          // Runs only after the old folder has been deleted or moved, since Directory.Move fails
          // when the destination already exists.
          Directory.Move(Path.GetDirectoryName(update.DownloadPath), Rallevel.Folder);
          Log.Note("Renaming finished successfully.");
        }

        /* Delete download and extract folders */
        try { helper.DeleteUpdateFiles(); }
        catch (Exception ex)
        {
          // A failed cleanup is logged and shown but does not stop the Launcher from starting.
          Log.Error("Failed to delete update files due to exception.");
          Log.LogException(ex);
          MessageBox.Show("The updater failed to delete the downloaded update files. This should not cause any problems during normal use.\nIf you still want to delete them, please do so manually.",
          "Updater error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        /* start the Launcher, if that's desired */
        if (c_cbStartLauncher.Checked)
        {
          if (File.Exists(Rallevel.LauncherPath))
          {
            // The Launcher runs from the build folder with --postupdate; a failed start is only
            // logged.
            var proc = new Process();
            proc.StartInfo.FileName = Rallevel.LauncherPath;
            proc.StartInfo.Arguments = "--postupdate";
            proc.StartInfo.WorkingDirectory = Rallevel.Folder;

            try
            {
              proc.Start();
              Log.Trace("Launcher started successfully.");
            }
            catch (Exception ex)
            {
              Log.Error("Failed to start the Launcher, exception below. Failing silently.");
              Log.LogException(ex);
            }
          }
          else
          {
            Log.Error("The Launcher executable could not be found on path '{0}'.", Rallevel.LauncherPath);
          }
        }
        else
          Log.Note("User did not want to start the Launcher, skipping.");
      }
    }
    #endregion
 }
}
