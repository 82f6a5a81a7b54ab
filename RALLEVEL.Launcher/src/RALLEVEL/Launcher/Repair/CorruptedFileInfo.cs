/*
 * Pairs a file path with the repair action BuildRepairer takes on it; equality and hashing use
 * only the path.
 */
using System;

namespace RALLEVEL.Launcher.Repair
{
    #region CorruptedFileInfo

    public struct CorruptedFileInfo : IEquatable<CorruptedFileInfo>
    {
        public string FilePath { get; private set; }
        public CorruptedFileAction Action { get; private set; }

        public CorruptedFileInfo(string filePath, CorruptedFileAction action) : this()
        {
            FilePath = filePath;
            Action = action;
        }

        /// <summary>
        /// Action is ignored, so the same path with Delete and with Install counts as equal.
        /// </summary>
        public bool Equals(CorruptedFileInfo other)
        {
            return FilePath == other.FilePath;
        }

        public override bool Equals(object obj)
        {
            // A boxed value of another type fails the cast and null fails the unboxing; both give
            // false.
            try { return Equals((CorruptedFileInfo) obj); }
            catch (InvalidCastException) { return false; }
            catch (NullReferenceException) { return false; }
        }

        public override int GetHashCode()
        {
            return FilePath.GetHashCode() ^ 269557768;
        }

        public override string ToString()
        {
            return String.Format("[{0}]{1}", Action, FilePath);
        }
    }

    #endregion CorruptedFileInfo
}
