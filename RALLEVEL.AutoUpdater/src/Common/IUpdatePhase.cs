using System;
using Ixvizo;

namespace RALLEVEL.AutoUpdater.Common
{
	/// <summary>
	/// Base interface for all types that are part of the update process.
	/// </summary>
	public interface IUpdatePhase : IDisposable
	{
		/// <summary>
		/// Gets if the current object is disposed.
		/// </summary>
		bool IsDisposed { get; }

		/// <summary>
		/// Gets the 'UpdateInfo' instance that was passed to the constructor.
		/// </summary>
		UpdateInfo Update { get; }

		/// <summary>
		/// Gets if the installation can be cancelled or not.
		/// </summary>
		bool CanCancel { get; }

		/// <summary>
		/// Gets if the installation can be paused or not.
		/// </summary>
		bool CanPause { get; }

		/// <summary>
		/// Gets the current installation progress (0.0 to 1.0).
		/// </summary>
		double Progress { get; }

		/// <summary>
		/// Gets if the update phase is currently working or not.
		/// </summary>
		bool IsWorking { get; }

		/// <summary>
		/// Starts the update process.
		/// </summary>
		void Start();
		/// <summary>
		/// Pause the update process. Does nothing if already paused.
		/// </summary>
		void Pause();
		/// <summary>
		/// Resumes the update process. Does nothing if not paused.
		/// </summary>
		void Resume();
		/// <summary>
		/// Cancels the update process (i.e. stops the background thread).
		/// </summary>
		void Cancel();
		/// <summary>
		/// Same as 'Cancel', but invokes a callback when cancelling is done.
		/// </summary>
		/// <param name="callback">The callback to invoke when cancelling is done.</param>
		void Cancel(Action callback);
	}
}
