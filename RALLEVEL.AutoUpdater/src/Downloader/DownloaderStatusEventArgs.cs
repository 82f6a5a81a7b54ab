/*
 * Holds a downloader's status before and after a change, fixed at construction, for handlers of
 * status-change events.
 */
using System;
using RALLEVEL.AutoUpdater.Downloader;

namespace RALLEVEL.AutoUpdater.Downloader
{
  public class DownloaderStatusEventArgs : EventArgs
  {
    public DownloaderStatus OldStatus { get; private set; }

    public DownloaderStatus NewStatus { get; private set; }

    public DownloaderStatusEventArgs(DownloaderStatus oldStatus, DownloaderStatus newStatus)
    {
      OldStatus = oldStatus;
      NewStatus = newStatus;
    }
  }
}
