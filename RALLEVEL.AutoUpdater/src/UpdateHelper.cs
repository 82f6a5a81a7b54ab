/*
 * Manages the download folder of one update. It creates the folder on construction and deletes it
 * after use, unless a marker file inside that folder asks for it to be kept.
 */
namespace RALLEVEL.AutoUpdater
{
    using System.IO;

    using Ionic.Zip;

    using RALLEVEL.AutoUpdater.Common;

    using Ixvizo;

    public class UpdateHelper
    {
        private const string PreserveFilesIndicatorFile = "preservefiles.updinf.do";

        private readonly string preserveFilesIndicatorPath;

        public UpdateInfo Update { get; private set; }
        public string DownloadPath { get; private set; }

        public bool PreserveFiles
        {
            // The flag exists only as the marker file on disk, so it persists across runs and
            // processes.
            get { return File.Exists(preserveFilesIndicatorPath); }
            set
            {
                if (PreserveFiles == value)
                {
                    return;
                }

                if (value)
                {
                    // Close releases the handle at once, so the empty marker file does not stay
                    // locked.
                    File.Create(preserveFilesIndicatorPath).Close();
                }
                else
                {
                    File.Delete(preserveFilesIndicatorPath);
                }
            }
        }

        public UpdateHelper(UpdateInfo update)
        {
            Update = update;
            DownloadPath = Update.DownloadPath;
            preserveFilesIndicatorPath = Helpers.CombinePaths(DownloadPath, PreserveFilesIndicatorFile);
            Helpers.CreatePath(DownloadPath);
        }

        public void DeleteUpdateFiles()
        {
            // The marker lives inside the folder, so deleting the folder also clears the flag.
            if ( PreserveFiles )
                return;
            
            if (Directory.Exists(Update.DownloadPath))
            {
                Directory.Delete(Update.DownloadPath, true);
            }
        }
    }
}
