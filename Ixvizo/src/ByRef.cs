/*
 * Wraps a value type in a class so one mutable value can be shared by reference. Implicit
 * conversions go to and from T and T?, and equality and hashing follow the wrapped Value.
 */
using System;

namespace Ixvizo
{
    public sealed class ByRef<T> where T : struct
    {
        public static readonly string StringPrefix = "[ByRef]";
        public static readonly int HashCodeSalt = 42;

        public static implicit operator T(ByRef<T> r)
        {
            // Converting a null wrapper to T throws, while the T? conversion below yields null
            // instead.
            if (r == null) { throw new ArgumentNullException("r"); }
            return r.Value;
        }
        public static implicit operator ByRef<T>(T v)
        {
            return new ByRef<T>(v);
        }
        public static implicit operator T?(ByRef<T> r)
        {
            if (r == null) { return null; }
            return r.Value;
        }
        public static implicit operator ByRef<T>(T? v)
        {
            // An empty T? becomes a null wrapper, not a wrapper holding default(T).
            if (!v.HasValue) { return null; }
            return new ByRef<T>(v.Value);
        }


        public T Value { get; set; }
        public ByRef(T value)
        {
            this.Value = value;
        }


        public override bool Equals(object obj)
        {
            // Any object that is not a ByRef<T>, including a boxed bare T, compares unequal.
            return Equals(obj as ByRef<T>);
        }
        public bool Equals(ByRef<T> other)
        {
            if (other == null) { return false; }
            return Equals(other.Value);
        }
        public bool Equals(T value)
        {
            return this.Value.Equals(value);
        }
        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ HashCodeSalt;
        }
        public override string ToString()
        {
            return StringPrefix + Value.ToString();
        }
    }
}
