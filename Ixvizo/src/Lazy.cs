/*
 * Holds a value that is produced on demand by a provider delegate with a state object, or supplied
 * directly. Reading Value or IsValueAvailable runs TryEvaluate. TryEvaluate calls the provider
 * until one call succeeds, caches the result, sets IsEvaluated and raises ValueAvailable. If the
 * provider throws, the error is logged, ProviderError is raised and the next read tries again.
 * ProvideValue swaps in a provider that returns the given value and clears IsEvaluated. Equality,
 * hashing and ToString all go through Value, so they can trigger evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ixvizo
{
    /// <summary>
    /// Provides support for lazy initialization.
    /// </summary>
    public class Lazy<T>
    {
        #region Static
        /// <summary>
        /// The wrapped value is only installed as a provider, so IsEvaluated stays false until the
        /// first read.
        /// </summary>
        public static implicit operator Lazy<T>(T value) { return new Lazy<T>(value); }
        #endregion


        private EventHandler<ValueEventArgs<T>> valueAvailableEventHandler;
        private EventHandler<ExceptionEventArgs> providerErrorEventHandler;
        /// <summary>
        /// Cached result; it holds meaning only after a successful TryEvaluate.
        /// </summary>
        private T providedValue;

        /// <summary>
        /// This is null only after the parameterless constructor, until ProvideValue is called; in
        /// that state TryEvaluate returns false and Value yields default(T).
        /// </summary>
        private Func<object, T> valueProvider;
        private object valueProviderState;


        public T Value
        {
            // If the value is not yet evaluated, IsValueAvailable runs the provider. The read then
            // returns the freshly cached value, or default(T) if the provider failed.
            get { return IsEvaluated || IsValueAvailable ? providedValue : default(T); }
        }

        public bool IsEvaluated
        {
            get;
            private set;
        }

        public bool IsValueAvailable
        {
            get
            {
                if (IsEvaluated) return true;

                // Reading this property has side effects: it can invoke the provider and raise
                // either event.
                return TryEvaluate();
            }
        }


        public event EventHandler<ValueEventArgs<T>> ValueAvailable
        {
            add
            {
                // Lock-free add: the handler is combined onto a snapshot, which is published only
                // if the field still holds that snapshot. If another thread changed the field in
                // between, CompareExchange returns that newer list and the loop combines onto it.
                EventHandler<ValueEventArgs<T>> current = valueAvailableEventHandler;
                EventHandler<ValueEventArgs<T>> comparand;
                do
                {
                    comparand = current;
                    var newValue = (EventHandler<ValueEventArgs<T>>)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref valueAvailableEventHandler, newValue, comparand);
                }
                while (current != comparand);
            }
            remove
            {
                EventHandler<ValueEventArgs<T>> current = valueAvailableEventHandler;
                EventHandler<ValueEventArgs<T>> comparand;
                do
                {
                    comparand = current;
                    // Removing a handler that is not in the list returns the list unchanged, so
                    // the loop ends after one pass; removing the last handler leaves null.
                    var newValue = (EventHandler<ValueEventArgs<T>>)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref valueAvailableEventHandler, newValue, comparand);
                }
                while (current != comparand);
            }
        }

        public event EventHandler<ExceptionEventArgs> ProviderError
        {
            add
            {
                EventHandler<ExceptionEventArgs> current = providerErrorEventHandler;
                EventHandler<ExceptionEventArgs> comparand;
                do
                {
                    comparand = current;
                    EventHandler<ExceptionEventArgs> newValue = (EventHandler<ExceptionEventArgs>)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref providerErrorEventHandler, newValue, comparand);
                }
                while (current != comparand);
            }
            remove
            {
                EventHandler<ExceptionEventArgs> current = providerErrorEventHandler;
                EventHandler<ExceptionEventArgs> comparand;
                do
                {
                    comparand = current;
                    EventHandler<ExceptionEventArgs> newValue = (EventHandler<ExceptionEventArgs>)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref providerErrorEventHandler, newValue, comparand);
                }
                while (current != comparand);
            }
        }


        #region Constructor
        public Lazy()
        {
        }

        public Lazy(T value)
        {
            ProvideValue(value);
        }

        public Lazy(Func<object, T> valueProvider, object state)
        {
            // The state object may be null; it is passed unchanged to the provider on every
            // attempt.
            if (valueProvider == null)
                throw new ArgumentNullException("valueProvider");

            this.valueProvider = valueProvider;
            this.valueProviderState = state;
        }
        #endregion


        #region Protected methods
        /// <summary>
        /// Signals the occurence of an exception while trying to retrieve the value.
        /// </summary>
        protected void RaiseProviderError(ExceptionEventArgs args)
        {
            // This early return avoids locking on a null delegate. Handlers then run while the
            // current delegate object is held as the lock.
            if (providerErrorEventHandler == null) return;

            lock (providerErrorEventHandler)
            {
                EventHandler<ExceptionEventArgs> threadSafeHandler = providerErrorEventHandler;
                if (threadSafeHandler != null) threadSafeHandler(this, args);
            }
        }

        /// <summary>
        /// Signals the availability of the value and propagates it to events' listeners.
        /// </summary>
        protected void RaiseValueAvailable(ValueEventArgs<T> args)
        {
            if (valueAvailableEventHandler == null) return;

            lock (valueAvailableEventHandler)
            {
                EventHandler<ValueEventArgs<T>> threadSafeHandler = valueAvailableEventHandler;
                if (threadSafeHandler != null) threadSafeHandler(this, args);
            }
        }
        #endregion

        #region TryEvaluate / ProvideValue
        public bool TryEvaluate()
        {
            // Once evaluated, the provider is not called again until ProvideValue resets the flag.
            if (IsEvaluated) return true;
            if (valueProvider == null) return false;

            try
            {
                // The result is stored before IsEvaluated is set and the event is raised. A
                // handler that reads Value therefore gets this result instead of starting another
                // provider call.
                providedValue = valueProvider(valueProviderState);
                IsEvaluated = true;
                RaiseValueAvailable(new ValueEventArgs<T>(providedValue));
            }
            catch (Exception ex)
            {
                // A ValueAvailable handler that throws is also caught here, so false is returned
                // even though IsEvaluated is already true.
                Log.Error("Error trying to retrieve a lazy value from provider.");
                Log.LogException(ex);
                RaiseProviderError(new ExceptionEventArgs(ex));
                return false;
            }

            return true;
        }

        public void ProvideValue(T value)
        {
            // The closure captures the value. Clearing IsEvaluated makes the next read run the
            // provider again and raise ValueAvailable again; for example, new Lazy<int>(5)
            // followed by ProvideValue(7) then reads 7.
            valueProvider = (_) => value;
            IsEvaluated = false;
        }
        #endregion

        #region Equality
        public override bool Equals(object obj)
        {
            return Equals(obj as Lazy<T>);
        }

        public bool Equals(Lazy<T> other)
        {
            if (other == null)
                return false;

            // Both sides may be evaluated here. Two instances whose values are null compare equal.
            if (Value == null)
                return other.Value == null;

            return Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            // All instances without a value are equal, so they share one hash.
            if (Value == null)
                return 0;

            // This matches Equals, which also delegates to the value's own equality.
            return Value.GetHashCode();
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            // With no value, the result falls back to object.ToString, which gives the type name.
            if (Value == null)
                return base.ToString();

            return Value.ToString();
        }
        #endregion
    }
}
