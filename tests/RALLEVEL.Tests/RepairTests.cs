/*
 * Tests build verification and repair against a damaged game folder whose correct files and hash
 * list are served by a WebStandIn. A BuildVerifier compares the folder with the hash list and
 * fills CorruptedFileList with an action for each file. BuildRepairer and RepairDialog take that
 * list and install, reinstall or delete files. Both verifier and repairer are async operations,
 * started and awaited through _Run, and the tests check their final Status and the files left on
 * disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Ixvizo.Threading;
using RALLEVEL.Launcher;
using RALLEVEL.Launcher.Repair;
using Xunit;

namespace RALLEVEL.Tests
{
    public class RepairTests
    {
        private const string Build = "http://updates.game-builds.example/build/";

        /// <summary>
        /// Uppercase hex MD5 of the UTF-8 bytes, with BitConverter's dashes removed, in the format
        /// the hash list uses.
        /// </summary>
        private static string _Md5(string content)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(content))).Replace("-", "");
        }

        /// <summary>
        /// A build of four files, served with its hash list, then one file changed, one deleted and
        /// extra files added at the root, under Game and under Game/Levels.
        /// </summary>
        private static string _DamagedBuild(WebStandIn web, string listVersion = "1.0.0")
        {
            var rallevel = Scratch.Game();
            var files = new[] { "info.xml", "bin32\\rallevel.dll", "Game\\Objects.pak", "Game\\Sounds.pak" };
            Scratch.Write(Path.Combine(rallevel, "Game", "Objects.pak"), "objects");
            Scratch.Write(Path.Combine(rallevel, "Game", "Sounds.pak"), "sounds");
            // The launcher's own entry has hash "00", which does not match its file, yet it never
            // shows up in the expected actions, so the verifier leaves that file out.
            var list = new StringBuilder("<FileHashList ProgramVersion=\"" + listVersion + "\"><File Name=\"RALLEVEL.Launcher.exe\" Hash=\"00\"/>");
            foreach (var file in files)
            {
                // info.xml and bin32/rallevel.dll are read from what Scratch.Game created; this
                // happens before any damage, so the served content and the listed hashes are the
                // good versions.
                var content = File.ReadAllText(Path.Combine(rallevel, file.Replace('\\', '/')));
                web.Serve(Build + file.Replace('\\', '/'), content);
                list.AppendFormat("<File Name=\"{0}\" Hash=\"{1}\"/>", file, _Md5(content));
            }
            web.Serve(BuildVerifier.FileHashListUri, list + "</FileHashList>");

            // Objects.pak is changed, so it needs Reinstall. rallevel.dll is removed, so it needs
            // Install. extra.txt and Game/Old/extra.pak get Delete. The level under Game/Levels is
            // not in the list yet is not flagged.
            File.WriteAllText(Path.Combine(rallevel, "Game", "Objects.pak"), "corrupted");
            File.Delete(Path.Combine(rallevel, "bin32", "rallevel.dll"));
            Scratch.Write(Path.Combine(rallevel, "extra.txt"), "extra");
            Scratch.Write(Path.Combine(rallevel, "Game", "Old", "extra.pak"), "extra");
            Scratch.Write(Path.Combine(rallevel, "Game", "Levels", "Multiplayer", "SA", "SA_X", "level.pak"), "level");
            Scratch.Write(Path.Combine(rallevel, "RALLEVEL.Launcher.exe"), "launcher");
            Scratch.StartLauncherIn(rallevel);
            return rallevel;
        }

        private static void _Run(AsyncOperation operation)
        {
            operation.Start();
            // The operation counts as finished once IsFinished turns true before the WaitFor
            // timeout; otherwise the assertion fails.
            Assert.True(Scratch.WaitFor(() => operation.IsFinished, 30));
        }

        private static BuildVerifier _Verify(string rallevel, string version = "1.0.0")
        {
            var verifier = new BuildVerifier(rallevel, version);
            _Run(verifier);
            return verifier;
        }

        private static string[] _Actions(BuildVerifier verifier)
        {
            // Ordinal sort keeps the order fixed: "Delete Game/Old/extra.pak" comes before "Delete
            // extra.txt" because 'G' sorts before 'e'.
            return verifier.CorruptedFileList.Select(f => f.Action + " " + RepairHelpers.GetRelativePath(f.FilePath).Replace('\\', '/')).OrderBy(a => a, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void VerifyListsCorruptedMissingAndExtraFiles()
        {
            using (var web = new WebStandIn())
            {
                var verifier = _Verify(_DamagedBuild(web));
                Assert.Equal(AsyncOperationStatus.Completed, verifier.Status);
                Assert.False(verifier.DidPass);
                // Sounds.pak and info.xml are unchanged and so are not listed.
                Assert.Equal(new[] { "Delete Game/Old/extra.pak", "Delete extra.txt", "Install bin32/rallevel.dll", "Reinstall Game/Objects.pak" }, _Actions(verifier));
            }
        }

        [Fact]
        public void RepairInstallsTheFilesAndAFollowingVerifyPasses()
        {
            using (var web = new WebStandIn())
            {
                var rallevel = _DamagedBuild(web);
                var repairer = new BuildRepairer(_Verify(rallevel).CorruptedFileList);
                _Run(repairer);
                Assert.Equal(AsyncOperationStatus.Completed, repairer.Status);
                Assert.Equal("objects", File.ReadAllText(Path.Combine(rallevel, "Game", "Objects.pak")));
                // The reinstalled dll holds the served content, which came from the untouched
                // folder.
                Assert.Equal("dll 1.0.0", File.ReadAllText(Path.Combine(rallevel, "bin32", "rallevel.dll")));
                // The emptied Game/Old folder is removed as well, not just its file.
                Assert.False(Directory.Exists(Path.Combine(rallevel, "Game", "Old")));
                Assert.True(_Verify(rallevel).DidPass);
            }
        }

        [Fact]
        public void RepairRollsBackWhenADownloadFails()
        {
            using (var web = new WebStandIn())
            {
                var rallevel = _DamagedBuild(web);
                var corrupted = _Verify(rallevel).CorruptedFileList;
                // Deleting the served dll makes its download fail partway through the repair.
                File.Delete(Path.Combine(web.Root, "updates.game-builds.example", "build", "bin32", "rallevel.dll"));
                var repairer = new BuildRepairer(corrupted);
                _Run(repairer);
                // After the failed download, the earlier repair steps are undone: Objects.pak is
                // still corrupted, extra.txt is back, and no .tmp or .bak file is left anywhere in
                // the folder.
                Assert.Equal(AsyncOperationStatus.ThrewException, repairer.Status);
                Assert.Equal("corrupted", File.ReadAllText(Path.Combine(rallevel, "Game", "Objects.pak")));
                Assert.True(File.Exists(Path.Combine(rallevel, "extra.txt")));
                Assert.Empty(Directory.GetFiles(rallevel, "*.tmp", SearchOption.AllDirectories).Concat(Directory.GetFiles(rallevel, "*.bak", SearchOption.AllDirectories)));
            }
        }

        [Fact]
        public void RepairDialogFromAVerifiedListRepairsTheBuild()
        {
            using (var web = new WebStandIn())
            {
                var rallevel = _DamagedBuild(web);
                using (var dialog = new RepairDialog(_Verify(rallevel).CorruptedFileList))
                using (var dismissMessage = new Timer { Interval = 2000, Enabled = true })
                {
                    // Every two seconds the timer closes each open form except the dialog, so a
                    // message box shown after the repair cannot block it.
                    dismissMessage.Tick += (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToArray()) form.Close(); };
                    dialog.Show();
                    ((Button)typeof(RepairDialog).GetField("c_btnRepair", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
                    // The test treats the dialog hiding itself as the end of the repair.
                    Assert.True(Scratch.WaitFor(() => !dialog.Visible, 30));
                }
                Assert.Equal("objects", File.ReadAllText(Path.Combine(rallevel, "Game", "Objects.pak")));
            }
        }

        [Fact]
        public void RepairCancelledBeforeAnyDownloadInstallsNothing()
        {
            var rallevel = Scratch.Game();
            Scratch.StartLauncherIn(rallevel);
            // The file to install is not served, and this test has no web object, so the Cancelled
            // status shows that no download was tried.
            var repairer = new BuildRepairer(new[] { new CorruptedFileInfo(Path.Combine(rallevel, "Game", "missing.pak"), CorruptedFileAction.Install) });
            repairer.Start();
            // Cancel is issued while paused, and Resume lets the operation reach the cancellation.
            repairer.Pause();
            repairer.Cancel();
            repairer.Resume();
            Assert.True(Scratch.WaitFor(() => repairer.IsFinished, 30));
            Assert.Equal(AsyncOperationStatus.Cancelled, repairer.Status);
        }

        [Fact]
        public void VerifyGoesOnAfterARetriedFileAccessError()
        {
            using (var web = new WebStandIn())
            {
                var rallevel = _DamagedBuild(web);
                // Opening Sounds.pak with FileShare.None makes the verifier's read fail with a
                // file access error.
                var locked = new FileStream(Path.Combine(rallevel, "Game", "Sounds.pak"), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                var verifier = new BuildVerifier(rallevel, "1.0.0");
                bool retried = false;
                // The handler releases the lock and answers Retry, so the second attempt reads the
                // file and verification completes.
                verifier.FileAccessError += (s, e) => { locked.Dispose(); retried = true; e.SendFeedback(FileAccessErrorAction.Retry); };
                _Run(verifier);
                Assert.True(retried);
                Assert.Equal(AsyncOperationStatus.Completed, verifier.Status);
            }
        }

        [Fact]
        public void VerifyFailsOnAnotherVersionOrNoList()
        {
            using (var web = new WebStandIn())
            {
                var rallevel = _DamagedBuild(web, "2.0.0");
                // A hash list for program version 2.0.0 does not match the verifier's 1.0.0, so
                // verification throws.
                Assert.Equal(AsyncOperationStatus.ThrewException, _Verify(rallevel).Status);
                // With version "N/A", the same list no longer makes verification throw.
                Assert.Equal(AsyncOperationStatus.Completed, _Verify(rallevel, "N/A").Status);
                // With the hash list file removed from web.Root, verification throws.
                File.Delete(Path.Combine(web.Root, "updates.gamemod.example", "filehashlist.xml"));
                Assert.Equal(AsyncOperationStatus.ThrewException, _Verify(rallevel).Status);
            }
        }
    }
}
