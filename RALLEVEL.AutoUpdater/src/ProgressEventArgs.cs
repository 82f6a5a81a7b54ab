/*
 * Base event data that carries a single progress value for updater events.
 */
namespace RALLEVEL.AutoUpdater
{
    using System;

    public class ProgressEventArgs : EventArgs
    {
        public double Progress { get; private set; }

        public ProgressEventArgs(double progress)
        {
            Progress = progress;
        }
    }
}
