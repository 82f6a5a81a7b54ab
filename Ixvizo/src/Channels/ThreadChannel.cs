/*
 * Passes values of type T between threads. Senders queue messages in a shared list, and blocked
 * receivers take the oldest one they may accept, skipping messages they sent themselves. Event
 * handlers are stored per subscribing thread, so a raise can pick the handlers of every thread, of
 * the calling thread only, or of every thread except the sender; the handlers then run on the
 * raising thread. The ReceivedEventRaisePolicy decides on each send whether the value is queued,
 * given to MessageReceived handlers, or both. A sender that wants an acknowledgement registers the
 * message ID in ackWaitingList, the receiver marks that entry and pulses the waiters, and
 * SendWaitReply then receives the answer from that receiver's thread.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace Ixvizo.Channels
{
    public class ThreadChannel<T> : Channel<T>
    {
        /// <summary>
        /// Each add and remove files the handler under the calling thread's managed id, so the
        /// subscribing thread decides which raises reach the handler.
        /// </summary>
        public override event EventHandler<ValueCancelEventArgs<T>> Sending
        {
            add { _SubscribeToEvent("Sending", value); }
            remove { _UnsubscribeFromEvent("Sending", value); }
        }

        public override event EventHandler<ValueEventArgs<T>> Sent
        {
            add { _SubscribeToEvent("Sent", value); }
            remove { _UnsubscribeFromEvent("Sent", value); }
        }

        public override event EventHandler<ChangableValueCancelEventArgs<T>> Receiving
        {
            add { _SubscribeToEvent("Receiving", value); }
            remove { _UnsubscribeFromEvent("Receiving", value); }
        }

        public override event EventHandler<ValueEventArgs<T>> MessageReceived
        {
            add { _SubscribeToEvent("MessageReceived", value); }
            remove { _UnsubscribeFromEvent("MessageReceived", value); }
        }

        public override event EventHandler<CancelEventArgs> Closing
        {
            add { _SubscribeToEvent("Closing", value); }
            remove { _UnsubscribeFromEvent("Closing", value); }
        }

        public override event EventHandler Closed
        {
            add { _SubscribeToEvent("Closed", value); }
            remove { _UnsubscribeFromEvent("Closed", value); }
        }

        /// <summary>
        /// All picks the handlers of every thread, CurrentThread only those of the calling thread,
        /// and AllButOne those of every thread except the given sender.
        /// </summary>
        protected enum RaiseEventTarget
        {
            All, CurrentThread, AllButOne
        }

        /// <summary>
        /// Wildcard thread id. In the receive methods it matches any sender, and in _RaiseEvent it
        /// turns off the AllButOne exclusion.
        /// </summary>
        private const int AnyThread = -1;

        /// <summary>
        /// Pending messages in send order, guarded by lockObject. Receivers scan it from the front,
        /// so the oldest acceptable message wins.
        /// </summary>
        private readonly List<Message> messageList = new List<Message>();
        private readonly object lockObject = new object();

        /// <summary>
        /// Guarded by a lock on the dictionary itself, which is also the monitor that wakes every
        /// waiting sender when an acknowledgement arrives.
        /// </summary>
        private readonly Dictionary<int, MessageFeedback>
            ackWaitingList = new Dictionary<int, MessageFeedback>();

        /// <summary>
        /// Reset while a receiver updates its count and set again afterwards. Fallback senders wait
        /// on it before they read the counts.
        /// </summary>
        private readonly EventWaitHandle receiverCountWaitHandle =
            new ManualResetEvent(true);
        /// <summary>
        /// Number of ReceiveFromThread calls in progress for each thread id, guarded by a lock on
        /// the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, int>
            perThreadReceiverCount = new Dictionary<int, int>();

        /// <summary>
        /// Set by Close under lockObject, the monitor that blocked receivers wait on.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// Guards threadEventHandlerList, which maps a subscribing thread id to event names and
        /// their combined delegates.
        /// </summary>
        private readonly object eventLockObject = new object();
        private readonly Dictionary<int, Dictionary<string, MulticastDelegate>>
            threadEventHandlerList = new Dictionary<int, Dictionary<string, MulticastDelegate>>();
        private bool _RaiseEvent(string eventName, RaiseEventTarget target, object[] args)
        {
            return _RaiseEvent(eventName, target, AnyThread, args);
        }
        /// <summary>
        /// Combines the matching delegates under eventLockObject and invokes them after the lock is
        /// released, so handlers can subscribe or unsubscribe without deadlocking. Delegates are
        /// immutable, so later changes do not touch the snapshot. Returns true when any handler was
        /// found, whatever the handlers did.
        /// </summary>
        private bool _RaiseEvent(string eventName, RaiseEventTarget target, int senderThreadId, object[] args)
        {
            MulticastDelegate del = null;

            lock (eventLockObject)
            {
                Dictionary<string, MulticastDelegate> eventHandlerList;

                switch(target)
                {
                case RaiseEventTarget.All:
                case RaiseEventTarget.AllButOne:
                    // Example: threads 5 and 7 have each subscribed MessageReceived. With
                    // AllButOne and sender 5, only thread 7's handlers are combined. With
                    // senderThreadId AnyThread the exclusion test fails, so both threads' handlers
                    // are combined.
                    del = threadEventHandlerList.Aggregate(del, (d, eh) =>
                    senderThreadId > AnyThread && target == RaiseEventTarget.AllButOne && eh.Key == senderThreadId
                        ? d
                        : eh.Value.Where(ehh => ehh.Key == eventName).Aggregate(d, (dd, ehh) => (MulticastDelegate)Delegate.Combine(dd, ehh.Value))
                    );
                    break;

                case RaiseEventTarget.CurrentThread:
                    if (threadEventHandlerList.TryGetValue(Thread.CurrentThread.ManagedThreadId, out eventHandlerList))
                        eventHandlerList.TryGetValue(eventName, out del);
                    break;
                }
            }

            if (del != null)
            {
                // DynamicInvoke wraps an exception thrown by a handler in a
                // TargetInvocationException.
                del.DynamicInvoke(args);
                return true;
            }

            return false;
        }
        private void _SubscribeToEvent(string eventName, MulticastDelegate handler)
        {
            lock (eventLockObject)
            {
                int threadId = Thread.CurrentThread.ManagedThreadId;

                // A thread's first subscription creates its table.
                if (!threadEventHandlerList.TryGetValue(threadId, out Dictionary<string, MulticastDelegate> eventHandlerList))
                {
                    eventHandlerList = new Dictionary<string, MulticastDelegate>();
                    threadEventHandlerList.Add(threadId, eventHandlerList);
                }

                MulticastDelegate existingHandler = null;
                eventHandlerList.TryGetValue(eventName, out existingHandler);

                // When nothing is stored yet, Delegate.Combine with null returns the handler
                // itself.
                eventHandlerList[eventName] = (MulticastDelegate)Delegate.Combine(existingHandler, handler);
            }
        }
        private void _UnsubscribeFromEvent(string eventName, MulticastDelegate handler)
        {
            lock (eventLockObject)
            {
                // Only the calling thread's table is searched, so removing a handler from a thread
                // other than the one that added it has no effect.
                if(threadEventHandlerList.TryGetValue(Thread.CurrentThread.ManagedThreadId, out Dictionary<string, MulticastDelegate> eventHandlerList)
                    && eventHandlerList.TryGetValue(eventName, out MulticastDelegate existingHandler))
                {
                    eventHandlerList[eventName] = (MulticastDelegate)Delegate.Remove(existingHandler, handler);
                }
            }
        }

        protected override void RaiseReceiving(ChangableValueCancelEventArgs<T> args)
        {
            // No sender id is given, so the exclusion does not apply and the handlers of every
            // thread see the message.
            _RaiseEvent("Receiving", RaiseEventTarget.AllButOne, new object[] { this, args });
        }
        protected override void RaiseMessageReceived(ValueEventArgs<T> args)
        {
            // Received events need the sender's thread id, so they go through the overload below;
            // calls to this override throw.
            throw new NotSupportedException();
        }
        protected bool RaiseMessageReceived(int senderThreadId, ValueEventArgs<T> args)
        {
            return _RaiseEvent("MessageReceived", RaiseEventTarget.AllButOne, senderThreadId, new object[] { this, args });
        }
        protected override void RaiseSending(ValueCancelEventArgs<T> args)
        {
            // Only the handlers that the sending thread itself subscribed see Sending.
            _RaiseEvent("Sending", RaiseEventTarget.CurrentThread, new object[] { this, args });
        }
        protected override void RaiseSent(ValueEventArgs<T> args)
        {
            _RaiseEvent("Sent", RaiseEventTarget.CurrentThread, new object[] { this, args });
        }
        protected override void RaiseClosing(CancelEventArgs args)
        {
            _RaiseEvent("Closing", RaiseEventTarget.All, new object[] { this, args });
        }
        protected override void RaiseClosed()
        {
            _RaiseEvent("Closed", RaiseEventTarget.All, new object[] { this, EventArgs.Empty });
        }

        private bool _RaiseReceivedInternal(T value)
        {
            // The calling thread's id is passed as the sender, so the sending thread's own
            // MessageReceived handlers are left out.
            return RaiseMessageReceived(Thread.CurrentThread.ManagedThreadId, new ValueEventArgs<T>(value));
        }



        /// <summary>
        /// Equality and hashing use only the ID, so a value and sender that match do not make two
        /// messages equal.
        /// </summary>
        protected struct Message
        {
            /// <summary>
            /// A static field in a generic type exists once per T, so every channel of the same T
            /// draws IDs from this one counter.
            /// </summary>
            private static int _nextID = 0;

            /// <summary>
            /// Returned by SendInternal when a Sending handler cancels. Its ID is -1, and the
            /// counter starts by returning 1.
            /// </summary>
            public static readonly Message Cancelled = new Message(default(T)) { ID = -1, SenderThreadId = -1 };
            
            public static bool operator ==(Message m1, Message m2) { return m1.Equals(m2); }
            public static bool operator !=(Message m1, Message m2) { return !m1.Equals(m2); }

            public int ID { get; private set; }
            public T Value { get; private set; }
            public int SenderThreadId { get; private set; }

            public Message(T value) : this()
            {
                // The ID is the value the increment returns, so each message gets its own.
                ID = Interlocked.Increment(ref _nextID);
                Value = value;

                SenderThreadId = Thread.CurrentThread.ManagedThreadId;
            }

            public override bool Equals(object obj)
            {
                try
                {
                    // An object that isn't a Message, or null, makes the unboxing throw. The catch
                    // turns that into false.
                    return Equals((Message)obj);
                }
                catch
                {
                    return false;
                }
            }
            public bool Equals(Message other)
            {
                return ID == other.ID;
            }
            public override int GetHashCode()
            {
                return ID.GetHashCode();
            }
            public override string ToString()
            {
                return string.Format(
                    "[Message {0} from thread {1}] {2}",
                    ID,
                    SenderThreadId,
                    Value
                    );
            }
        }
        /// <summary>
        /// A plain struct stored by value in ackWaitingList, so any change must be written back
        /// into the dictionary.
        /// </summary>
        protected struct MessageFeedback
        {
            public Message Message { get; private set; }
            public bool IsReceived { get; private set; }
            public int ReceiverThreadID { get; private set; }

            public MessageFeedback(Message msg)
                : this()
            {
                this.Message = msg;
                // Stays AnyThread until a receiver acknowledges the message.
                this.ReceiverThreadID = AnyThread;
            }

            /// <summary>
            /// Builds a new copy stamped with the calling thread, which is the receiver when
            /// SignalAck calls it. The original is left unchanged.
            /// </summary>
            public MessageFeedback Acknowladge()
            {
                return new MessageFeedback(this.Message)
                {
                    IsReceived = true,
                    ReceiverThreadID = Thread.CurrentThread.ManagedThreadId
                };
            }
        }

        protected bool TryReceive<U>(out U result)
            where U : T
        {
            return TryReceiveFromThread(AnyThread, out result);
        }
        
        protected bool TryReceiveFromThread<U>(int threadId, out U result)
            where U : T
        {
            // Callers may already hold lockObject; Monitor locks are reentrant, so this nests.
            lock (lockObject)
            {
                result = default(U);
                bool foundValue = false;

                foreach (Message msg in messageList)
                {
                    // With a given threadId, only messages from that sender are considered.
                    if (threadId != AnyThread && msg.SenderThreadId != threadId)
                        continue;

                    // ignore messages that were send by the current thread
                    if (msg.SenderThreadId == Thread.CurrentThread.ManagedThreadId)
                        continue;
                    
                    // check if the sent value can be converted to the requested type
                    // or is null
                    if (msg.Value is U || msg.Value.IsNull())
                    {
                        // Receiving handlers run while lockObject is held, so other senders and
                        // receivers wait until they return.
                        ChangableValueCancelEventArgs<T> e = new ChangableValueCancelEventArgs<T>(msg.Value);
                        RaiseReceiving(e);

                        // A cancelled message stays queued for other receivers, and the scan goes
                        // on to the next message.
                        if (e.Cancel)
                            continue;

                        // A handler may replace the value, but the replacement must still fit U.
                        if(!(e.Value is U) && !e.Value.IsNull())
                            throw new InvalidCastException(
                                string.Format("The value being received was expected to have the type '{0}', but was changed by an event handler to value '{1}' of type '{2}'.",
                                    typeof(U).FullName,
                                    e.Value,
                                    e.Value.GetType().FullName
                                    )
                                );
                        
                        result = (U)e.Value;
                        foundValue = true;

                        // The loop breaks right after the removal, so the enumerator never moves
                        // on over the changed list.
                        messageList.Remove(msg);
                        // Lock order is lockObject and then ackWaitingList.
                        SignalAck(msg);

                        break;
                    }
                }

                return foundValue;
            }
        }

        protected U ReceiveFromThread<U>(int threadId)
            where U : T
        {
            U result;

            int thisThreadId = Thread.CurrentThread.ManagedThreadId;

            // Resetting the handle holds back Fallback senders until this thread's count is raised
            // and the handle is set again.
            receiverCountWaitHandle.Reset();
            lock (perThreadReceiverCount)
            {
                if(!perThreadReceiverCount.ContainsKey(thisThreadId))
                    perThreadReceiverCount.Add(thisThreadId, 1);
                else
                    perThreadReceiverCount[thisThreadId] = perThreadReceiverCount[thisThreadId] + 1;
            }
            receiverCountWaitHandle.Set();
            
            lock (lockObject)
            {
                // Monitor.Wait releases lockObject while blocked and takes it again before the
                // next scan. After Close, a queued message this receiver can accept is still
                // returned; only an empty match throws.
                while (!TryReceiveFromThread(threadId, out result))
                {
                    // Every queued message wakes all blocked receivers, and each one checks the
                    // queue again; Close wakes them for good.
                    if (isClosed)
                        throw new ObjectDisposedException(GetType().Name);
                    Monitor.Wait(lockObject);
                }
            }

            // The receive is over, so this thread counts as one receiver less.
            lock (perThreadReceiverCount)
                perThreadReceiverCount[thisThreadId] -= 1;

            return result;
        }

        /// <summary>
        /// Returns false for a cancelled message or on timeout. The feedback then stays
        /// unacknowledged, with ReceiverThreadID AnyThread.
        /// </summary>
        protected bool WaitForAck(Message sentMessage, int timeout, out MessageFeedback receiverFeedback)
        {
            receiverFeedback = new MessageFeedback(sentMessage);

            if (sentMessage == Message.Cancelled)
                return false;

            lock (ackWaitingList)
            {
                // SendInternal registers the ID before the message can be received.
                if (!ackWaitingList.ContainsKey(sentMessage.ID))
                    ackWaitingList.Add(sentMessage.ID, receiverFeedback);

                // Example: with timeout 500, each wake-up checks whether under 500 ms have passed
                // and then waits for the rest. With timeout 0 the check fails at once, so the
                // result is false unless the acknowledgement is already recorded.
                DateTime initDateTime
                    = DateTime.Now;
                DateTime endDateTime
                    = initDateTime.AddMilliseconds(timeout);

                while(!ackWaitingList[sentMessage.ID].IsReceived)
                {
                    bool waitResult;

                    if (timeout == Timeout.Infinite)
                        waitResult = Monitor.Wait(ackWaitingList);
                    else
                        waitResult = (DateTime.Now - initDateTime).TotalMilliseconds < timeout
                            && Monitor.Wait(ackWaitingList, endDateTime - DateTime.Now);

                    if(!waitResult)
                        return false;
                }

                // The acknowledged copy goes back to the caller, and its entry is dropped.
                receiverFeedback = ackWaitingList[sentMessage.ID];
                ackWaitingList.Remove(sentMessage.ID);
            }

            return true;
        }

        protected void SignalAck(Message receivedMessage)
        {
            // Messages that nobody is waiting on are not recorded. Every waiter is woken so that
            // it checks its entry again.
            lock (ackWaitingList)
            {
                if (ackWaitingList.ContainsKey(receivedMessage.ID))
                    ackWaitingList[receivedMessage.ID]
                        = ackWaitingList[receivedMessage.ID].Acknowladge();

                Monitor.PulseAll(ackWaitingList);
            }
        }


        public override void Send(T value)
        {
            SendInternal(value);
        }
        public override bool SendWait(T value, int timeout)
        {
            // Timeout.Infinite is -1, so -1 and every non-negative value pass.
            if (timeout < Timeout.Infinite)
                throw new ArgumentOutOfRangeException("timeout", "The timeout must be positive or Timeout.Infinite.");

            MessageFeedback feedback;

            return WaitForAck(SendInternal(value, true), timeout, out feedback);
        }

        public override U SendWaitReply<U>(T value)
        {
            MessageFeedback receiverFeedback;

            // A cancelled send returns default(U) without receiving anything.
            if (!WaitForAck(SendInternal(value, true), Timeout.Infinite, out receiverFeedback))
                return default(U);
            
            // The reply is taken only from the thread that acknowledged the message.
            return ReceiveFromThread<U>(receiverFeedback.ReceiverThreadID);
        }

        public override U Receive<U>()
        {
            return ReceiveFromThread<U>(AnyThread);
        }

        public override void Receive<U>(Action<U> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            // The pool thread blocks until a message arrives. Because it is the receiver, messages
            // sent from that same pool thread are skipped.
            ThreadPool.QueueUserWorkItem((callbackObj) => {
                U result = Receive<U>();
                Action<U> callbackAct = (Action<U>)callbackObj;
                callbackAct(result);
            }, callback);
        }

        /// <summary>
        /// The policy decides whether the message is queued for receivers, delivered through
        /// MessageReceived handlers on other threads, or both. A sender that waits for the
        /// acknowledgement has the message registered before anyone can receive it.
        /// </summary>
        protected Message SendInternal(T value, bool waitsForAck = false)
        {
            ValueCancelEventArgs<T> valueEventArgs = new ValueCancelEventArgs<T>(value);
            RaiseSending(valueEventArgs);

            if (valueEventArgs.Cancel)
                return Message.Cancelled;

            // An ID is drawn only after Sending handlers have let the send go through.
            Message newMessage = new Message(value);
            // Registering before the message is queued means a quick receiver's SignalAck already
            // finds the entry.
            if (waitsForAck)
                lock (ackWaitingList)
                    ackWaitingList.Add(newMessage.ID, new MessageFeedback(newMessage));

            bool addToMessageQueue
                = false;
            bool raiseEventForCurrentThread
                = false;
            bool raiseEventBeforeAddingToMessageQueue
                = true;

            switch (ReceivedEventRaisePolicy)
            {
            case ReceivedEventRaisePolicy.Fallback:
                {
                    // Example: if thread 9 has one receive in progress and thread 4 sends, the
                    // count is 1 and the message is queued without any event. If the count is 0,
                    // MessageReceived handlers on threads other than the sender get the value, and
                    // it is queued only when there were none.
                    int receiverCount = 0;

                    receiverCountWaitHandle.WaitOne();
                    lock(perThreadReceiverCount)
                    {
                        receiverCount = perThreadReceiverCount
                            .Aggregate(0, (count, threadReceivers)
                                => threadReceivers.Key != Thread.CurrentThread.ManagedThreadId ? count + threadReceivers.Value : count);
                    }

                    // When no other thread is receiving, the event is raised instead, and the
                    // message is queued only when no handler took it.
                    addToMessageQueue = receiverCount > 0 || !_RaiseReceivedInternal(value);
                    raiseEventBeforeAddingToMessageQueue = addToMessageQueue;
                }
                break;

            // Queued first, then given to other threads' handlers, which run on the sending
            // thread.
            case ReceivedEventRaisePolicy.GeneralHandler:
                addToMessageQueue = true;
                raiseEventForCurrentThread = true;
                break;

            case ReceivedEventRaisePolicy.Exclusive:
                // Queued only when no other thread has a MessageReceived handler.
                addToMessageQueue = !_RaiseReceivedInternal(value);
                raiseEventBeforeAddingToMessageQueue = addToMessageQueue;
                break;

            case ReceivedEventRaisePolicy.Never:
                addToMessageQueue = true;
                break;
            }
                

            // The message is queued, and blocked receivers woken, as the policy decided above.
            if(raiseEventBeforeAddingToMessageQueue)
                lock (lockObject)
                {
                    // In each of the four policies the two flags end up equal, so a queued message
                    // is always followed by a wake-up.
                    messageList.Add(newMessage);
                }
            
            if(addToMessageQueue)
                lock (lockObject)
                    Monitor.PulseAll(lockObject);

            if (raiseEventForCurrentThread)
                _RaiseReceivedInternal(value);

            // Returned so that WaitForAck can find the message by its ID.
            return newMessage;
        }

        public override void Close()
        {
            // Any thread still blocked in ReceiveFromThread is woken and finds the channel closed.
            lock (lockObject)
            {
                isClosed = true;
                Monitor.PulseAll(lockObject);
            }

            // The flag is set first, so receivers woken here throw instead of waiting again.
            base.Close();
        }
    }

}
