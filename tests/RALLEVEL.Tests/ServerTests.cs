/*
 * Tests the dedicated-server side of the launcher: the level rotation file, the level rotation
 * editor and server config dialogs, the server config parser, and starting the dedicated server.
 * Dialogs are driven through their private controls and handlers, which _Control and reflection
 * reach by field or method name. Each test points the launcher at a fresh game folder with
 * Scratch.StartLauncherIn, so ServerLevelrotation.FilePath and RallevelServerConfig.ConfigFilePath
 * belong to that folder.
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

    public class ServerTests
    {
        [Fact]
        public void LevelRotationSavesAndLoads()
        {
            Scratch.StartLauncherIn(Scratch.Game());
            var rotation = ServerLevelrotation.Initialize();
            // A fresh game folder has no rotation file, so Initialize gives an empty level list.
            Assert.Empty(rotation.Levels);
            rotation.Levels.Add(new ServerLevel("Multiplayer/SA/SA_Canyon", "Solaris Arena") { TimeLimit = 45, PPIncomeScale = 1.5f });
            rotation.Levels.Add(new ServerLevel("Multiplayer/ToS/ToS_Harbor", "Test Of Strength") { ForceSideSpecificVehicles = true, PPIncomeScale = -0.5f });
            rotation.Randomize = true;
            rotation.Save();

            var loaded = ServerLevelrotation.Initialize();
            Assert.True(loaded.Randomize);
            Assert.Equal(new[] { "Multiplayer/SA/SA_Canyon", "Multiplayer/ToS/ToS_Harbor" }, loaded.Levels.Select(l => l.MapName));
            Assert.Equal(45, loaded.Levels[0].TimeLimit);
            Assert.Equal(1.5f, loaded.Levels[0].PPIncomeScale);
            Assert.True(loaded.Levels[1].ForceSideSpecificVehicles);
            // A negative PPIncomeScale must also survive the save and load.
            Assert.Equal(-0.5f, loaded.Levels[1].PPIncomeScale);
        }

        [Fact]
        public void LevelRotationFileRules()
        {
            Scratch.StartLauncherIn(Scratch.Game());
            // SA_A has no gameRules, the second level has no name, and SA_C has a time limit that
            // is not a number. All three are dropped, while SA_B's unparsable "bad" setting is
            // ignored and does not drop it.
            File.WriteAllText(ServerLevelrotation.FilePath, "<levelRotation randomize=\"0\"><level name=\"Multiplayer/SA/SA_A\"/>"
                + "<level gameRules=\"SolarisArena\"/><level name=\"Multiplayer/SA/SA_B\" gameRules=\"SolarisArena\"><setting setting=\"g_timelimit 30\"/>"
                + "<setting setting=\"bad\"/></level><level name=\"Multiplayer/SA/SA_C\" gameRules=\"SolarisArena\"><setting setting=\"g_timelimit x\"/></level></levelRotation>");
            var level = ServerLevelrotation.Initialize().Levels.Single();
            Assert.Equal("Multiplayer/SA/SA_B", level.MapName);
            Assert.Equal(30, level.TimeLimit);

            // Two g_timelimit settings on one level make Initialize throw ArgumentException.
            File.WriteAllText(ServerLevelrotation.FilePath, "<levelRotation><level name=\"Multiplayer/SA/SA_A\" gameRules=\"SolarisArena\">"
                + "<setting setting=\"g_timelimit 1\"/><setting setting=\"g_timelimit 2\"/></level></levelRotation>");
            Assert.Throws<ArgumentException>(() => ServerLevelrotation.Initialize());
        }

        private static T _Control<T>(Form form, string name)
        {
            // Reads a private field of the form by name, cast to the control type the caller
            // expects.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void LevelRotationEditorKeepsALimitThatIsNotANumber()
        {
            var rallevel = Scratch.Game();
            // A level.pak is placed for the map that the saved rotation uses.
            Scratch.Write(Path.Combine(rallevel, "Game", "Levels", "Multiplayer", "SA", "SA_Canyon", "level.pak"), "");
            Scratch.StartLauncherIn(rallevel);
            var rotation = ServerLevelrotation.Initialize();
            rotation.Levels.Add(new ServerLevel("Multiplayer/SA/SA_Canyon", "Solaris Arena") { TimeLimit = 45 });
            rotation.Save();
            using (var dialog = new LevelrotationEditorDialog())
            {
                dialog.Show();
                var current = _Control<ListView>(dialog, "c_lvCurrentLevels");
                Assert.True(Scratch.WaitFor(() => current.Items.Count == 1, 10));
                current.Items[0].Selected = true;
                _Control<TextBox>(dialog, "c_tbLevelTimeLimit").Text = "45x";
                // Leave is called directly because the test moves no focus. An entry of "45x" is
                // not a number, so the saved time limit must stay 45.
                typeof(LevelrotationEditorDialog).GetMethod("c_tbLevelTimeLimit_Leave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                _Control<Button>(dialog, "c_btnSave").PerformClick();
            }
            Assert.Equal(45, ServerLevelrotation.Initialize().Levels.Single().TimeLimit);
        }

        [Fact]
        public void ServerConfigDialogSavesTheConfiguration()
        {
            Scratch.StartLauncherIn(Scratch.Game());
            using (var dialog = new ServerConfigDialog())
            {
                dialog.Show();
                // The test waits until the dialog has filled in the target file box, which shows
                // the configuration has been loaded.
                Scratch.WaitFor(() => _Control<TextBox>(dialog, "c_tbTargetFile").Text != "", 10);
                // A new configuration starts with server port 64087.
                Assert.Equal(64087, _Control<NumericUpDown>(dialog, "c_nudServerPort").Value);
                _Control<TextBox>(dialog, "c_tbServerName").Text = "My \"Server\"";
                _Control<NumericUpDown>(dialog, "c_nudMaxPlayers").Value = 16;
                _Control<CheckBox>(dialog, "c_cbAutoTeamBalance").Checked = false;
                _Control<CheckBox>(dialog, "c_cbDoAutoLoadLevel").Checked = false;
                _Control<NumericUpDown>(dialog, "c_nudHttpPort").Value = 8080;
                _Control<Button>(dialog, "c_btnSave").PerformClick();
            }

            var lines = File.ReadAllLines(RallevelServerConfig.ConfigFilePath);
            // Booleans are written as 0 or 1, the HTTP server line keeps its "port:" form, and no
            // g_nextlevel line is written once auto load is turned off.
            Assert.Contains("sv_maxplayers=16", lines);
            Assert.Contains("g_autoteambalance=0", lines);
            Assert.Contains("http_startserver port:8080", lines);
            Assert.DoesNotContain("g_nextlevel", lines);
            var config = RallevelServerConfig.Initialize();
            // A server name containing quotes comes back unchanged.
            Assert.Equal("My \"Server\"", config.ServerName);
            Assert.Equal(16, config.MaxPlayers);
            Assert.False(config.AutoTeamBalance);
            // TeamkillPunish was not touched in the dialog and must still be on.
            Assert.True(config.TeamkillPunish);
        }

        [Fact]
        public void ServerConfigParserRules()
        {
            // Each line shows a parser rule. Lines starting with ";" and blank lines are skipped.
            // A key may end at "=", at ":" or at a space, and only the first "=" splits, so the
            // quoted "A = B" survives.
            var path = Scratch.Write(Path.Combine(Scratch.NewFolder(), "server.cfg"), string.Join("\n",
                "; comment=1", "", "http_startserver port:8080", "http_password secret", "net_pb_sv_enable false", "sv_servername=\"A = B\"",
                "g_tk_punish=1", "sv_ranked=0", "sv_port=1", "g_nextlevel", "log_verbosity:2"));
            var config = ServerConfig.Load(path);
            Assert.Equal(8080, config["http_startserver port"]);
            Assert.Equal("secret", config["http_password"]);
            Assert.Equal(false, config["net_pb_sv_enable"]);
            Assert.Equal("A = B", config["sv_servername"]);
            // The types depend on the key, not on the text: "1" becomes true for g_tk_punish but
            // the number 1 for sv_port.
            Assert.Equal(true, config["g_tk_punish"]);
            Assert.Equal(false, config["sv_ranked"]);
            Assert.Equal(1, config["sv_port"]);
            Assert.Equal(2, config["log_verbosity"]);
            Assert.True(config.ContainsKey("g_nextlevel"));
            // 11 lines minus the comment and the blank line leave 9 entries, one of them the bare
            // key g_nextlevel.
            Assert.Equal(9, config.Count);

            config.Save();
            // Both sides are sorted by key, because the comparison checks only the entries and not
            // their order in the file.
            Assert.Equal(config.OrderBy(o => o.Key), ServerConfig.Load(path).OrderBy(o => o.Key));

            File.WriteAllText(path, "sv_port=abc");
            // A value that cannot be parsed for its key raises FormatException, and the message
            // quotes the offending text.
            Assert.Contains("'abc'", Assert.Throws<FormatException>(() => ServerConfig.Load(path)).Message);
        }

        [Fact]
        public void LaunchServerStartsTheDedicatedServerWithTheConfiguration()
        {
            var rallevel = Scratch.Game();
            var server = Path.Combine(rallevel, "..", "..", "Bin32", "CrysisDedicatedServer.exe");
            Scratch.StandIn(server);
            Scratch.StartLauncherIn(rallevel);
            Launcher.LaunchServer(true, Path.Combine(rallevel, "server.cfg"));
            // The dedicated server gets the mod folder as its root, and the config is named by
            // file name only after +exec.
            Assert.Contains("args=-root " + rallevel + " -mod RALLEVEL +exec server.cfg", Scratch.StandInLog(server));
        }
    }
}
