/*
 * Wraps a native torrent-session library in a disposable C# object. The constructor gets a native
 * handle, and each public method passes that handle to one imported function. Every returned
 * status code goes through CheckError, which turns failures into DorsaNor.Exception. Callers add
 * torrents, read the count with GetNumTorrents, then query each index from 0 to count minus one
 * with GetTorrentInfo. Dispose destroys the handle and zeroes the field.
 */
using System;
using System.Runtime.InteropServices;

namespace QuanoFen
{
    public class DorsaNor : IDisposable
    {
        /// <summary>
        /// Every import takes the session handle as its first argument; apart from create and
        /// destroy, each reports its outcome as an Error value instead of throwing.
        /// </summary>
        [DllImport("dorsanor.dll")]
        internal static extern IntPtr dorsanor_create();

        [DllImport("dorsanor.dll")]
        internal static extern void dorsanor_destroy(IntPtr torrent);

        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_set_option(IntPtr torrent, ConfigOption option, int value);

        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_add_torrent(IntPtr torrent, string torrent_file, string save_path);

        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_get_num_torrents(IntPtr torrent, out int num_torrents);

        /// <summary>
        /// The out parameters are passed by position, so their order and types must match the
        /// native signature exactly, for example total_wanted as a 64-bit value.
        /// </summary>
        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_get_torrent_info(IntPtr torrent, int index,
                                                                   out State state,
                                                                   out float progress,
                                                                   out int download_rate,
                                                                   out int upload_rate,
                                                                   out int num_seeds,
                                                                   out int num_peers,
                                                                   out long total_wanted);

        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_pause(IntPtr torrent);

        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_resume(IntPtr torrent);

        [DllImport("dorsanor.dll")]
        internal static extern Error dorsanor_stop(IntPtr torrent);

        /* When updating any of the following enums, it is imperative
           you update the corresponding wrapper in libtorrent as well */
        /// <summary>
        /// Passed as the integer position, so the native side must list options in this same
        /// order.
        /// </summary>
        public enum ConfigOption
        {
            port,
            max_download_rate,
            max_upload_rate,
        }
        /// <summary>
        /// Values are positional too: no_errors is 0, so a native zero means success, and the blank
        /// line only groups codes, so numbering continues with port_listen_failed as 4.
        /// </summary>
        public enum Error
        {
            no_errors,
            null_object,
            null_parameter,
            invalid_option,

            port_listen_failed,
            init_torrent_failed,
            add_torrent_failed,
            invalid_index,
        };

        /* Same as libtorrent::torrent_status::state_t */
        /// <summary>
        /// Order must match libtorrent's torrent_status state order, because the native code
        /// returns the raw number.
        /// </summary>
        public enum State
        {
            queued_for_checking,
            checking_files,
            downloading_metadata,
            downloading,
            finished,
            seeding,
            allocating,
            checking_resume_data
        }

        /// <summary>
        /// Holds the values copied out by one GetTorrentInfo call; they are not refreshed later, so
        /// callers poll again for current figures.
        /// </summary>
        public struct TorrentInfo
        {
            public State state;
            public float progress;
            public int download_rate;
            public int upload_rate;
            public int num_seeds;
            public int num_peers;
            public long total_wanted;
        }

        /// <summary>
        /// Inside DorsaNor this nested type hides System.Exception, which is why framework
        /// exceptions here are written with the System prefix.
        /// </summary>
        public class Exception : System.Exception
        {
            public Exception(Error error_)
            {
                error = error_;
            }
            /// <summary>
            /// The code returned by the native call that failed; no message text is set, so
            /// handlers read this field to tell failures apart.
            /// </summary>
            public Error error;
        }

        /// <summary>
        /// Opaque native session handle, non-zero from a successful constructor until Dispose
        /// clears it.
        /// </summary>
        private IntPtr m_DorsaNor;

        public DorsaNor()
        {
            // A zero handle from create is reported as out of memory, so construction either
            // yields a usable handle or throws.
            m_DorsaNor = dorsanor_create();
            if (m_DorsaNor == IntPtr.Zero)
            {
                throw new System.OutOfMemoryException();
            }
        }

        ~DorsaNor()
        {
            // Routes finalization through Dispose so an object that was never disposed still has
            // its native session destroyed when collected.
            this.Dispose();
        }

        public void Dispose()
        {
            dorsanor_destroy(m_DorsaNor);
            // After destroy the field is zeroed, so later calls pass a zero handle rather than the
            // freed pointer.
            m_DorsaNor = IntPtr.Zero;
        }

        public void SetOption(ConfigOption option, int value)
        {
            Error error = dorsanor_set_option(m_DorsaNor, option, value);
            CheckError(error);
        }
        public void AddTorrent(string torrentFile, string savePath)
        {
            Error error = dorsanor_add_torrent(m_DorsaNor, torrentFile, savePath);
            CheckError(error);
        }
        public int GetNumTorrents()
        {
            int numTorrents = 0;
            Error error = dorsanor_get_num_torrents(m_DorsaNor, out numTorrents);
            CheckError(error);
            return numTorrents;
        }
        /// <summary>
        /// The index should lie between 0 and GetNumTorrents() minus one; the native side can
        /// report invalid_index, which CheckError rethrows.
        /// </summary>
        public TorrentInfo GetTorrentInfo(int index)
        {
            TorrentInfo info = new TorrentInfo();
            // Each out argument binds directly to a field of the local struct, so one native call
            // fills the whole TorrentInfo before it is returned by value.
            Error error = dorsanor_get_torrent_info(m_DorsaNor, index,
                out info.state,
                out info.progress,
                out info.download_rate,
                out info.upload_rate,
                out info.num_seeds,
                out info.num_peers,
                out info.total_wanted);
            CheckError(error);
            return info;
        }
        /// <summary>
        /// Pause, Resume and Stop take only the session handle, so they act on the session rather
        /// than on one torrent index.
        /// </summary>
        public void Pause()
        {
            Error error = dorsanor_pause(m_DorsaNor);
            CheckError(error);
        }

        public void Resume()
        {
            Error error = dorsanor_resume(m_DorsaNor);
            CheckError(error);
        }

        public void Stop()
        {
            Error error = dorsanor_stop(m_DorsaNor);
            CheckError(error);
        }
        private void CheckError(Error error)
        {
            // Every code other than no_errors becomes a DorsaNor.Exception that carries the code.
            if (error != Error.no_errors)
            {
                throw new DorsaNor.Exception(error);
            }
        }
    }
}
