namespace RALLEVEL.AutoUpdater.Downloader
{
	/// <summary>Provides data for events that report changes in the operation's progress.</summary>
	public class DownloaderProgressEventArgs : ProgressEventArgs
	{
		#region Properties

		/// <summary>Gets the size of the downloader/seeder's target torrent file in bytes.</summary>
		public long TotalSize { get; private set; }

		/// <summary>Gets the downloaded size of the torrent file in bytes.</summary>
		public long DownloadedSize { get; private set; }

		/// <summary>Gets the size that is still remaining on the operation until completion, in bytes.</summary>
		public long RemainingSize { get; private set; }

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="DownloaderProgressEventArgs" /> class.</summary>
		/// <param name="progress">The progress amount.</param>
		/// <param name="totalSize">The byte size of the target torrent file.</param>
		public DownloaderProgressEventArgs(double progress, long totalSize) : base(progress)
		{
			TotalSize = totalSize;
			// Progress is a percentage, so 25.0 of 2000 bytes gives 500 downloaded and 1500
			// remaining; the fractional part of the result is dropped.
			DownloadedSize = (long)((totalSize * progress) / 100);
			RemainingSize = TotalSize - DownloadedSize;
		}

		#endregion
	}
}
