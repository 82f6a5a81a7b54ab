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
			// A handler can still set Cancel to request the cancellation.
			Cancel = cancel;
		}

		/// <summary>
		/// Gets or sets a value which indicates whether the action is to be cancelled.
		/// </summary>
		public bool Cancel
		{
			get;
			set;
		}
	}
}
