using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The programs keep their state in static classes, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALLEVEL.Tests
{
    /// <summary>
    /// Scratch folders, and a scratch HOME (the programs' Documents folder) for the whole run.
    /// </summary>
    internal static class Scratch
    {
        public static readonly string Home = NewFolder();
        public static readonly string RepoRoot;

        static Scratch()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "RALLEVEL.slnx"))) dir = dir.Parent;
            RepoRoot = dir.FullName;
        }

        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "rallevel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static string Write(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Pumps the Windows Forms messages (the programs' timers) until the condition holds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Builds the game's stand-in (stubs/game/standin.c) as the executable on the path.
        /// </summary>
        public static void StandIn(string exePath)
        {
            Process.Start(new ProcessStartInfo("gcc", string.Format("-o \"{0}\" \"{1}\"", exePath, Path.Combine(RepoRoot, "stubs", "game", "standin.c"))) { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Waits for the stand-in on the path to record how it was started, and returns the record.
        /// </summary>
        public static string StandInLog(string exePath)
        {
            var log = exePath + ".log";
            Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"), 10));
            return File.ReadAllText(log);
        }

        /// <summary>
        /// Runs the launcher's static set-up again from the folder, as the launcher does at its
        /// start there, and takes the folder as the RALLEVEL build.
        /// </summary>
        public static void StartLauncherIn(string rallevel)
        {
            Environment.CurrentDirectory = rallevel;
            foreach (var type in new[] { typeof(Launcher.Launcher), typeof(Launcher.ServerLevelrotation), typeof(Launcher.RallevelServerConfig) })
                type.TypeInitializer.Invoke(null, null);
            typeof(Launcher.Launcher).GetProperty("RallevelRootFolder").SetValue(null, rallevel, null);
        }

        /// <summary>
        /// Lays out a stand-in game: Bin32/Crysis.exe and Mods/RALLEVEL with bin32/rallevel.dll and
        /// info.xml; returns the RALLEVEL folder.
        /// </summary>
        public static string Game(string version = "1.0.0")
        {
            var root = NewFolder();
            Write(Path.Combine(root, "Bin32", "Crysis.exe"), "exe");
            var rallevel = Path.Combine(root, "Mods", "RALLEVEL");
            Write(Path.Combine(rallevel, "bin32", "rallevel.dll"), "dll " + version);
            Write(Path.Combine(rallevel, "info.xml"), "<RALLEVEL Version=\"" + version + "\"/>");
            return rallevel;
        }
    }

    /// <summary>
    /// The web stand-in (stubs/web/server.py) on a free port, set as every web request's proxy.
    /// </summary>
    internal sealed class WebStandIn : IDisposable
    {
        private readonly Process process;
        public string Root { get; private set; }
        public string Posts { get; private set; }
        public int Port { get; private set; }

        public WebStandIn()
        {
            Root = Scratch.NewFolder();
            Posts = Path.Combine(Root, "..", Path.GetFileName(Root) + "-posts");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" \"{2}\" {3}",
                Path.Combine(Scratch.RepoRoot, "stubs", "web", "server.py"), Root, Posts, Port)) { UseShellExecute = false });
            Assert.True(Scratch.WaitFor(() => { try { using (new TcpClient("127.0.0.1", Port)) return true; } catch (SocketException) { return false; } }, 10));
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
        }

        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        public string Serve(string url, byte[] content)
        {
            var uri = new Uri(url);
            var path = Path.Combine(new[] { Root, uri.Host }.Concat(uri.AbsolutePath.Split('/')).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        public string Serve(string url, string content)
        {
            return Serve(url, System.Text.Encoding.UTF8.GetBytes(content));
        }

        public string[] ReceivedPosts()
        {
            return Directory.Exists(Posts) ? Directory.GetFiles(Posts).OrderBy(f => f).Select(File.ReadAllText).ToArray() : new string[0];
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = null;
            if (!process.HasExited) process.Kill();
        }
    }
}
