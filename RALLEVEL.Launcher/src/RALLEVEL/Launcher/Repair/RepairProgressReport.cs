namespace RALLEVEL.Launcher.Repair
{
    /// <summary>
    /// Exposes a struct which contains a repair progress report.
    /// </summary>
    public struct RepairProgressReport
    {
        /// <summary>
        /// Gets the file or directory being processed by the <see cref="RepairFixer"/>.
        /// </summary>
        public CorruptedFileInfo File { get; private set; }

        /// <summary>
        /// Gets the status of the file or directory being processed by <see cref="RepairFixer"/>.
        /// </summary>
        public RepairFileStatus Status { get; private set; }

        /// <summary>
        /// Gets the progress percenatage of the current file being processed.
        /// Used with the <see cref="RepairFileStatus.Downloading"/> status to
        /// report the file download progress.
        /// </summary>
        public double FileProgressPercent { get; private set; }

        /// <summary>
        /// Initializes a new instance of the struct.
        /// </summary>
        /// <param name="file">The report file or directory.</param>
        /// <param name="status">The report status.</param>
        public RepairProgressReport(CorruptedFileInfo file, RepairFileStatus status)
            : this()
        {
            // Setting auto-properties in a struct needs the this() chain above, which zeroes every
            // backing field first.
            this.File = file;
            this.Status = status;
            // Reports built only through this constructor always carry 0.
            this.FileProgressPercent = 0;
        }

        /// <summary>
        /// Initializes a new instance of the struct.
        /// </summary>
        /// <param name="file">The report file or directory.</param>
        /// <param name="status">The report status.</param>
        /// <param name="fileProgressPercent">The report current file progress percentage.</param>
        public RepairProgressReport(CorruptedFileInfo file, RepairFileStatus status, double fileProgressPercent)
            : this(file, status)
        {
            // This runs after the two-argument constructor and overrides its 0. The value is
            // stored as given, with no range check.
            this.FileProgressPercent = fileProgressPercent;
        }
    }
}
