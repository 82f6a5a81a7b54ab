using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ixvizo;
using Ixvizo.IO;
using Ixvizo.Threading;
using Xunit;

namespace RALLEVEL.Tests
{
    public class IxvizoTests
    {
        [Fact]
        public void SettingsRoundTripAndUnknownSetting()
        {
            var path = Path.Combine(Scratch.NewFolder(), "Settings.config");
            var settings = Settings.Create(path, new Version(2, 1));
            settings.Add("Volume", 7);
            settings.Add("Name", "player");
            settings.Set("Volume", 9);
            settings.Save();

            var loaded = Settings.Load(path);
            Assert.Equal(new Version(2, 1), loaded.FileVersion);
            Assert.Equal(9, loaded.Get<int>("Volume"));
            Assert.Equal("player", loaded.Get<string>("Name"));
            Assert.Equal("Missing", Assert.Throws<UnknownSettingsException>(() => loaded.Get<int>("Missing")).ItemName);

            File.WriteAllText(path, "<Settings><Setting Name=\"x\">1</Setting></Settings>");
            Assert.Throws<SettingsException>(() => Settings.Load(path));
        }

        [Fact]
        public void FileTransactionCommitKeepsAndRollbackRestores()
        {
            var dir = Scratch.NewFolder();
            var source = Scratch.Write(Path.Combine(dir, "source.txt"), "new");
            var target = Scratch.Write(Path.Combine(dir, "target.txt"), "old");
            var moved = Scratch.Write(Path.Combine(dir, "moved.txt"), "moved");
            var deleted = Scratch.Write(Path.Combine(dir, "deleted.txt"), "deleted");

            var rollback = new FileTransaction();
            rollback.CopyFile(source, target, true);
            rollback.MoveFile(moved, Path.Combine(dir, "sub-moved.txt"));
            rollback.DeleteFile(deleted);
            rollback.CreatePath(Path.Combine(dir, "a", "b"));
            Assert.Equal("new", File.ReadAllText(target));
            rollback.Rollback();
            Assert.Equal("old", File.ReadAllText(target));
            Assert.True(File.Exists(moved) && File.Exists(deleted));
            Assert.False(Directory.Exists(Path.Combine(dir, "a")));

            var commit = new FileTransaction();
            commit.CopyFile(source, target, true);
            commit.DeleteFile(deleted);
            commit.Commit();
            Assert.Equal("new", File.ReadAllText(target));
            Assert.Equal(new[] { "moved.txt", "source.txt", "target.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Throws<InvalidOperationException>(() => commit.Rollback());
        }

        [Fact]
        public void FileTransactionFailedStepRollsBackAndRaisesError()
        {
            var dir = Scratch.NewFolder();
            var target = Scratch.Write(Path.Combine(dir, "target.txt"), "old");
            var transaction = new FileTransaction();
            Exception error = null;
            transaction.Error += (s, e) => error = e.Exception;
            transaction.CopyFile(Scratch.Write(Path.Combine(dir, "source.txt"), "new"), target, true);
            transaction.MoveFile(Path.Combine(dir, "missing.txt"), Path.Combine(dir, "x.txt"));
            Assert.IsType<FileNotFoundException>(error);
            Assert.Equal("old", File.ReadAllText(target));
        }

        [Fact]
        public void LogWritesEveryLevelThroughFileLogTarget()
        {
            var path = Path.Combine(Scratch.NewFolder(), "test.log");
            var target = new FileLogTarget(path, 1000);
            Log.Enable(target);
            Log.Trace("trace {0}", 1);
            Log.Warn("no {arguments}");
            Log.LogException(new InvalidOperationException("boom"));
            Log.Targets.Remove(target);
            target.Dispose();

            var lines = File.ReadAllLines(path);
            Assert.Equal("<Trace> trace 1", lines[0]);
            Assert.Equal("<Warning> no {arguments}", lines[1]);
            Assert.StartsWith("<Error> System.InvalidOperationException: boom", lines[2]);
        }

        [Fact]
        public void ErrorReportPostsItsDataAndRaisesSentOrError()
        {
            using (var web = new WebStandIn())
            {
                var report = new ErrorReport(web.Url + "?c=report", new InvalidOperationException("crashed"));
                report.Data.Add("reportedBy", "player");
                string response = null;
                report.Sent += (s, e) => response = e.ResponseText;
                report.SendReport();

                Assert.Equal("OK", response);
                var post = web.ReceivedPosts().Single();
                Assert.Contains("name=\"reportedBy\";\r\n\r\nplayer", post);
                Assert.Contains("System.InvalidOperationException: crashed", post);
            }

            var unreachable = new ErrorReport("http://127.0.0.1:9/", "comment");
            Exception error = null;
            unreachable.Error += (s, e) => error = e.GetException();
            unreachable.SendReport();
            Assert.IsType<System.Net.WebException>(error);
        }

        [Fact]
        public void LazyRaisesValueAvailableOrProviderError()
        {
            var lazy = new Ixvizo.Lazy<string>(state => (string)state + "!", "value");
            string available = null;
            lazy.ValueAvailable += (s, e) => available = e.Value;
            Assert.Equal("value!", lazy.Value);
            Assert.Equal("value!", available);

            var failing = new Ixvizo.Lazy<string>(state => { throw new IOException("unreachable"); }, null);
            Exception error = null;
            failing.ProviderError += (s, e) => error = e.Exception;
            Assert.False(failing.TryEvaluate());
            Assert.IsType<IOException>(error);
        }

        [Fact]
        public void BlockingQueueEndsAfterSignalFinishedOnceDrained()
        {
            var queue = new BlockingQueue<int>();
            queue.Enqueue(1);
            var producer = new Thread(() => { Thread.Sleep(100); queue.Enqueue(2); queue.SignalFinished(); });
            producer.Start();
            Assert.Equal(new[] { 1, 2 }, queue.ToArray());
            producer.Join();
        }
    }
}
