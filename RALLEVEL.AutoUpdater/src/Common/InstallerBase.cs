using System;
using System.Linq;
using System.Windows.Forms;
using RALLEVEL.AutoUpdater.Installer;

namespace RALLEVEL.AutoUpdater.Common
{
  /// <summary>
  /// This class contains the base functionality to use generic progress notifications coming from the installer implementations.
  /// <para />Do not use this class for <see cref="IInstaller"/> implemenations if (a) you need manual control over the flow
  /// or (b) you don't need it at all.
  /// </summary>
  public abstract class InstallerBase : IInstaller, IUpdatePhase
  {
    #region IInstaller
    public abstract void Start();
    public abstract void Pause();
    public abstract void Resume();
    public abstract void RevertChanges();
    public abstract void Cancel();
    public abstract void Cancel(Action callback);
    public abstract void Dispose();
    #endregion

    public bool IsDisposed { get; protected set; }
    public virtual bool IsWorking { get; protected set; }
    public bool CanCancel { get; protected set; }
    public bool CanPause { get; protected set; }
    public UpdateInfo Update { get; private set; }
    public double Progress { get; protected set; }
    public string InstallationFolder { get; protected set; }

    public RALLEVEL.AutoUpdater.Installer.InstallerStatus Status { get; protected set; }
    public event EventHandler<RALLEVEL.AutoUpdater.Installer.InstallerStatusEventArgs> StatusChanged;
    public event EventHandler<RALLEVEL.AutoUpdater.Installer.InstallerProgressEventArgs> ProgressChanged;
    public event EventHandler<UpdaterErrorEventArgs> Error;



    protected InstallerBase(UpdateInfo update)
    {
      Update = update;
      // A new build is installed into its own folder, the one that holds its download folder.
      InstallationFolder = update.IsNewBuild ? System.IO.Path.GetDirectoryName(update.DownloadPath) : Rallevel.Folder;
    }

    protected void ChangeStatus(RALLEVEL.AutoUpdater.Installer.InstallerStatus newStatus)
    {
      if (Status == newStatus) {
        return;
      }
      var oldStatus = Status;
      Status = newStatus;
      Ixvizo.Log.Note("Installer status changing from {0} to {1}.", oldStatus, newStatus);
      RaiseStatusChanged(oldStatus, newStatus);
    }

    protected void ReportProgress()
    {
      
    }

    protected void RaiseProgressChanged(int allFiles, int processedFiles)
    {
      RaiseProgressChanged(allFiles, processedFiles, null);
    }

    protected void RaiseProgressChanged(int allFiles, int processedFiles, string currentFileName)
    {
      var e = ProgressChanged;
      if (e != null)
      {
        e(this, new InstallerProgressEventArgs(Progress, allFiles, processedFiles, currentFileName));
      }
    }

    protected void RaiseStatusChanged(RALLEVEL.AutoUpdater.Installer.InstallerStatus oldStatus, RALLEVEL.AutoUpdater.Installer.InstallerStatus newStatus)
    {
      var e = StatusChanged;
      if (e != null)
      {
        e(this, new InstallerStatusEventArgs(oldStatus, newStatus));
      }
    }

    protected void RaiseError(string errorMessage, Exception ex)
    {
      var e = Error;
      if (e != null)
      {
        e.Invoke(this, new UpdaterErrorEventArgs(errorMessage, ex));
      }
    }
  }
}
