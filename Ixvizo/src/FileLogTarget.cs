/*
 * Log target that writes each formatted message as a line to a file. If an existing file is larger
 * than the size limit when the target is opened, the file is started over; otherwise it is
 * appended to. The writer is opened once in the constructor, flushed after every line, and closed
 * on dispose, and other readers can read the file meanwhile.
 */
using System;
using System.IO;
using System.Reflection;
using Ixvizo.Logging.Targets;

namespace Ixvizo
{
    public class FileLogTarget : LogTarget
    {
        public const int DefaultMaxFileSize = 12500;
        public string FilePath { get; private set; }
        public int MaxSize { get; set; }
        private readonly StreamWriter writer;


        /// <summary>
        /// The default path is the entry assembly's file location with '.log' appended.
        /// </summary>
        public FileLogTarget() : this(Assembly.GetEntryAssembly().Location + ".log") { }
        public FileLogTarget(string filePath) : this(filePath, DefaultMaxFileSize, null) { }
        public FileLogTarget(string filePath, int maxFileSize) : this(filePath, maxFileSize, null) { }
        public FileLogTarget(string filePath, int maxFileSize, Logging.Formatters.LogFormatter format) : base(format)
        {
            if (filePath == null) { throw new ArgumentNullException("filePath"); }
            if (maxFileSize < 0) { throw new ArgumentOutOfRangeException("maxFileSize", maxFileSize, "The maximum file size must be positive or 0."); }

            this.FilePath = filePath;
            this.MaxSize = maxFileSize;

            FileMode mode = FileMode.Append;
            if (File.Exists(FilePath))
            {
                FileInfo info = new FileInfo(FilePath);
                // The size is checked only here, so the file can grow past MaxSize while open.
                // With the default 12500, a 13000-byte file is recreated empty and a 12000-byte
                // file is appended to.
                if (info.Length > MaxSize)
                {
                    mode = FileMode.Create;
                }
            }

            writer = new StreamWriter(new FileStream(filePath, mode, FileAccess.Write, FileShare.Read));
            writer.AutoFlush = true;
        }

        protected override void WriteInternal(string message)
        {
            writer.WriteLine(message);
        }

        protected override void DisposeInternal()
        {
            writer.Dispose();
        }
    }
}
