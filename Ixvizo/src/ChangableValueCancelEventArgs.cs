namespace Ixvizo
{
    /// <summary>
    /// Event data for a value that a handler may change and may also use to request cancelling the
    /// running task.
    /// </summary>
    public class ChangableValueCancelEventArgs<T> : ChangableValueEventArgs<T>
    {
        /// <summary>
        /// Gets or sets a value indicating whether the associated long running task should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }


        public ChangableValueCancelEventArgs()
            : base()
        {
        }

        public ChangableValueCancelEventArgs(T value)
            : base(value)
        {
        }

        public ChangableValueCancelEventArgs(T value, bool cancel)
            : base(value)
        {
            Cancel = cancel;
        }
    }
}
