using System;

namespace Ixvizo
{
    /// <summary>
    /// Event data for a value that a handler may change.
    /// </summary>
    public class ChangableValueEventArgs<T> : EventArgs
    {
        public T Value { get; set; }

        public ChangableValueEventArgs() { }
        public ChangableValueEventArgs(T value) { this.Value = value; }
    }
}
