/*
 * Runs a visitor over each item of a sequence on ThreadPool threads. Each item is passed with its
 * zero-based position. In ForEach, the calling thread feeds items one by one into a
 * ProviderConsumerGateway, and maxThreadNum workers retrieve and visit them. A worker that catches
 * AsyncOperationCancelException closes the gateway, and the producer stops once WaitItemRequest
 * returns false. ForEachOld instead deals items round-robin into one blocking queue per worker and
 * stops on a per-queue breaking flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ixvizo.Threading
{
    public static class Parallel
    {
        #region Simple
        public static void ForEach<T>(IEnumerable<T> sequence, Action<ParallelIterationTask<T>> visitor)
        {
            // The default is twice the processor count; for example, 4 processors give 8 workers.
            ForEach(sequence, visitor, Environment.ProcessorCount * 2);
        }


        /// <summary>
        /// A blocking queue for one worker, plus a lock-guarded stop flag that the worker and the
        /// producer share.
        /// </summary>
        private class ParallelTaskQueue : BlockingQueue<Task>
        {
            private readonly object syncObject = new Object();

            private bool isBreakingInternal;
            public bool IsBreaking
            {
                get
                {
                    lock (syncObject)
                        return isBreakingInternal;
                }
                set
                {
                    lock (syncObject)
                        isBreakingInternal = value;
                }
            }
        }


        private static void _ForEachWorkerOld(object queueState)
        {
            ParallelTaskQueue queue = (ParallelTaskQueue)queueState;
            try
            {
                // do whatever work you need to do on each item
                // that appears in the queue
                foreach (Task task in queue)
                {
                    // The flag is checked before each task, so a broken queue stops without
                    // running its remaining items.
                    if (queue.IsBreaking) return;

                    task.Execute();
                }
            }
            catch (AsyncOperationCancelException)
            {
                // Cancellation marks only this worker's queue. The producer sees the mark when it
                // next reaches this queue, and then flags every queue.
                queue.IsBreaking = true;
            }
        }

        public static void ForEachOld<T>(IEnumerable<T> sequence, Action<ParallelIterationTask<T>> visitor, int maxThreadNum)
        {
            if (sequence == null) throw new ArgumentNullException("sequence");
            if (visitor == null) throw new ArgumentNullException("visitor");
            if (maxThreadNum < 1) throw new ArgumentOutOfRangeException("maxThreadNum", "The maximum number of working threads must be greater than 0.");

            ParallelTaskQueue[] queues = new ParallelTaskQueue[maxThreadNum];

            // create our work queue(s) - one for each thread.
            // Each thread will process items from its own queue
            for (int i = 0; i < maxThreadNum; i++)
            {
                queues[i] = new ParallelTaskQueue();
                ThreadPool.QueueUserWorkItem(_ForEachWorkerOld, queues[i]);
            }


            // source iteration
            int counter = 0;
            bool wasBreaking = false;
            ParallelTaskQueue queue;
            foreach (T x in sequence)
            {
                // Round-robin distribution; with 3 queues, items 0, 1, 2, 3 go to queues 0, 1, 2,
                // 0.
                queue = queues[counter % maxThreadNum];

                if (queue.IsBreaking) { wasBreaking = true; break; }

                queue.Enqueue(Task.Create(visitor, new ParallelIterationTask<T>(x, counter)));
                counter++;
            }

            // signal workers to finish
            foreach (ParallelTaskQueue q in queues)
            {
                if (wasBreaking) q.IsBreaking = true;
                // Signalling finished lets each worker's loop end once its queue is drained. The
                // caller waits on FinishedEvent only when no break occurred.
                q.SignalFinished();
            }

            // wait for them to finish
            if (!wasBreaking)
                foreach (ParallelTaskQueue q in queues) q.FinishedEvent.WaitOne();
        }
        #endregion


        #region Advanced
        public static void ForEach<T>(IEnumerable<T> sequence, Action<ParallelIterationTask<T>> visitor, int maxThreadNum)
        {
            if (sequence == null) throw new ArgumentNullException("sequence");
            if (visitor == null) throw new ArgumentNullException("visitor");
            if (maxThreadNum < 1) throw new ArgumentOutOfRangeException("maxThreadNum", "The maximum number of working threads must be greater than 0.");

            var gateway = new ProviderConsumerGateway<ParallelIterationTask<T>>();

            for (int i = 0; i < maxThreadNum; i++)
            {
                // Each worker gets its own state object, but all of them share the one gateway and
                // visitor.
                ThreadPool.QueueUserWorkItem(s =>
                {
                    var state = (ParallelOperationState<T>)s;
                    try
                    {   
                        ParallelIterationTask<T> param;
                        // The worker keeps visiting items until Retrieve returns false.
                        while (state.Gateway.Retrieve(out param))
                        {
                            state.Visitor(param);
                        }
                    }
                    catch (AsyncOperationCancelException)
                    {
                        // Closing the shared gateway is how a worker's cancellation reaches the
                        // producer loop below.
                        state.Gateway.Close();
                    }
                }, new ParallelOperationState<T>(gateway, visitor));
            }


            int counter = 0;
            foreach (T x in sequence)
            {
                // The counter is the item's zero-based position in the sequence.
                gateway.Provide(new ParallelIterationTask<T>(x, counter));

                // The producer pauses here after every item. A false result ends the iteration
                // early, and the rest of the sequence is never enumerated.
                if (!gateway.WaitItemRequest())
                    break;

                counter++;
            }

            // The gateway is closed after both a normal end and an early break. ForEach returns
            // right after this call, without joining the workers itself.
            gateway.Close();
        }

        /// <summary>
        /// Bundles the gateway and visitor into the single state object that QueueUserWorkItem
        /// passes to each worker.
        /// </summary>
        private class ParallelOperationState<T>
        {
            public ProviderConsumerGateway<ParallelIterationTask<T>> Gateway { get; private set; }
            public Action<ParallelIterationTask<T>> Visitor { get; private set; }


            public ParallelOperationState(ProviderConsumerGateway<ParallelIterationTask<T>> gateway, Action<ParallelIterationTask<T>> visitor)
            {
                Gateway = gateway;
                Visitor = visitor;
            }
        }
        #endregion
    }
}
