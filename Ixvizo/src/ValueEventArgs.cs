/*
 * Event data holding one value that handlers can read but not replace.
 */
using System;

namespace Ixvizo
{
    public class ValueEventArgs<T> : EventArgs
    {
        public T Value { get; private set; }
        public ValueEventArgs(T value) { this.Value = value; }
    }
}
