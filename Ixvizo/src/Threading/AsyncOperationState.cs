/*
 * Worker code receives AsyncOperationState to report progress and to poll for cancellation and
 * pausing on its AsyncOperation. Progress updates are serialized by a private lock, and each
 * update forwards the percent, current and maximum to the operation's NotifyProgress.
 * SignalBreakpoint is the cooperative checkpoint that combines the cancel and pause checks.
 * ParallelOperationToken tracks one cancellation across parallel workers. Cancel creates a
 * CancelRequest built with MaxThreadNum, and once that request raises AllAcknowladged, the token
 * switches from requested to cancelled.
 */
using System;

namespace Ixvizo.Threading
{
    public class AsyncOperationState<TResult>
    {
        private readonly AsyncOperation<TResult> operation;
        private readonly object syncObject = new object();

        public double MaxProgress { get; private set; }

        public double CurrentProgress { get; private set; }

        public double ProgressPercent
        {
            // Percent of MaxProgress; for example, 30 of 200 gives 15. A MaxProgress of 0 gives
            // infinity, or NaN when the current progress is also 0.
            get { return (CurrentProgress / MaxProgress) * 100.0; }
        }

        public bool IsCancellationRequested
        {
            get { return operation.IsCancellationRequested(); }
        }

        public bool IsPauseRequested
        {
            get { return operation.Status == AsyncOperationStatus.Pausing; }
        }


        internal AsyncOperationState(AsyncOperation<TResult> op)
        {
            operation = op;
            // With the default maximum of 100, ReportProgress increments read directly as percent
            // points: three calls of 10 give 30.
            MaxProgress = 100.0;
        }



        public void ThrowIfCancelled()
        {
            // The exception unwinds the worker's own code; the cancellation itself is decided by
            // the operation.
            if (IsCancellationRequested) throw new AsyncOperationCancelException();
        }

        public void WaitIfPaused()
        {
            // Blocks the worker on the pause handle until the operation resumes. The handle is
            // read once, as a resume or cancel right after the check leaves none to wait on.
            var pauseWaitHandle = IsPauseRequested ? operation.GetPauseWaitHandle() : null;
            if (pauseWaitHandle != null) pauseWaitHandle.WaitOne();
        }

        public void SignalBreakpoint()
        {
            // The first check avoids waiting out a pause when a cancel is already pending. The
            // second catches a cancel that arrived during the pause.
            ThrowIfCancelled();
            WaitIfPaused();
            ThrowIfCancelled();
        }

        public void ReportProgress(double progressIncrease)
        {
            ReportProgress(progressIncrease, null);
        }

        public void ReportProgress(double progressIncrease, object progressUserState)
        {
            lock (syncObject)
            {
                // The increase is relative and unbounded. It can push progress past MaxProgress,
                // giving a percent above 100, and a negative value lowers it.
                CurrentProgress += progressIncrease;
                operation.NotifyProgress(ProgressPercent, CurrentProgress, MaxProgress, progressUserState);
            }
        }

        public void SetProgress(double currentProgress, double maxProgress)
        {
            SetProgress(currentProgress, maxProgress, null);
        }

        public void SetProgress(double currentProgress, double maxProgress, object progressUserState)
        {
            lock (syncObject)
            {
                // Absolute update that replaces both values, so it can also reset progress or
                // change the scale mid-run.
                CurrentProgress = currentProgress;
                MaxProgress = maxProgress;
                operation.NotifyProgress(ProgressPercent, currentProgress, maxProgress, progressUserState);
            }
        }
    }


    public class AsyncOperationState : AsyncOperationState<Unit>
    {
        internal AsyncOperationState(AsyncOperation<Unit> op)
            : base(op)
        {
        }
    }



    public sealed class ParallelOperationToken
    {
        private readonly object lockObject = new object();
        /// <summary>
        /// Null until the first Cancel. A later Cancel replaces it only after every acknowledgement
        /// has cleared IsCancelRequested.
        /// </summary>
        private CancelRequest cancelRequestInternal;

        public int MaxThreadNum { get; private set; }

        public bool HasBeenCancelled { get; private set; }

        public bool IsCancelRequested { get; private set; }

        public CancelRequest CancelRequest
        {
            get
            {
                lock (lockObject)
                    return cancelRequestInternal;
            }
        }


        public ParallelOperationToken(int maxThreadNum)
        {
            if (maxThreadNum < 1) throw new ArgumentOutOfRangeException("maxThreadNum", "Argument must be greater than 0.");

            MaxThreadNum = maxThreadNum;
        }


        private void cancelRequestInternal_AllAcknowladged(object sender, EventArgs e)
        {
            // Unsubscribing makes this handler run once per request. The flags then move from
            // requested to cancelled.
            cancelRequestInternal.AllAcknowladged -= cancelRequestInternal_AllAcknowladged;

            IsCancelRequested = false;
            HasBeenCancelled = true;
        }

        public void Cancel()
        {
            lock (lockObject)
            {
                // A repeated Cancel while a request is pending keeps the existing request, so
                // acknowledgements already given still count toward it.
                if (IsCancelRequested) return;

                IsCancelRequested = true;
                cancelRequestInternal = new CancelRequest(MaxThreadNum);
                cancelRequestInternal.AllAcknowladged += cancelRequestInternal_AllAcknowladged;
            }
        }
    }
}
