using System;
using System.Linq;
using System.Threading;

namespace Ixvizo.Threading
{
	/// <summary>
	/// This <see cref="EventArgs" /> goes with an <see cref="EventHandler{TEventArgs}" /> and
	/// allows that event handler to get feedback from the event handler.
	/// </summary>
	/// <typeparam name="T">The type of feedback that can be returned.</typeparam>
	public class FeedbackRequest< T > : EventArgs
	{
		private T feedbackValue;
		
		/// <summary>
		/// A wait handle to wait for the event's feedback.
		/// </summary>
		public WaitHandle FeedbackWaitHandle
		{
			get { return waitEvent; }
		}

		/// <summary>
		/// AutoResetEvent lets one WaitFeedback call through per SendFeedback; a second waiter
		/// blocks until the next value is sent.
		/// </summary>
		private readonly AutoResetEvent waitEvent = new AutoResetEvent ( false );
		private readonly object syncRoot = new object ( );

		/// <summary>
		/// Initializes a new instance of the <see cref="FeedbackRequest{T}" /> class.
		/// </summary>
		public FeedbackRequest ( )
		{
		}

		/// <summary>
		/// Sends feedback to the server.
		/// </summary>
		/// <param name="value">The value that the server has been waiting for.</param>
		public void SendFeedback ( T value )
		{
			lock ( syncRoot )
			{
				feedbackValue = value;
			}
			
			// The value is stored before the event is signalled, so the released waiter always
			// reads the value just sent.
			waitEvent.Set ( );
		}

		/// <summary>
		/// Waits for feedback from the server.
		/// </summary>
		/// <returns>The value transferred from the server.</returns>
		public T WaitFeedback ( )
		{
			// This blocks with no timeout, so the caller hangs if no handler ever calls
			// SendFeedback.
			waitEvent.WaitOne ( );
			
			T ret_val;
			
			lock ( syncRoot )
			{
				ret_val = feedbackValue;
			}
			
			return ret_val;

		}
	}
}
