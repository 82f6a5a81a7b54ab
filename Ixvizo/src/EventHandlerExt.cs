using System;

namespace Ixvizo
{
    public static class EventHandlerExt
    {
        /// <summary>
        /// Raises the event if it has handlers.
        /// </summary>
        public static void RaiseEvent<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null) { handler(sender, args); }
        }
    }
}
