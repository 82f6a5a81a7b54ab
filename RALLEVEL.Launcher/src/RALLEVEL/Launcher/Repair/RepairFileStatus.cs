namespace RALLEVEL.Launcher.Repair
{
    #region Enumerations

    /// <summary>
    /// What the repair step does with a file found missing or corrupted.
    /// </summary>
    public enum CorruptedFileAction
    {
        None,

        Install,

        Reinstall,

        Delete,
    }

    /// <summary>
    /// Represents the status of the repair function of a file.
    /// </summary>
    public enum RepairFileStatus
    {
        /// <summary>
        /// Current state unspecified.
        /// </summary>
        None,

        /// <summary>
        /// The file is being downloaded still.
        /// </summary>
        Downloading,

        /// <summary>
        /// The file has been downloaded but is awaiting installation in the main thread.
        /// </summary>
        WaitingForInstall,

        /// <summary>
        /// The file is currently being installed eg. downloaded file exists but is being moved to its
        /// destination (overwrited) while the download worker waits for this step to finish.
        /// </summary>
        Installing,

        /// <summary>
        /// The operation on the file has been completed (finish, error, cancellation, exception, anything).
        /// </summary>
        Done
    }

    #endregion
}
