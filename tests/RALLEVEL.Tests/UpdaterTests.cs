/*
 * Exercises the auto-updater end to end against a local Python web server that WebStandIn sets as
 * the proxy for every web request, plus a built game folder from Scratch.Game. The areas covered
 * are update-list selection, info.xml version reading, torrent download, archive install, rollback
 * on a bad entry or a cancel, mirror fallback, native state mapping and cleanup of downloaded
 * files. Rallevel holds static state, so each test first calls Rallevel.InitializeValidate on its
 * own game folder before anything that reads Rallevel.Version, UpdatesFolder or an UpdateInfo's
 * DownloadPath.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using QuanoFen;
using RALLEVEL.AutoUpdater;
using RALLEVEL.AutoUpdater.Downloader;
using RALLEVEL.AutoUpdater.Downloader.Implementations;
using RALLEVEL.AutoUpdater.Installer;
using RALLEVEL.AutoUpdater.Installer.Implementations;
using Xunit;

namespace RALLEVEL.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// The tests serve the update list at this address and expect CheckForUpdate to read it
        /// there; requests reach the local server through the proxy, so the host never has to
        /// exist.
        /// </summary>
        private const string ListUrl = "http://updates.example/updatelist.xml";

        /// <summary>
        /// Builds one Update element with a single relative mirror. For example, _Update("1.0.0",
        /// "1.1.0") gives From="1.0.0" To="1.1.0", and a null target leaves out the Target
        /// attribute entirely.
        /// </summary>
        private static string _Update(string from, string to, string target = null, string notes = "<ReleaseNotes>notes</ReleaseNotes>")
        {
            return string.Format("<Update {0}From=\"{1}\" To=\"{2}\"><DownloadMirrors><Mirror Uri=\"update.torrent\"/></DownloadMirrors>{3}</Update>",
                target == null ? "" : "Target=\"" + target + "\" ", from, to, notes);
        }

        [Fact]
        public void CheckForUpdateFindsTheUpdateForTheInstalledVersion()
        {
            Assert.True(Rallevel.InitializeValidate(Scratch.Game("1.0.0")));
            using (var web = new WebStandIn())
            {
                // The notes come from a File attribute instead of inline text; the assertions
                // below expect the file to be fetched relative to the list's address and its
                // trailing newline dropped.
                web.Serve(ListUrl, "<Updates>" + _Update("1.0.0", "1.1.0", notes: "<ReleaseNotes File=\"notes.txt\"/>") + "</Updates>");
                web.Serve("http://updates.example/notes.txt", "Notes from a file\n");

                var update = Updater.CheckForUpdate();
                Assert.Equal(new Version(1, 1, 0), update.VersionTo);
                // The relative mirror "update.torrent" is expected to be resolved against the
                // list's address.
                Assert.Equal(new[] { "http://updates.example/update.torrent" }, update.DownloadMirrors);
                Assert.Equal("Notes from a file", update.ReleaseNotes.Value);
                Assert.StartsWith(Rallevel.UpdatesFolder, update.DownloadPath);
            }
        }

        /// <summary>
        /// With 1.0.0 installed, 0.9.0→1.0.0 is skipped because it is not newer, and 0.9.0→2.0.0 is
        /// skipped because it starts from another version. 1.0.0→1.1.0 and 0.0.0→1.2.0 both apply,
        /// so the newer 1.2.0 wins, and the From="x" entry must be ignored without failing the
        /// check.
        /// </summary>
        [Fact]
        public void CheckForUpdateSelectionRules()
        {
            Assert.True(Rallevel.InitializeValidate(Scratch.Game("1.0.0")));
            using (var web = new WebStandIn())
            {
                // Not newer, from another version, then the newest of two that apply.
                web.Serve(ListUrl, "<Updates>" + _Update("0.9.0", "1.0.0") + _Update("0.9.0", "2.0.0") + _Update("1.0.0", "1.1.0")
                    + _Update("0.0.0", "1.2.0") + "<Update From=\"x\"/></Updates>");
                var update = Updater.CheckForUpdate();
                Assert.Equal(new Version(1, 2, 0), update.VersionTo);
                // The chosen update starts from 0.0.0, which the test expects to mark a full
                // release.
                Assert.True(update.IsFullRelease);

                // An update of the updater itself comes first, even before a newer build.
                web.Serve(ListUrl, "<Updates>" + _Update("1.0.0", "1.1.0") + _Update("1.0.0", "1.0.1", "AutoUpdater") + _Update("1.0.0", "1.5.0") + "</Updates>");
                update = Updater.CheckForUpdate();
                // The AutoUpdater-targeted 1.0.1 is picked even though 1.5.0 is newer.
                Assert.Equal(UpdateTarget.AutoUpdater, update.Target);

                web.Serve(ListUrl, "<Updates>" + _Update("0.9.0", "1.0.0") + "</Updates>");
                // When nothing applies, the result is the default UpdateInfo rather than null or
                // an exception.
                Assert.True(Updater.CheckForUpdate().IsDefault);
            }
            // The using block has disposed the server, which cleared the proxy and killed the
            // process, so the list fetch fails and must surface as UpdaterException.
            Assert.Throws<UpdaterException>(() => Updater.CheckForUpdate());
        }

        /// <summary>
        /// A missing info.xml yields 0.0.0, and a two-part "1.0" is padded to 1.0.0, since
        /// ToString(3) needs a build part. A missing Version attribute fails validation, as does a
        /// folder that does not sit in the game's Mods layout.
        /// </summary>
        [Fact]
        public void InfoXmlBranches()
        {
            var rallevel = Scratch.Game();
            File.Delete(Path.Combine(rallevel, "info.xml"));
            Assert.True(Rallevel.InitializeValidate(rallevel));
            Assert.Equal("0.0.0", Rallevel.Version.ToString(3));

            File.WriteAllText(Path.Combine(rallevel, "info.xml"), "<RALLEVEL Version=\"1.0\"/>");
            Assert.True(Rallevel.InitializeValidate(rallevel));
            Assert.Equal("1.0.0", Rallevel.Version.ToString(3));

            File.WriteAllText(Path.Combine(rallevel, "info.xml"), "<RALLEVEL/>");
            Assert.False(Rallevel.InitializeValidate(rallevel));

            var notInMods = Path.Combine(Scratch.NewFolder(), "rallevel");
            Directory.CreateDirectory(notInMods);
            Assert.False(Rallevel.InitializeValidate(notInMods));
        }

        /// <summary>
        /// Takes alternating entry names and contents and returns the saved archive bytes. For
        /// example, ("a", "x", "b", "y") gives two entries.
        /// </summary>
        private static byte[] _Zip(params string[] namesAndContents)
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                for (int i = 0; i < namesAndContents.Length; i += 2)
                    zip.AddEntry(namesAndContents[i], namesAndContents[i + 1]);
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        private static UpdateInfo _UpdateTo(string rallevel, string to)
        {
            Assert.True(Rallevel.InitializeValidate(rallevel));
            return new UpdateInfo(UpdateTarget.RALLEVEL, Rallevel.Version, new Version(to), new[] { "http://updates.example/update.torrent" }, "notes");
        }

        /// <summary>
        /// Error is subscribed before Start so no message is missed; the wait pumps Windows Forms
        /// messages for up to 30 seconds, and the installer's Status stays readable after Dispose.
        /// </summary>
        private static CompactInstaller _Install(UpdateInfo update, out string error)
        {
            var installer = new CompactInstaller(update);
            string message = null;
            installer.Error += (s, e) => message = e.ErrorMessage;
            installer.Start();
            Assert.True(Scratch.WaitFor(() => installer.Status == InstallerStatus.Completed || installer.Status == InstallerStatus.Cancelled, 30));
            installer.Dispose();
            error = message;
            return installer;
        }

        [Fact]
        public void DownloadAndInstallAnUpdate()
        {
            var rallevel = Scratch.Game("1.0.0");
            var update = _UpdateTo(rallevel, "1.1.0");
            using (var web = new WebStandIn())
            {
                // The archive entry bin32crysis/rallevel.dll is expected to land at
                // bin32/rallevel.dll, and the 100000-byte big.pak makes the transfer span more
                // than a trivial payload.
                var zipPath = web.Serve("http://updates.example/update-1.1.0.zip", _Zip("info.xml", "<RALLEVEL Version=\"1.1.0\"/>",
                    "Game/NewStuff/new.pak", "new", "bin32crysis/rallevel.dll", "dll 1.1.0", "big.pak", new string('x', 100000)));
                var torrent = Path.Combine(Scratch.NewFolder(), "update.torrent");
                // mktorrent.py is given the archive file and its address on the local server, and
                // writes the torrent that the downloader is then expected to complete through that
                // server.
                Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" {2}updates.example/update-1.1.0.zip \"{3}\"",
                    Path.Combine(Scratch.RepoRoot, "stubs", "web", "mktorrent.py"), zipPath, web.Url, torrent)) { UseShellExecute = false }).WaitForExit();
                web.Serve("http://updates.example/update.torrent", File.ReadAllBytes(torrent));

                var downloader = new LibTorrentDownloader(update);
                downloader.Start();
                // The wait allows up to 60 seconds; afterwards Cancel stops any seeding before
                // Dispose.
                Assert.True(Scratch.WaitFor(() => downloader.Status == DownloaderStatus.Completed, 60));
                Assert.Equal(100, downloader.Progress);
                downloader.Cancel();
                downloader.Dispose();
            }

            string error;
            Assert.Equal(InstallerStatus.Completed, _Install(update, out error).Status);
            Assert.Null(error);
            Assert.Equal("<RALLEVEL Version=\"1.1.0\"/>", File.ReadAllText(Path.Combine(rallevel, "info.xml")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(rallevel, "Game", "NewStuff", "new.pak")));
            Assert.Equal("dll 1.1.0", File.ReadAllText(Path.Combine(rallevel, "bin32", "rallevel.dll")));
            // A successful install must leave no .updbak backup files behind.
            Assert.Empty(Directory.GetFiles(rallevel, "*.updbak", SearchOption.AllDirectories));
        }

        [Fact]
        public void InstallerSkipsUpdinfEntriesAndRevertsOnAnEntryOutsideTheFolder()
        {
            var rallevel = Scratch.Game("1.0.0");
            var update = _UpdateTo(rallevel, "1.1.0");
            Directory.CreateDirectory(update.DownloadPath);
            // The zip mixes an ordinary replacement, an .updinf. entry that must be skipped, a new
            // folder, and a ../ entry that escapes the RALLEVEL folder.
            File.WriteAllBytes(Path.Combine(update.DownloadPath, "update.zip"), _Zip("info.xml", "changed", "notes.updinf.txt", "skip",
                "New/new.pak", "new", "../outside.pak", "outside"));

            string error;
            // The escaping entry cancels the whole install, names the entry in the error, and
            // reverts the earlier entries: info.xml is restored and New is removed.
            Assert.Equal(InstallerStatus.Cancelled, _Install(update, out error).Status);
            Assert.Contains("../outside.pak", error);
            Assert.Equal("<RALLEVEL Version=\"1.0.0\"/>", File.ReadAllText(Path.Combine(rallevel, "info.xml")));
            Assert.False(Directory.Exists(Path.Combine(rallevel, "New")));
            Assert.False(File.Exists(Path.Combine(rallevel, "notes.updinf.txt")));
            Assert.False(File.Exists(Path.Combine(rallevel, "..", "outside.pak")));

            // With an empty download folder there is no archive, and Start must throw at once
            // instead of reporting through events.
            Directory.Delete(update.DownloadPath, true);
            Directory.CreateDirectory(update.DownloadPath);
            var noArchive = new CompactInstaller(update);
            Assert.Throws<UpdaterException>(() => noArchive.Start());
            noArchive.Dispose();
        }

        [Fact]
        public void InstallerCancelledDuringTheLastEntryReverts()
        {
            var rallevel = Scratch.Game("1.0.0");
            var update = _UpdateTo(rallevel, "1.1.0");
            Directory.CreateDirectory(update.DownloadPath);
            File.WriteAllBytes(Path.Combine(update.DownloadPath, "update.zip"), _Zip("info.xml", "changed", "big.pak", new string('x', 1000000)));
            var installer = new CompactInstaller(update);
            bool cancelled = false;
            // Cancelling is expected only when CopiedFilesCount is 1 (info.xml already written)
            // and Status is still Installing, so it lands mid-entry.
            installer.ProgressChanged += (s, e) =>
            {
                // Bytes of the last entry, big.pak, are being written.
                if (e.CopiedFilesCount == 1 && e.CurrentFileName == null && installer.Status == InstallerStatus.Installing)
                    installer.Cancel(() => cancelled = true);
            };
            installer.Start();
            Assert.True(Scratch.WaitFor(() => installer.Status == InstallerStatus.Completed || installer.Status == InstallerStatus.Cancelled, 30));
            installer.Dispose();
            Assert.Equal(InstallerStatus.Cancelled, installer.Status);
            Assert.True(cancelled);
            // The partly written big.pak must be removed and the already replaced info.xml
            // restored.
            Assert.False(File.Exists(Path.Combine(rallevel, "big.pak")));
            Assert.Equal("<RALLEVEL Version=\"1.0.0\"/>", File.ReadAllText(Path.Combine(rallevel, "info.xml")));
        }

        /// <summary>
        /// The downloader's own torrent file download, through the mirrors in turn.
        /// </summary>
        private sealed class MirrorDownloader : RALLEVEL.AutoUpdater.Common.DownloaderBase
        {
            /// <summary>
            /// Exposes the protected DownloadTorrentFile; the other overrides are empty because
            /// only the mirror step is exercised.
            /// </summary>
            public MirrorDownloader(UpdateInfo update) : base(update) { }
            public void Download(Action<bool> callback) { DownloadTorrentFile(Update.DownloadMirrors, callback); }
            public override void Start() { }
            public override void StartSeeding() { }
            public override void Pause() { }
            public override void Resume() { }
            public override void Cancel() { }
            public override void Cancel(Action callback) { }
            public override void Dispose() { }
        }

        [Fact]
        public void TorrentFileComesFromTheFirstMirrorThatServesIt()
        {
            Assert.True(Rallevel.InitializeValidate(Scratch.Game("1.0.0")));
            using (var web = new WebStandIn())
            {
                // Only the second mirror is served, so the first must fail and the download must
                // fall through to it.
                web.Serve("http://mirror2.example/update.torrent", "torrent");
                var update = new UpdateInfo(UpdateTarget.RALLEVEL, Rallevel.Version, new Version(1, 1, 0),
                    new[] { "http://mirror1.example/update.torrent", "http://mirror2.example/update.torrent" }, "notes");
                Directory.CreateDirectory(update.DownloadPath);
                var downloader = new MirrorDownloader(update);
                // null means the callback has not run yet.
                bool? result = null;
                downloader.Download(ok => result = ok);
                Assert.True(Scratch.WaitFor(() => result != null, 30));
                Assert.True(result);
                Assert.Equal("torrent", File.ReadAllText(downloader.TorrentPath));
            }
        }

        [Fact]
        public void DownloaderTranslatesTheNativeStates()
        {
            var downloader = new LibTorrentDownloader(_UpdateTo(Scratch.Game(), "1.1.0"));
            // _TranslateState is private, so it is reached by reflection on the instance.
            var translate = typeof(LibTorrentDownloader).GetMethod("_TranslateState", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<DorsaNor.State, DownloaderStatus> status = state => (DownloaderStatus)translate.Invoke(downloader, new object[] { state });
            // Mapping under test: checking_files and allocating become Hashing,
            // downloading_metadata becomes Downloading, and both finished and seeding become
            // Completed.
            Assert.Equal(DownloaderStatus.Hashing, status(DorsaNor.State.checking_files));
            Assert.Equal(DownloaderStatus.Hashing, status(DorsaNor.State.allocating));
            Assert.Equal(DownloaderStatus.Downloading, status(DorsaNor.State.downloading_metadata));
            Assert.Equal(DownloaderStatus.Completed, status(DorsaNor.State.finished));
            Assert.False(downloader.IsSeeding);
            // Translating seeding also sets IsSeeding as a side effect, which finished does not.
            Assert.Equal(DownloaderStatus.Completed, status(DorsaNor.State.seeding));
            Assert.True(downloader.IsSeeding);
            // An undefined native value such as 42 falls back to Idle.
            Assert.Equal(DownloaderStatus.Idle, status((DorsaNor.State)42));
            downloader.Dispose();
        }

        [Fact]
        public void DeleteUpdateFilesKeepsThemWithThePreserveMarker()
        {
            var update = _UpdateTo(Scratch.Game(), "1.1.0");
            var helper = new UpdateHelper(update);
            File.WriteAllText(Path.Combine(update.DownloadPath, "update.zip"), "zip");
            // With PreserveFiles set, DeleteUpdateFiles keeps the archive; once cleared, it
            // removes the whole download folder.
            helper.PreserveFiles = true;
            helper.DeleteUpdateFiles();
            Assert.True(File.Exists(Path.Combine(update.DownloadPath, "update.zip")));

            helper.PreserveFiles = false;
            helper.DeleteUpdateFiles();
            Assert.False(Directory.Exists(update.DownloadPath));
        }
    }
}
