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
    }
}
