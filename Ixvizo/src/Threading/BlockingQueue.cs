using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Ixvizo.Threading
{
    /// <summary>
    /// A queue whose enumeration waits for items and ends once SignalFinished was called and the
    /// queue is drained; each item is handed out once.
    /// </summary>
    public class BlockingQueue<T> : IEnumerable<T>
    {
        private readonly Queue<T> items = new Queue<T>();
        private bool isFinished;

        public void Enqueue(T item)
        {
            lock (items)
            {
                items.Enqueue(item);
                Monitor.PulseAll(items);
            }
        }

        public void SignalFinished()
        {
            lock (items)
            {
                isFinished = true;
                Monitor.PulseAll(items);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            while (true)
            {
                T item;
                lock (items)
                {
                    while (items.Count == 0 && !isFinished) { Monitor.Wait(items); }
                    if (items.Count == 0) { yield break; }
                    item = items.Dequeue();
                }
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
