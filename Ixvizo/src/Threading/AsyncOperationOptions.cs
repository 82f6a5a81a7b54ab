using System;

namespace Ixvizo.Threading
{
    /// <summary>
    /// Specifies the options passed with an async operation request.
    /// </summary>
    [Flags]
    public enum AsyncOperationOptions
    {
        /// <summary>
        /// No options. Default threading is implied.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Create an asynchronous operation on an dedicated thread with an
        /// normal thread priority.
        /// </summary>
        CreateDedicatedThread = 1,

        /// <summary>
        /// Specify that the asynchronous operation should be pausable. This is
        /// only needed when using 'CreateDedicatedThread'.
        /// </summary>
        Pausable = 2,

        /// <summary>
        /// The operation takes a single cancel request.
        /// </summary>
        AllowSingleCancellation = 4,

        /// <summary>
        /// The operation keeps its state after it has finished.
        /// </summary>
        PreserveOperationState = 8
    }
}
