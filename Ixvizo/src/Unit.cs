namespace Ixvizo
{
    /// <summary>
    /// The result type of an operation that returns nothing.
    /// </summary>
    public struct Unit
    {
        public static readonly Unit Value = new Unit();
    }
}
