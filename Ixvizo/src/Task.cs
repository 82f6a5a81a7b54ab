using System;

namespace Ixvizo
{
    /// <summary>
    /// A unit of work to run later.
    /// </summary>
    public class Task
    {
        public static Task Create(Action action) { return new Task(action); }
        public static Task<T> Create<T>(Action<T> action, T state) { return new Task<T>(action, state); }

        private readonly Action action;

        protected Task() { }
        private Task(Action action)
        {
            if (action == null) { throw new ArgumentNullException("action"); }
            this.action = action;
        }

        public virtual void Execute() { action(); }
    }

    /// <summary>
    /// A unit of work that runs with the state it was created with.
    /// </summary>
    public class Task<T> : Task
    {
        private readonly Action<T> action;
        public T State { get; private set; }

        internal Task(Action<T> action, T state)
        {
            if (action == null) { throw new ArgumentNullException("action"); }
            this.action = action;
            this.State = state;
        }

        public override void Execute() { action(State); }
    }
}
