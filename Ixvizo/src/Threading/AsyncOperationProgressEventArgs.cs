/*
 * Read-only progress report holding a percentage, current and maximum values, and a
 * caller-supplied state object.
 */
using System;

namespace Ixvizo.Threading
{
    public class AsyncOperationProgressEventArgs : EventArgs
    {
        public double ProgressPercent { get; private set; }
        public double CurrentProgress { get; private set; }
        public double MaxProgress { get; private set; }
        public object UserProgressState { get; private set; }


        public AsyncOperationProgressEventArgs(double percent, double current, double max, object userProgressState)
        {
            this.ProgressPercent = percent;
            this.CurrentProgress = current;
            this.MaxProgress = max;
            this.UserProgressState = userProgressState;
        }


        public override string ToString()
        {
            // The percent is shown as given, not computed from current and max; for example, 50, 5
            // and 10 print '[50%] 5 / 10'.
            return string.Format("[{0}%] {1} / {2}", ProgressPercent, CurrentProgress, MaxProgress);
        }
    }
}
