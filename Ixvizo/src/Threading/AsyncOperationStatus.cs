namespace Ixvizo.Threading
{
    /// <summary>
    /// Specifies the status of an asynchronous operation.
    /// </summary>
    public enum AsyncOperationStatus
    {
        /// <summary>
        /// The operation hasn't been started yet.
        /// </summary>
        Idle,

        /// <summary>
        /// The operation is being processed.
        /// </summary>
        Running,

        /// <summary>
        /// A request for cancellation has been issued, but the cancellation hasn't
        /// taken place yet.
        /// </summary>
        Cancelling,

        /// <summary>
        /// A request for pausing has been issued, but the pausing hasn't
        /// taken place yet.
        /// </summary>
        Pausing,

        /// <summary>
        /// The operation is temporarily halted, but could be resumed.
        /// </summary>
        Paused,

        /// <summary>
        /// The operation has been cancelled and cannot be resumed.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The operation did not complete successfully because an unhandled exception
        /// was thrown during the operation. The exception can be queried through the
        /// operations member ThrewException.
        /// </summary>
        ThrewException,

        /// <summary>
        /// The operation ran an completed without any errors.
        /// </summary>
        Completed
    }
}
