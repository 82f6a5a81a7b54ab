using System;

namespace Ixvizo
{
	/// <summary>
	/// Event data that carries a cancellation flag.
	/// </summary>
	public class CancelEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CancelEventArgs" /> class.
		/// </summary>
		public CancelEventArgs ( )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CancelEventArgs" /> class.
		/// </summary>
		/// <param name="cancel">Whether the action is to be cancelled.</param>
		public CancelEventArgs ( bool cancel )
		{
			// Cancel has a private setter, so the flag is fixed at construction and a handler
			// cannot change it afterwards.
			Cancel = cancel;
		}

		/// <summary>
		/// Gets a value which indicates whether the action is to be cancelled.
		/// </summary>
		public bool Cancel
		{
			get;
			private set;
		}
	}
}
