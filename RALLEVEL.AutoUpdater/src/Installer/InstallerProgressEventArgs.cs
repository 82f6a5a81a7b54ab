/*
 * Carries installer progress for event handlers: the base progress value, file counts, and the
 * name of the file currently being copied.
 */
namespace RALLEVEL.AutoUpdater.Installer
{
    public class InstallerProgressEventArgs : ProgressEventArgs
    {
        public int AllFilesCount { get; private set; }

        public int CopiedFilesCount { get; private set; }

        public int RemainingFilesCount { get; private set; }

        public string CurrentFileName { get; private set; }

        public InstallerProgressEventArgs(double progress, int allFiles, int copiedFiles, string currentFileName)
            : base(progress)
        {
            AllFilesCount = allFiles;
            CopiedFilesCount = copiedFiles;
            // Computed once at construction. For example, 10 files with 4 copied gives 6
            // remaining.
            RemainingFilesCount = AllFilesCount - CopiedFilesCount;
            CurrentFileName = currentFileName;
        }
    }
}
