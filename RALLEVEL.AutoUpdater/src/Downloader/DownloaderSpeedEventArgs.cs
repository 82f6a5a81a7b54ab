/*
 * Carries a download rate and an upload rate, as long values, to event handlers; the constructor
 * is the only place that sets them.
 */
using System;

namespace RALLEVEL.AutoUpdater.Downloader
{
    public class DownloaderSpeedEventArgs : EventArgs
    {
        #region Properties
        public long DownloadSpeed { get; private set; }
        public long UploadSpeed { get; private set; }
        #endregion

        #region Constructor
        public DownloaderSpeedEventArgs(long downloadSpeed, long uploadSpeed)
        {
            DownloadSpeed = downloadSpeed;
            UploadSpeed = uploadSpeed;
        }
        #endregion
    }
}
