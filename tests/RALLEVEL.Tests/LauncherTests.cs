/*
 * Tests the static Launcher and the launcher's Settings against game folders made by Scratch.Game.
 * Scratch.StartLauncherIn points the launcher at such a folder before each check. Covered are
 * install detection, version detection from support file names, launching the game, profile backup
 * and restore, and the settings file with its update-check throttle. Settings.Instance is shared,
 * so the settings test deletes the file at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RALLEVEL.Launcher;
using Xunit;

namespace RALLEVEL.Tests
{
    using Launcher = RALLEVEL.Launcher.Launcher;

    public class LauncherTests
    {
        [Fact]
        public void LauncherDetectsTheStandInInstall()
        {
            var rallevel = Scratch.Game();
            // The game root is two folders above the mod folder; the marker files below are placed
            // there.
            var root = Path.Combine(rallevel, "..", "..");
            // The Bin64 executable enables 64-bit support, the dedicated server under Bin32 sets
            // the edition flag, and the Patch 2.1 notes give version 1.2.1, which together read
            // "1.2.1 WARS".
            Scratch.Write(Path.Combine(root, "Bin64", "Crysis.exe"), "exe");
            Scratch.Write(Path.Combine(root, "Bin32", "CrysisWarsDedicatedServer.exe"), "exe");
            Scratch.Write(Path.Combine(root, "Support", "Patch 2.1.txt"), "notes");
            Scratch.StartLauncherIn(rallevel);
            Launcher.Initialize();
            Assert.True(Launcher.IsLauncherInPlace);
            Assert.True(Launcher.Is64BitSupported);
            Assert.True(Launcher.IsCrysisWars);
            Assert.Equal("1.2.1 WARS", Launcher.CrysisVersion);

            // Without bin32/rallevel.dll the mod folder no longer counts as the launcher's place,
            // so Initialize must throw.
            File.Delete(Path.Combine(rallevel, "bin32", "rallevel.dll"));
            Scratch.StartLauncherIn(rallevel);
            Assert.Throws<LauncherOutOfPlaceException>(() => Launcher.Initialize());
        }

        [Fact]
        public void LaunchRallevelStartsTheGameWithTheModArguments()
        {
            var rallevel = Scratch.Game();
            var bin32 = Path.GetFullPath(Path.Combine(rallevel, "..", "..", "Bin32"));
            var game = Path.Combine(bin32, "Crysis.exe");
            Scratch.StandIn(game);
            Scratch.StartLauncherIn(rallevel);
            // The timer closes every open form after five seconds, so an error dialog cannot keep
            // LaunchRallevel waiting.
            using (var dismissError = new Timer { Interval = 5000, Enabled = true })
            {
                dismissError.Tick += (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().ToArray()) form.Close(); };
                Launcher.LaunchRallevel(true, true);
            }
            // The program at the game path records its path, working directory and arguments: it
            // must run from Bin32 with the mod and dx9 arguments.
            Assert.Equal("path=" + game + "\ncwd=" + bin32 + "\nargs=-mod RALLEVEL -dx9\n", Scratch.StandInLog(game));
        }

        [Fact]
        public void CrysisVersionIsDetectedMostSpecificFirst()
        {
            // In each case the first file name must win over the second. For example, "Patch 2.1
            // notes" beats "Patch 2 notes" and gives 1.2.1, and a plain Readme gives 1.0.0.
            var cases = new[] { new[] { "Patch 2.1 notes", "Patch 2 notes", "1.2.1" }, new[] { "Patch 2 notes", "Patch 1", "1.2.0" },
                new[] { "Patch 1", "Readme", "1.1.0" }, new[] { "Readme_patch1.5.0", "Readme", "1.5.0" }, new[] { "Readme", "Notes", "1.0.0" } };
            foreach (var files in cases)
            {
                var rallevel = Scratch.Game();
                Scratch.Write(Path.Combine(rallevel, "..", "..", "Support", files[0] + ".txt"), "");
                Scratch.Write(Path.Combine(rallevel, "..", "..", "Support", files[1] + ".txt"), "");
                Scratch.StartLauncherIn(rallevel);
                Assert.Equal(files[2], Launcher.CrysisVersion);
            }
            // A folder with no support files gives "N/A", and without a Bin64 executable 64-bit
            // support is off.
            Scratch.StartLauncherIn(Scratch.Game());
            Assert.Equal("N/A", Launcher.CrysisVersion);
            Assert.False(Launcher.Is64BitSupported);
        }

        [Fact]
        public void ProfilesBackupAndRestore()
        {
            Scratch.StartLauncherIn(Scratch.Game());
            var profile = Scratch.Write(Path.Combine(Launcher.ProfilesFolder, "player", "profile.xml"), "saved");
            Scratch.Write(Path.Combine(Launcher.ProfilesFolder, "current.xml"), "player");
            Launcher.BackupProfiles();
            Assert.True(Launcher.DoesProfilesBackupExist);
            Assert.NotNull(Launcher.LastProfilesBackupDate);

            File.WriteAllText(profile, "lost");
            // Restore must bring back the content saved by the backup, overwriting "lost".
            Launcher.RestoreProfiles();
            Assert.Equal("saved", File.ReadAllText(profile));

            Directory.Delete(Launcher.ProfilesFolder, true);
            // Once the profiles folder is gone, a restore must fail with LauncherException.
            Assert.Throws<LauncherException>(() => Launcher.RestoreProfiles());
        }

        [Fact]
        public void SettingsFileRoundTripAndUpdateCheckThrottle()
        {
            File.Delete(Settings.SettingsFilePath);
            // With no settings file, Load returns defaults, and in those defaults
            // Use64BitExecutable is on.
            Assert.True(Settings.Load().Use64BitExecutable);
            Settings.Instance.ForceDx9 = true;
            Settings.Instance.AutoCheckForUpdates = false;
            Settings.Instance.Save();
            Assert.True(Settings.Load().ForceDx9);

            // The private update check is called through reflection. With the last check 11 hours
            // ago, it leaves LastCheckForUpdate as it is. With 13 hours ago, it runs and moves the
            // time to now.
            var check = typeof(MainForm).GetMethod("_ExecuteCheckForUpdates", BindingFlags.NonPublic | BindingFlags.Static);
            var recent = DateTime.Now.AddHours(-11);
            Settings.Instance.LastCheckForUpdate = recent;
            check.Invoke(null, null);
            Assert.Equal(recent, Settings.Instance.LastCheckForUpdate);
            Settings.Instance.LastCheckForUpdate = DateTime.Now.AddHours(-13);
            check.Invoke(null, null);
            // Being later than recent plus 10 hours means the time was set to within about an hour
            // of now.
            Assert.True(Settings.Instance.LastCheckForUpdate > recent.AddHours(10));

            File.WriteAllText(Settings.SettingsFilePath, "<Settings><broken");
            // Broken XML makes Load throw instead of falling back to defaults.
            Assert.ThrowsAny<Exception>(() => Settings.Load());
            File.Delete(Settings.SettingsFilePath);
        }
    }
}
