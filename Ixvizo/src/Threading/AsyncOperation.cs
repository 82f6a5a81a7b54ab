using System;
using System.Linq;
using System.Threading;
using System.Reflection;

namespace Ixvizo.Threading
{
	/// <summary>
	/// This class represents an operation that can be asynchronously performed on a different thread.
	/// This class can be used to perform operations beyond what <see cref="T:BackgroundWorker" /> can.
	/// </summary>
	/// <typeparam name="TResult">The type of the result of the operation.</typeparam>
	public class AsyncOperation< TResult >
	{
		/// <summary>
		/// Starts at -1 so that the first Interlocked.Increment hands out id 0, and ids stay unique
		/// across threads.
		/// </summary>
		private static int _nextId = -1;
		
		/// <summary>
		/// Occurs when the operation reports progress.
		/// </summary>
		public event EventHandler< AsyncOperationProgressEventArgs > Progress;
		
		/// <summary>
		/// Occurs when the operation finished, clean up and return the result.
		/// </summary>
		public event EventHandler< AsyncOperationFinishedEventArgs< TResult > > Finished;

		/// <summary>
		/// Gets the status of the operation.
		/// </summary>
		public AsyncOperationStatus Status
		{
			get
			{
				AsyncOperationStatus ret_val;
				
				lock ( syncPublicRoot )
				{
					ret_val = operationStatus;
				}
				
				return ret_val;
			}
			
			private set
			{
				lock ( syncPublicRoot )
				{
					operationStatus = value;
					
					// Every status change wakes all waiters in WaitForStatus and WaitForAnyStatus,
					// which then check the status again.
					Monitor.PulseAll ( syncPublicRoot );
				}
			}
		}
		
		/// <summary>
		/// Gets the result of the operation.
		/// The value is meaningful only when the operation is not in the running status.
		/// </summary>
		public TResult					Result
		{
			get
			{
				TResult ret_val;
				
				lock ( syncPublicRoot )
				{
					ret_val = operationResult;
				}
				
				return ret_val;
			}
			
			private set
			{
				lock ( syncPublicRoot )
				{
					operationResult = value;
				}
			}
		}
		
		/// <summary>
		/// Gets a value which indicates whether the operation has finished
		/// (either successfully, failed with exception, or cancelled).
		/// </summary>
		public bool						IsFinished
		{
			get
			{
				// Each comparison reads Status under its own lock, so the status can change
				// between checks.
				return Status == AsyncOperationStatus.Cancelled || Status == AsyncOperationStatus.Completed || Status == AsyncOperationStatus.ThrewException;
			}
		}
		
		/// <summary>
		/// Gets a value which indicates whether the operation is currently working (running and cancelling).
		/// </summary>
		public bool						IsWorking
		{
			get
			{
				return Status == AsyncOperationStatus.Running || Status == AsyncOperationStatus.Cancelling;
			}
		}

		/// <summary>
		/// Gets the unique ID for the operation.
		/// </summary>
		public int								OperationId
		{
			get { return operationId; }
		}
		
		/// <summary>
		/// Gets a value which indicates whether the current operation can be paused.
		/// </summary>
		public bool						CanPause
		{
			get { return options.IsSet ( AsyncOperationOptions.Pausable ); }
		}

		/// <summary>
		/// Gets the <see cref="AsyncOperationState" /> of the operation, exposed for use by derived classes.
		/// </summary>
		protected AsyncOperationState< TResult >	OperationState
		{
			get { return operationState; }
		}

		/// <summary>
		/// A worker with one parameter gets only the operation state, and one with two also gets
		/// the user state; _DoWork enforces this count.
		/// </summary>
		internal AsyncOperation ( Delegate worker, object userState, AsyncOperationOptions options ) : this ( userState, options )
		{
			if ( worker == null )
			{
				throw new ArgumentNullException ( "worker" );
			}
			
			workerDelegate = worker;
		}

		private readonly object syncPublicRoot = new object ( );

		private readonly Delegate				workerDelegate;
		private readonly object					userState;
		private readonly AsyncOperationOptions	options;
		private readonly int					operationId;
		private AsyncOperationStatus			operationStatus;
		private TResult							operationResult;

		private readonly ManualResetEvent		pauseWaitEvent		= new ManualResetEvent ( false );
		/// <summary>
		/// Closed by PerformCleanup once the operation finishes.
		/// </summary>
		private readonly ManualResetEvent		cancelWaitEvent		= new ManualResetEvent ( true );

		private AsyncOperationState< TResult >	operationState;

		/// <summary>
		/// Bundles everything the worker thread needs, so it can be passed through the single
		/// object argument of the thread or thread-pool start.
		/// </summary>
		private struct AsyncOperationStartToken
		{
			public Delegate						WorkerDelegate
			{
				get;
				private set;
			}
			
			public AsyncOperationState<TResult>	OperationState
			{
				get;
				private set;
			}
			
			public object						UserState
			{
				get;
				private set;
			}
			
			public AsyncOperationStartToken ( Delegate workerDelegate, AsyncOperationState<TResult> opState, object userState ) : this ( )
			{
				WorkerDelegate	= workerDelegate;
				OperationState	= opState;
				UserState		= userState;
			}
		}

		private static int _GetId ( )
		{
			return Interlocked.Increment ( ref _nextId );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncOperation{TResult}" /> class.
		/// </summary>
		/// <param name="userState">The user state.</param>
		/// <param name="options">The options.</param>
		protected AsyncOperation ( object userState, AsyncOperationOptions options )
		{
			operationId				= _GetId ( );
			this.userState			= userState;
			this.options			= options;
			// By default the worker is this instance's own RunOperation, so derived classes run
			// their override. The internal constructor replaces it with a supplied delegate.
			workerDelegate			= ( Func< AsyncOperationState< TResult >, object, TResult > ) RunOperation;
		}

		/// <summary>
		/// Invokes the <see cref="AsyncOperation{TResult}.Progress" /> event.
		/// </summary>
		/// <param name="args">The <see cref="T:AsyncOperationProgressEventArgs" /> passed to the event handler.</param>
		protected virtual void OnProgress( AsyncOperationProgressEventArgs args )
		{
			var	handler	= Progress;
			
			if ( handler != null )
			{
				handler ( this, args );
			}
		}
		
		/// <summary>
		/// Invokes the <see cref="AsyncOperation{TResult}.Finished" /> event.
		/// </summary>
		/// <param name="args">The <see cref="T:AsyncOperationFinishedEventArgs"/> passed to the event handler.</param>
		protected virtual void OnFinished( AsyncOperationFinishedEventArgs< TResult > args )
		{
			var	handler = Finished;

			if ( handler != null )
			{
				handler ( this, args );
			}
		}

		/// <summary>
		/// Performs the cleanup on the worker thread after the operation finished,
		/// such as releasing the resources used by the worker and the operation.
		/// </summary>
		protected virtual void PerformCleanup ( )
		{
			// Once the event is closed, later waits on it throw ObjectDisposedException.
			cancelWaitEvent.Close ( );
		}

		/// <summary>
		/// Runs the operation.
		/// </summary>
		/// <param name="operationState">State of the operation.</param>
		/// <param name="userState">State of the user.</param>
		/// <returns>The result of the operation.</returns>
		protected virtual TResult RunOperation ( AsyncOperationState< TResult > operationState, object userState )
		{
			throw new NotSupportedException ( );
		}

		/// <summary>
		/// Called from the operation state on the worker thread, so Progress handlers run on that
		/// thread rather than the UI thread.
		/// </summary>
		internal void NotifyProgress ( double percent, double current, double max, object progressUserState )
		{
			OnProgress ( new AsyncOperationProgressEventArgs ( percent, current, max, progressUserState ) );
		}

		internal bool IsCancellationRequested ( )
		{
			return Status == AsyncOperationStatus.Cancelling;
		}

		internal WaitHandle GetPauseWaitHandle ( )
		{
			// Returns a handle only while a pause is pending. The worker waits on it until Resume
			// or Cancel sets it.
			if ( Status == AsyncOperationStatus.Pausing ) return pauseWaitEvent;

			return null;
		}

		private void _DoWork ( object startToken )
		{
			AsyncOperationStartToken	token	= ( AsyncOperationStartToken ) startToken;

			// The parameter count is read by reflection because the worker is stored as an untyped
			// Delegate.
			var	paramCount	= token.WorkerDelegate.Method.GetParameters ( ).Length;

			if ( paramCount < 1 || paramCount > 2 )
			{
				// This throws on the worker thread before Status leaves Running and before
				// Finished is raised.
				throw new InvalidOperationException ( "The worker method is expected to have 1 or 2 arguments, but now has " + paramCount + "." );
			}

			object[] args			= null;
			
			if ( paramCount == 1 )
			{
				args				= new object[] { token.OperationState };
			}
			else
			{
				args				= new object[] { token.OperationState, token.UserState };
			}

			object	result = null;
			var		threw_exception = false;
			
			try
			{
				// DynamicInvoke wraps any exception from the worker in TargetInvocationException,
				// so the real cause is read from InnerException.
				result				= token.WorkerDelegate.DynamicInvoke ( args );
			}
			catch ( TargetInvocationException ex )
			{
				threw_exception = true;
				Exception inner		= ex.InnerException;
				
				// AsyncOperationCancelException from the worker ends the operation as Cancelled
				// instead of ThrewException.
				if ( inner is AsyncOperationCancelException )
				{
					Status			= AsyncOperationStatus.Cancelled;
					OnFinished ( new AsyncOperationFinishedEventArgs< TResult > ( true ) );
				}
				else
				{
					Status			= AsyncOperationStatus.ThrewException;
					OnFinished ( new AsyncOperationFinishedEventArgs< TResult > ( inner ) );
				}
			}

			if ( ! threw_exception )
			{
				// For a Unit result the worker returns nothing, so the default value is kept.
				TResult	operationResult	= default ( TResult );
				
				// A Unit operation built from an Action returns null from DynamicInvoke, and
				// casting that to the value type would fail, so the default is kept.
				if ( typeof ( TResult ) != typeof ( Unit ) )
				{
					operationResult = (TResult) result;
				}

				// Result is set before Status turns Completed, so a thread released by
				// WaitForFinish reads the final value.
				Result			= operationResult;

				// The operation completed normally (with or without the Cancel instruction).
				// Regard the operation as completed

				Status			= AsyncOperationStatus.Completed;

				OnFinished ( new AsyncOperationFinishedEventArgs< TResult > ( operationResult ) );
			}

			// Perform the cleanup no matter if the operation completed successfully or threw exception.
			PerformCleanup ( );
		}

		/// <summary>
		/// Starts the operation.
		/// </summary>
		/// <exception cref="T:InvalidOperationException">Thrown when the operation cannot be started in its current <see cref="P:AsyncOperation.Status" />.</exception>
		public virtual void Start ( )
		{
			if ( Status != AsyncOperationStatus.Idle )
			{
				if ( ! IsFinished )
				{
					throw new InvalidOperationException ( "The operation cannot be started in its current status (" + Status + ")." );
				}
				
				// Restarting after a finish clears the previous result first.
				Result		= default ( TResult );
			}

			// Status is set to Running on the calling thread before the work is queued, so Pause
			// and Cancel work right after Start returns.
			Status			= AsyncOperationStatus.Running;

			if ( typeof ( TResult ) == typeof ( Unit ) )
			{
				// Unit operations get the non-generic AsyncOperationState so that Action workers
				// receive the type they expect.
				operationState	= new AsyncOperationState ( this as Ixvizo.Threading.AsyncOperation<Unit> ) as AsyncOperationState< TResult >;
			}
			else
			{
				operationState	= new AsyncOperationState< TResult > ( this );
			}

			var	token			= new AsyncOperationStartToken ( workerDelegate, operationState, userState );
			
			// A dedicated thread is named with the operation id. Otherwise the work goes to the
			// thread pool.
			if ( options.IsSet ( AsyncOperationOptions.CreateDedicatedThread ) )
			{
				var	thread = new Thread ( _DoWork ) { Name = "Ixvizo.Threading.AsyncOperation:" + OperationId };

				thread.Start ( token );
			}
			else
			{
				ThreadPool.QueueUserWorkItem ( _DoWork, token );
			}
		}

		/// <summary>
		/// Pauses the operation while it is running if the operation is pausable (see <see cref="P:AsyncOperation.CanPause" />).
		/// </summary>
		/// <exception cref="T:InvalidOperationException">Thrown when the operation cannot be paused in its current <see cref="P:AsyncOperation.Status" />.</exception>
		public virtual void Pause ( )
		{
			if ( ! CanPause )
			{
				throw new InvalidOperationException ( "The operation cannot be paused." );
			}

			var		currentStatus	= Status;
			
			if ( currentStatus != AsyncOperationStatus.Running )
			{
				throw new InvalidOperationException ( string.Format ( "The operation cannot be paused in its current status ({0}).", currentStatus ) );
			}
			
			// The event is reset before Status turns Pausing, so a worker that sees Pausing never
			// finds it already set.
			pauseWaitEvent.Reset ( );
			Status = AsyncOperationStatus.Pausing;
		}
		
		/// <summary>
		/// Tries the pausing of the operation.
		/// </summary>
		/// <returns><c>true</c> if the operation is paused successfully; otherwise, <c>false</c>.</returns>
		public bool TryPause ( )
		{
			try
			{
				Pause ( );
				
				return true;
			}
			catch ( InvalidOperationException )
			{
				return false;
			}
		}
		
		/// <summary>
		/// Resumes the operation if it is paused.
		/// </summary>
		/// <exception cref="T:InvalidOperationException">Thrown when the operation is not in the <see cref="F:AsyncOperationStatus.Paused" /> or <see cref="F:AsyncOperationStatus.Pausing" /> status.</exception>
		public virtual void Resume ( )
		{
			var		currentStatus	= Status;
			
			if ( currentStatus != AsyncOperationStatus.Paused && currentStatus != AsyncOperationStatus.Pausing )
			{
				throw new InvalidOperationException ( string.Format ( "The operation cannot be resumed, because it is not paused (current status: {0}).", currentStatus ) );
			}
			
			// The event is set before Status returns to Running, so a waiting worker is released.
			pauseWaitEvent.Set ( );
			Status = AsyncOperationStatus.Running;
		}

		/// <summary>
		/// Tries to resume the paused operation.
		/// </summary>
		/// <returns><c>true</c> if the operation has been resumed successfully; otherwise, <c>false</c>.</returns>
		public bool TryResume ( )
		{
			try
			{
				Resume ( );
				
				return true;
			}
			catch ( InvalidOperationException )
			{
				return false;
			}
		}

		/// <summary>
		/// Requests the cancellation of the operation.
		/// </summary>
		/// <exception cref="T:InvalidOperationException">Thrown when the operation cannot be cancelled in its current <see cref="P:AsyncOperation.Status" />.</exception>
		public virtual void Cancel ( )
		{
			// A second Cancel while cancellation is pending does nothing. Any other status than
			// Running, Pausing or Paused throws.
			if ( Status == AsyncOperationStatus.Cancelling )
			{
				return;
			}
			
			if ( Status != AsyncOperationStatus.Running && Status != AsyncOperationStatus.Pausing && Status != AsyncOperationStatus.Paused )
			{
				throw new InvalidOperationException ( "The operation cannot be cancelled in its current status (" + Status + ")." );
			}

			Status			= AsyncOperationStatus.Cancelling;
			
			// Set the pause wait event so that a waiting operation goes on
			pauseWaitEvent.Set ( );
		}

		/// <summary>
		/// Waits the operation for finish of any status.
		/// </summary>
		/// <returns>The operation's status after its finished.</returns>
		public AsyncOperationStatus WaitForFinish ( )
		{
			return WaitForAnyStatus (
				AsyncOperationStatus.Cancelled,
				AsyncOperationStatus.ThrewException,
				AsyncOperationStatus.Completed );
		}

		/// <summary>
		/// Waits the operation for a particular status.
		/// </summary>
		/// <param name="status">The status to wait for.</param>
		public void WaitForStatus ( AsyncOperationStatus status )
		{
			lock ( syncPublicRoot ) while ( Status != status ) Monitor.Wait ( syncPublicRoot );
		}

		/// <summary>
		/// Waits the operation for a status of any of the specified values.
		/// </summary>
		/// <param name="statuses">The statuses to wait for. WaitForAnyStatus will return as soon as one of the specifiec statutus is the current one.</param>
		/// <returns>The current operation's status.</returns>
		public AsyncOperationStatus WaitForAnyStatus ( params AsyncOperationStatus[] statuses )
		{
			lock ( syncPublicRoot ) while ( ! statuses.Contains ( Status ) ) Monitor.Wait ( syncPublicRoot );

			// Status is read again here, so a change after the loop ended can be returned.
			return Status;
		}
	}

	/// <summary>
	/// Provides static method and overloads for the creation of instances of the <see cref="AsyncOperation" /> class using Action objects.
	/// </summary>
	public class AsyncOperation : AsyncOperation< Unit >
	{
		/// <summary>
		/// Wraps Action workers. These return no value, so the result type is Unit.
		/// </summary>
		internal AsyncOperation ( Delegate worker, object userState, AsyncOperationOptions options ) : base ( worker, userState, options )
		{
		}
		
		protected AsyncOperation ( object userState, AsyncOperationOptions options ) : base ( userState, options )
		{
		}
		
		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses and cancellation.
		/// </summary>
		/// <param name="worker">The worker routine.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation Create ( Action< AsyncOperationState > worker )
		{
			return Create ( worker, AsyncOperationOptions.None );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses, resumption and cancellation.
		/// </summary>
		/// <param name="worker">The worker routine.</param>
		/// <param name="options">The options.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation Create ( Action< AsyncOperationState > worker, AsyncOperationOptions options )
		{
			return new AsyncOperation ( worker, null, options );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses and cancellation.
		/// </summary>
		/// <typeparam name="TUserState">The type of the user state.</typeparam>
		/// <param name="worker">The worker routine.</param>
		/// <param name="userState">The user state.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation Create< TUserState > ( Action< AsyncOperationState, TUserState > worker, TUserState userState )
		{
			return Create ( worker, userState, AsyncOperationOptions.None );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, and cancellation.
		/// </summary>
		/// <typeparam name="TUserState">The type of the user state.</typeparam>
		/// <param name="worker">The worker routine.</param>
		/// <param name="userState">The user state.</param>
		/// <param name="options">The options.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation Create< TUserState > ( Action< AsyncOperationState, TUserState > worker, TUserState userState, AsyncOperationOptions options )
		{
			return new AsyncOperation ( worker, userState, options );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses, and cancellation.
		/// </summary>
		/// <typeparam name="TResult">The type of the result of the operation.</typeparam>
		/// <param name="worker">The worker routine.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation< TResult >	Create< TResult > ( Func< AsyncOperationState< TResult >, TResult > worker )
		{
			return Create ( worker, AsyncOperationOptions.None );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses and cancellation.
		/// </summary>
		/// <typeparam name="TResult">The type of the result of the operation.</typeparam>
		/// <param name="worker">The worker routine.</param>
		/// <param name="options">The options to determine the thread mode and pause/pausable behavior.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation< TResult > Create< TResult > ( Func< AsyncOperationState< TResult >, TResult > worker, AsyncOperationOptions options )
		{
			return new AsyncOperation< TResult > ( worker, null, options );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses and cancellation.
		/// </summary>
		/// <typeparam name="TResult">The type of the result of the operation.</typeparam>
		/// <typeparam name="TUserState">The type of the user state.</typeparam>
		/// <param name="worker">The worker routine.</param>
		/// <param name="userState">The user state passed to the worker routine.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation< TResult > Create< TResult, TUserState > ( Func< AsyncOperationState< TResult >, TUserState, TResult > worker, TUserState userState )
		{
			return Create ( worker, userState, AsyncOperationOptions.None );
		}

		/// <summary>
		/// Creates an <see cref="AsyncOperation" /> class to run the worker while reports progress, pauses and cancellation.
		/// </summary>
		/// <typeparam name="TResult">The type of the result of the operation.</typeparam>
		/// <typeparam name="TUserState">The type of the user state.</typeparam>
		/// <param name="worker">The worker routine.</param>
		/// <param name="userState">The user state passed to the worker routine.</param>
		/// <param name="options">The options to determine the thread mode and pause/pausable behavior.</param>
		/// <returns>An <see cref="AsyncOperation"/> class for the operation.</returns>
		public static AsyncOperation< TResult > Create< TResult, TUserState > ( Func< AsyncOperationState< TResult >, TUserState, TResult > worker, TUserState userState, AsyncOperationOptions options )
		{
			return new AsyncOperation< TResult > ( worker, userState, options );
		}


		#region Delegate Override

		/// <summary>
		/// Runs the operation.
		/// </summary>
		/// <param name="operationState">State of the operation.</param>
		/// <param name="userState">State of the user.</param>
		/// <returns>The result of the operation.</returns>
		protected override Unit RunOperation ( AsyncOperationState<Unit> operationState, object userState )
		{
			// Forwards to the Action-style overload, which derived classes override to do the work
			// without a return value.
			RunOperation ( ( AsyncOperationState ) operationState, userState );
			
			return Unit.Value;
		}
		
		/// <summary>
		/// Runs the operation.
		/// </summary>
		/// <param name="operationState">State of the operation.</param>
		/// <param name="userState">State of the user.</param>
		protected virtual void RunOperation ( AsyncOperationState operationState, object userState )
		{
			throw new NotSupportedException ( );
		}

		#endregion
	}
}
