/*
 * Collects cancel acknowledgements from a fixed number of threads, each recording its managed
 * thread ID once. When the last expected thread acknowledges, a wait handle is set and
 * AllAcknowladged is raised. WaitAllAcknowladged blocks on that handle and then closes it.
 */
using System;
using System.Linq;
using System.Threading;

namespace Ixvizo.Threading
{
    public class CancelRequest
    {
        public event EventHandler AllAcknowladged;
        public bool DidAllAcknowladge { get; private set; }
        /// <summary>
        /// Scans the recorded IDs without taking the lock.
        /// </summary>
        public bool DidAcknowladge { get { return threadsAckdCancel.Contains(Thread.CurrentThread.ManagedThreadId); } }
        public int AcknowladgementCount { get { lock (lockObject) { return nextIndex; } } }
        private readonly object lockObject = new object();
        private readonly ManualResetEvent allAckWaitEvent = new ManualResetEvent(false);
        private readonly int[] threadsAckdCancel;
        private volatile int nextIndex;

        public CancelRequest(int threadsToAckCancel)
        {
            if (threadsToAckCancel < 1)
            {
                throw new ArgumentOutOfRangeException("threadsToAckCancel", "The number of threads to wait to acknowladge cancel must be greater than 0.");
            }
            // One slot per expected thread; filling the last slot completes the request.
            this.threadsAckdCancel = new int[threadsToAckCancel];
        }

        protected virtual void OnAllAcknowladged()
        {
            allAckWaitEvent.Set();
            var handler = AllAcknowladged;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }


        public virtual void Acknowladge()
        {
            Log.Trace("Thread acking cancel: " + Thread.CurrentThread.ManagedThreadId);

            // Each thread may acknowledge once, and no thread is accepted after the expected count
            // is reached.
            if (DidAcknowladge)
            {
                throw new InvalidOperationException("This thread has already acknowladged the cancel request.");
            }
            if (DidAllAcknowladge)
            {
                throw new InvalidOperationException("All expected " + threadsAckdCancel.Length + " threads have already acknowladged the cancel request.");
            }
            lock (lockObject)
            {
                threadsAckdCancel[nextIndex] = Thread.CurrentThread.ManagedThreadId;
                nextIndex += 1;
                // With 3 expected threads, the third acknowledgement brings nextIndex to 3 and
                // fires completion while still holding the lock, so handlers run on that thread
                // inside the lock.
                if (nextIndex == threadsAckdCancel.Length)
                {
                    DidAllAcknowladge = true;
                    Log.Note("All threads acked.");
                    OnAllAcknowladged();
                }
            }
        }


        public void WaitAllAcknowladged()
        {
            allAckWaitEvent.WaitOne();
            // The handle is closed after the first wait, so a second call to this method on the
            // same request fails.
            allAckWaitEvent.Close();
        }
    }
}
