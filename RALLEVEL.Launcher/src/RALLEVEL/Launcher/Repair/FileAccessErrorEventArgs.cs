/*
 * Carries the path of a file that could not be accessed as a feedback request, whose answer is one
 * of the FileAccessErrorAction values: none, ignore, abort or retry.
 */
using Ixvizo.Threading;

namespace RALLEVEL.Launcher.Repair
{
    #region Enumerations
    public enum FileAccessErrorAction
    {
        None,
        Ignore,
        Abort,
        Retry,
    }
    #endregion

    #region Classes

    public sealed class FileAccessErrorEventArgs : FeedbackRequest<FileAccessErrorAction>
    {
        #region Properties

        public string FilePath { get; private set; }

        #endregion

        #region Constructor

        public FileAccessErrorEventArgs(string filePath)
        {
            this.FilePath = filePath;
        }

        #endregion
    }

    #endregion
}
