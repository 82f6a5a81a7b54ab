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

        /// <summary>
        /// Applies the selector to the value, or returns null when the value is null.
        /// </summary>
        public static TResult With<T, TResult>(this T value, Func<T, TResult> selector) where T : class where TResult : class
        {
            return value == null ? null : selector(value);
        }
    }
}
