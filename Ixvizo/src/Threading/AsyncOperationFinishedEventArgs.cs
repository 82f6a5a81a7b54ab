/*
 * Result of a finished asynchronous operation. Each of the three constructors sets Status to
 * exception, cancelled or completed and fills only the matching field.
 */
using System;

namespace Ixvizo.Threading
{
    public class AsyncOperationFinishedEventArgs<TResult> : EventArgs
    {
        public AsyncOperationStatus Status { get; private set; }
        public Exception ExceptionThrown { get; private set; }
        public TResult Result { get; private set; }

        public AsyncOperationFinishedEventArgs(Exception exceptionThrown)
        {
            this.Status = AsyncOperationStatus.ThrewException;
            this.ExceptionThrown = exceptionThrown;
        }

        public AsyncOperationFinishedEventArgs(bool wasCancelled)
        {
            // Only true is accepted, so this overload always means cancellation.
            if (!wasCancelled) { throw new ArgumentException("Invalid argument passed to this overload.", "wasCancelled"); }
            this.Status = AsyncOperationStatus.Cancelled;
        }

        public AsyncOperationFinishedEventArgs(TResult result)
        {
            this.Status = AsyncOperationStatus.Completed;
            this.Result = result;
        }
    }
}
