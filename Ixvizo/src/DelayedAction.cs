using System;
using System.Windows.Forms;

namespace Ixvizo
{
    /// <summary>
    ///     Represents an action that is to be executed after a wait period.
    /// 
    ///     To create one: 
    ///         var act = DelayedAction.Create();
    /// 
    ///     To create and run: 
    ///         var act = DelayedAction.Execute();
    /// </summary>
    public sealed class DelayedAction
    {
        /// <summary>
        /// A single wait: the action runs on the first timer tick after msWaitTime, with no
        /// per-tick callback.
        /// </summary>
        public static DelayedAction Create(int msWaitTime, Action action)
        {
            return Create(0, msWaitTime, null, action);
        }
        /// <summary>
        /// The timer is a Windows Forms timer, so callbacks run on the UI thread and a message loop
        /// is needed.
        /// </summary>
        public static DelayedAction Create(int tickNum, int msTickTime, Action onTick, Action onFinalTick)
        {
            return new DelayedAction(tickNum, TimeSpan.FromMilliseconds(msTickTime), onTick, onFinalTick);
        }
        public static DelayedAction Execute(int msWaitTime, Action action)
        {
            var self = Create(msWaitTime, action);
            self.Arm();
            return self;
        }
        /// <summary>
        /// Runs onTick every msTickTime, tickNum times (Timeout.Infinite: until cancelled).
        /// </summary>
        public static DelayedAction Execute(int tickNum, int msTickTime, Action onTick)
        {
            return Execute(tickNum, msTickTime, onTick, null);
        }
        public static DelayedAction Execute(int tickNum, int msTickTime, Action onTick, Action onFinalTick)
        {
            var self = Create(tickNum, msTickTime, onTick, onFinalTick);
            self.Arm();
            return self;
        }

        private Timer timer;

        public int TickCount { get; private set; }
        public TimeSpan TickTime { get; private set; }
        public Action OnTick { get; private set; }
        public Action OnFinalTick { get; private set; }

        /// <summary>
        ///     Fired when the action is cancelled by the Cancel() method.
        /// </summary>
        public event EventHandler Cancelled;
        /// <summary>
        ///     Fired when the action is successfully executed.
        /// </summary>
        public event EventHandler Executed;

        private DelayedAction(int tickNum, TimeSpan tickTime, Action onTick, Action onFinalTick)
        {
            this.TickCount = tickNum;
            this.TickTime = tickTime;
            this.OnTick = onTick;
            this.OnFinalTick = onFinalTick;
        }

        private void _FireCancelled()
        {
            var handler = Cancelled;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        private void _FireExecuted()
        {
            var handler = Executed;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }



        /// <summary>
        ///     Arms the action to be executed after the wait time.
        /// </summary>
        public void Arm()
        {
            // An action can be armed only once; a second Arm throws even after it has run or been
            // cancelled.
            if (timer != null) { throw new InvalidOperationException(); }
            timer = new Timer();
            // The interval is cut to whole milliseconds; the Forms timer rejects values below 1.
            timer.Interval = (int)TickTime.TotalMilliseconds;

            EventHandler handler = null;
            handler = (s, e) =>
                {
                    Application.DoEvents();
                    // OnTick runs TickCount times, then OnFinalTick runs on the next tick, so
                    // Create(3, 100, ...) ends after about 400 ms.
                    if (TickCount == 0)
                    {
                        timer.Tick -= handler;
                        // Cancel runs first with TickCount at 0, so it stops the timer without
                        // raising Cancelled.
                        Cancel();
                        if (OnFinalTick != null) { OnFinalTick(); }
                        _FireExecuted();
                        return;
                    }
                    if (OnTick != null) { OnTick(); }
                    TickCount -= 1;
                };
            timer.Tick += handler;

            /// Let it fly!
            timer.Start();
        }


        /// <summary>
        ///     Cancels the action, preventing execution.
        /// </summary>
        public void Cancel()
        {
            if (timer == null) { return; }
            timer.Stop();
            timer.Dispose();
            timer = null;

            // Cancelled is raised only when ticks remain, and TickCount is then set to 0.
            if (TickCount != 0) { _FireCancelled(); TickCount = 0; }
        }
    }
}
