using System;

namespace RALLEVEL.AutoUpdater.Downloader
{
	/// <summary>
	/// Event arguments for the downloader peer count changed event.
	/// </summary>
	public class DownloaderPeerEventArgs : EventArgs
	{
		/// <summary>
		/// The total amount of current peers that are leeching.
		/// </summary>
		public int LeecherCount { get; private set; }

		/// <summary>
		/// The total amount of current peers that are seeding.
		/// </summary>
		public int SeederCount { get; private set; }
	
		/// <summary>
		/// Create new event arguments with the specified values.
		/// </summary>
		public DownloaderPeerEventArgs(int leecherCount, int seederCount)
		{
			// Both counts are stored as given, with no range check, so negative values pass
			// through unchanged.
			LeecherCount = leecherCount;
			SeederCount = seederCount;
		}
	}
}
