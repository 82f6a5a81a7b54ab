namespace Ixvizo.Channels
{
    /// <summary>
    /// Chosen through ReceivedEventRaisePolicy; decides whether SendInternal queues a message,
    /// raises MessageReceived, or both.
    /// </summary>
    public enum ReceivedEventRaisePolicy
    {
        /// <summary>
        /// Raises the receive event when no other threads than the
        /// sender are receiving via the channel at the time of sending.
        /// </summary>
        Fallback,
        /// <summary>
        /// Always raises the receive event on all the threads that listen,
        /// but only when the message is sent by another thread than the listener.
        /// </summary>
        GeneralHandler,
        /// <summary>
        /// Always raises the received event on the sending thread, and count
        /// every send message as 'received'.
        /// </summary>
        Exclusive,
        /// <summary>
        /// Doesn't raise the receive events at all.
        /// </summary>
        Never
    }
}
