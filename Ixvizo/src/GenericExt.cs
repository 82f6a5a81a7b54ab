using System;

namespace Ixvizo
{
    /// <summary>
    /// Null check that also works on unconstrained generic values; for value types it is always
    /// false.
    /// </summary>
    public static class GenericExt
    {
        /// <summary>
        ///     Checks if the specified value is null.  The value can be a value type or a reference type.
        /// </summary>
        public static bool IsNull<T>(this T value)
        {
            return ReferenceEquals(value, null);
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
