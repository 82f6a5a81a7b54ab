using System;
using System.Windows.Forms;

namespace Ixvizo
{
	/// <summary>
	/// Represents on action that will be executed after at a specified time.
	/// </summary>
	public sealed class DelayedAction
	{
		/// <summary>
		/// Creates a new instance of a delayed executing action that will only execute after the specified
		/// wait time in milliseconds has completed and returns it.
		/// </summary>
		/// <param name="msWaitTime">The number of milliseconds to wait before the execution.</param>
		/// <param name="action">The action to execute on timer tick.</param>
		/// <returns>An instance of the prepared delayed action.</returns>
		public static DelayedAction Create(int msWaitTime, Action action)
		{
			// No counting tick, so the action runs on the first tick. E.g. Execute(500, a) runs a
			// roughly 500 ms after Arm.
			return Create(0, msWaitTime, null, action);
		}
		
		/// <summary>
		/// Creates and prepares an instance of a delayed executing action and returns it.
		/// </summary>
		/// <param name="tickNum">The number of ticks to pass before calling the final tick action.</param>
		/// <param name="msTickTime">The number of milliseconds to wait on each tick.</param>
		/// <param name="onTick">The action to perform on each tick.</param>
		/// <param name="onFinalTick">The action to perform on the last tick.</param>
		/// <returns>An instance of the prepared delayed action.</returns>
		public static DelayedAction Create(int tickNum, int msTickTime, Action onTick, Action onFinalTick)
		{
			return new DelayedAction(tickNum, TimeSpan.FromMilliseconds(msTickTime), onTick, onFinalTick);
		}

		/// <summary>
		/// Executes a new instance of a delayed executing action that will only execute after the specified
		/// wait time in milliseconds has completed and returns it.
		/// </summary>
		/// <param name="msWaitTime">The number of milliseconds to wait before the execution.</param>
		/// <param name="action">The action to execute on timer tick.</param>
		/// <returns>An instance of the delayed action.</returns>
		public static DelayedAction Execute(int msWaitTime, Action action)
		{
			var da = DelayedAction.Create(msWaitTime, action);
			da.Arm();
			return da;
		}

		/// <summary>
		/// Creates and immediately executes an instance of a delayed executing action and returns it.
		/// </summary>
		/// <param name="tickNum">The number of ticks to pass before calling the final tick action.</param>
		/// <param name="msTickTime">The number of milliseconds to wait on each tick.</param>
		/// <param name="onTick">The action to perform on each tick.</param>
		/// <param name="onFinalTick">The action to perform on the last tick.</param>
		/// <returns>An instance of the executed delayed action.</returns>
		public static DelayedAction Execute(int tickNum, int msTickTime, Action onTick, Action onFinalTick)
		{
			var da = DelayedAction.Create(tickNum, msTickTime, onTick, onFinalTick);
			da.Arm();
			return da;
		}

#pragma warning disable 1591
		/// <summary>
		/// Occurs when the delayed execution of an action is cancelled. C.W. the <see cref="DelayedAction.Cancel"/> method.
		/// </summary>
		public event EventHandler Cancelled;
		/// <summary>
		/// Occurs when the final tick of the delayed action elapses.
		/// </summary>
		public event EventHandler Executed;
#pragma warning restore 1591

		/// <summary>
		/// Gets the number of intervals, after which the delayed action will be executed.
		/// </summary>
		public int TickCount { get; private set; }

		/// <summary>
		/// Gets the timespan interval.
		/// </summary>
		public TimeSpan TickTime { get; private set; }

		/// <summary>
		/// Gets the action that is executed on each timer tick.
		/// </summary>
		public Action OnTick { get; private set; }

		/// <summary>
		/// Gets the action that is executed after the last ever timer tick.
		/// </summary>
		public Action OnFinalTick { get; private set; }

		private DelayedAction(int tickNum, TimeSpan tickTime, Action onTick, Action onFinalTick)
		{
			this.TickCount = tickNum;
			this.TickTime = tickTime;
			this.OnTick = onTick;
			this.OnFinalTick = onFinalTick;
		}

		private void _FireCancelled()
		{
			var eventHandler = this.Cancelled;
			if (eventHandler != null)
				eventHandler(this, EventArgs.Empty);
		}

		private void _FireExecuted()
		{
			var eventHandler = this.Executed;
			if (eventHandler != null)
				eventHandler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Arms the action and starts the countdown until its execution.
		/// </summary>
		public void Arm()
		{
			// An armed instance cannot be armed again until Cancel clears the timer.
			if (timer != null)
				throw new InvalidOperationException();

			timer = new Timer();
			// Forms timer: ticks arrive through the message loop of the thread that arms it. An
			// interval below 1 ms, e.g. msTickTime 0, makes this setter throw.
			timer.Interval = (int) this.TickTime.TotalMilliseconds;
			timer.Tick += handler;
			timer.Start();
		}

		/// <summary>
		/// Cancels the action, if it has been previously armed (with <see cref="DelayedAction.Arm"/>).
		/// </summary>
		public void Cancel()
		{
			if (timer == null)
				return;

			timer.Stop();
			timer.Dispose();
			timer = null;

			// Ticks remaining means the action has not run, so Cancelled fires. On completion
			// TickCount is already 0 and Cancelled is not raised. Zeroing it makes a later Arm run
			// the final action on its first tick.
			if (this.TickCount != 0)
			{
				this._FireCancelled();
				this.TickCount = 0;
			}
		}

		private Timer timer;

		/// <summary>
		/// With TickCount n, the first n ticks run OnTick and count down, and tick n + 1 runs
		/// OnFinalTick. A negative count never reaches 0, so the final action never runs.
		/// </summary>
		private void handler(object sender, EventArgs e)
		{
			Application.DoEvents();

			if (this.TickCount == 0)
			{
				// The timer is stopped and released before OnFinalTick runs, so no further tick
				// reaches this handler during it, and the action may arm this instance again.
				timer.Tick -= handler;
				this.Cancel();
				// OnFinalTick is called without a null check and must be set. If it throws,
				// Executed is not raised.
				this.OnFinalTick();
				this._FireExecuted();

				return;
			}

			if (this.OnTick != null)
				this.OnTick();

			this.TickCount--;
		}
	}

	/// <summary>
	/// An enumeration of extensions that make use of and utilize the <see cref="DelayedAction"/> functionality.
	/// </summary>
	public static class ActionExt
	{
		/// <summary>
		/// Executes the specified action that appens after the specified number of miliseconds.
		/// </summary>
		/// <param name="action">The action to execute.</param>
		/// <param name="msWaitTime">The number of milliseconds to wait before calling the <paramref name="action"/>.</param>
		/// <returns>An instance of the delayed action.</returns>
		/// <seealso cref="Ixvizo.DelayedAction.Execute(int, Action)"/>
		public static DelayedAction DelayInvoke(this Action action, int msWaitTime)
		{
			return DelayedAction.Execute(msWaitTime, action);
		}

		/// <summary>
		/// Repeats the invocation of the specified action with the specified action invoked the specified number of times with
		/// the specified amount of milliseconds inbetween each two invocations.
		/// </summary>
		/// <param name="action">The action to execute repeatedly.</param>
		/// <param name="times">The number of times to execute the <paramref name="action"/>.</param>
		/// <param name="frequency">The number of milliseconds to wait until executing the <paramref name="action"/> again.</param>
		/// <returns>An instance of the executed repetition action.</returns>
		/// <seealso cref="Ixvizo.DelayedAction.Execute(int, int, Action, Action)"/>
		public static DelayedAction RepeatInvoke(this Action action, int times, int frequency)
		{
			// The action is both tick and final action, so times - 1 counting ticks run it the
			// given number of times. E.g. times 3 with frequency 200 gives calls at about 200, 400
			// and 600 ms.
			return DelayedAction.Execute(times - 1, frequency, action, action);
		}
	}
}
