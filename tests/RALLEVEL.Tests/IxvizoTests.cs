/*
 * Tests the Ixvizo helper library one feature per test: settings files, file transactions, the XML
 * formatter, file logging, error report posts, the pooled web client, lazy values, async
 * operations, delayed actions and the blocking queue. Each test makes its own files in a fresh
 * folder from Scratch.NewFolder, so no test depends on another's files. Network tests run against
 * a WebStandIn that is disposed at the end of its using block. Log is static, so the logging test
 * removes its target again before it finishes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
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
            // The version given to Create is the one the reloaded file must report as FileVersion.
            var settings = Settings.Create(path, new Version(2, 1));
            settings.Add("Volume", 7);
            settings.Add("Name", "player");
            // Set replaces the value added just before, so the reloaded file must hold 9, not 7.
            settings.Set("Volume", 9);
            settings.Save();

            var loaded = Settings.Load(path);
            Assert.Equal(new Version(2, 1), loaded.FileVersion);
            Assert.Equal(9, loaded.Get<int>("Volume"));
            Assert.Equal("player", loaded.Get<string>("Name"));
            // Reading a name that was never added raises UnknownSettingsException, and the
            // exception carries the requested name in ItemName.
            Assert.Equal("Missing", Assert.Throws<UnknownSettingsException>(() => loaded.Get<int>("Missing")).ItemName);

            // A hand-written file in a shape Load does not accept must make Load throw
            // SettingsException rather than return settings.
            File.WriteAllText(path, "<Settings><Setting Name=\"x\">1</Setting></Settings>");
            Assert.Throws<SettingsException>(() => Settings.Load(path));

            // Values other than plain primitives read back through their type.
            var typed = Settings.Create(Path.Combine(Scratch.NewFolder(), "Settings.config"), new Version(1, 0));
            // These values are read back from the same instance without a save, so only Get's
            // conversion of an enum and a TimeSpan to the requested type is checked.
            typed.Add("Day", DayOfWeek.Friday);
            typed.Add("Wait", TimeSpan.FromMinutes(90));
            Assert.Equal(DayOfWeek.Friday, typed.Get<DayOfWeek>("Day"));
            Assert.Equal(TimeSpan.FromMinutes(90), typed.Get<TimeSpan>("Wait"));
        }

        [Fact]
        public void FileTransactionCommitKeepsAndRollbackRestores()
        {
            var dir = Scratch.NewFolder();
            var source = Scratch.Write(Path.Combine(dir, "source.txt"), "new");
            var target = Scratch.Write(Path.Combine(dir, "target.txt"), "old");
            var moved = Scratch.Write(Path.Combine(dir, "moved.txt"), "moved");
            var deleted = Scratch.Write(Path.Combine(dir, "deleted.txt"), "deleted");

            // Rollback must undo all four steps: target goes back to "old", the moved and deleted
            // files reappear under their old names, and the created path a/b is removed along with
            // its parent a.
            var rollback = new FileTransaction();
            rollback.CopyFile(source, target, true);
            rollback.MoveFile(moved, Path.Combine(dir, "sub-moved.txt"));
            rollback.DeleteFile(deleted);
            rollback.CreatePath(Path.Combine(dir, "a", "b"));
            // The copy is already on disk before Rollback or Commit, so each step takes effect
            // when it is called.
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
            // The sorted listing must be exactly these three names: deleted.txt is gone, and no
            // backup or temporary file from the copy or the delete is left behind.
            Assert.Equal(new[] { "moved.txt", "source.txt", "target.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
            // A committed transaction can no longer be rolled back.
            Assert.Throws<InvalidOperationException>(() => commit.Rollback());
        }

        [Fact]
        public void FileTransactionFailedStepRollsBackAndRaisesError()
        {
            var dir = Scratch.NewFolder();
            var target = Scratch.Write(Path.Combine(dir, "target.txt"), "old");
            var transaction = new PersistentFileTransaction();
            var errors = new System.Collections.Generic.List<Exception>();
            // Every Error is collected here so the test can count failures across all later steps.
            transaction.Error += (s, e) => errors.Add(e.Exception);
            transaction.CopyFile(Scratch.Write(Path.Combine(dir, "source.txt"), "new"), target, true);
            // Moving a file that does not exist returns false, raises Error once with a
            // FileNotFoundException and undoes the earlier copy, so target still reads "old".
            Assert.False(transaction.MoveFile(Path.Combine(dir, "missing.txt"), Path.Combine(dir, "x.txt")));
            Assert.IsType<FileNotFoundException>(errors.Single());
            Assert.Equal("old", File.ReadAllText(target));

            // A failed copy or delete leaves nothing behind for a later rollback or commit.
            transaction.CopyFile(Path.Combine(dir, "missing.txt"), target, true);
            // A file already named kept.txt.bak makes the following delete fail. This is the third
            // error, and that file must survive the later Rollback and Commit untouched.
            var backupInTheWay = Scratch.Write(Path.Combine(dir, "kept.txt.bak"), "unrelated");
            transaction.DeleteFile(Scratch.Write(Path.Combine(dir, "kept.txt"), "kept"));
            // After the failures, Rollback and then Commit both run without throwing and without
            // adding to the three errors.
            transaction.Rollback();
            transaction.Commit();
            Assert.Equal("old", File.ReadAllText(target));
            Assert.Equal("unrelated", File.ReadAllText(backupInTheWay));
            Assert.Equal(3, errors.Count);

            // Undo steps run last to first, so a copied file that was then moved is gone again.
            var undo = new FileTransaction();
            undo.Error += (s, e) => errors.Add(e.Exception);
            undo.CopyFile(target, Path.Combine(dir, "copy.txt"), false);
            undo.MoveFile(Path.Combine(dir, "copy.txt"), Path.Combine(dir, "moved.txt"));
            // Rollback undoes the move first, putting moved.txt back as copy.txt, and then undoes
            // the copy by removing copy.txt. Because the error count stays at 3, neither undo step
            // failed.
            undo.Rollback();
            Assert.False(File.Exists(Path.Combine(dir, "copy.txt")) || File.Exists(Path.Combine(dir, "moved.txt")));
            Assert.Equal(3, errors.Count);
        }

        /// <summary>
        /// Graph for the formatter test: a string that stays null, a Guid and a dictionary.
        /// </summary>
        public class Graph
        {
            public string Name { get; set; }
            public string Missing { get; set; }
            public Guid Id { get; set; }
            public System.Collections.Generic.Dictionary<string, int> Counts { get; set; }
        }

        [Fact]
        public void XmlFormatterRoundTripsNullsGuidsAndDictionaries()
        {
            var graph = new Graph { Name = "n", Id = Guid.NewGuid(), Counts = new System.Collections.Generic.Dictionary<string, int> { { "a", 1 }, { "b", 2 } } };
            var stream = new MemoryStream();
            var formatter = new Ixvizo.Serialization.Xml.XmlFormatter<Graph>();
            formatter.Serialize(stream, graph);
            // The stream has to be rewound before Deserialize can read what Serialize wrote.
            stream.Position = 0;
            var loaded = (Graph)formatter.Deserialize(stream);
            Assert.Equal("n", loaded.Name);
            // Missing was never set, so it must come back null.
            Assert.Null(loaded.Missing);
            Assert.Equal(graph.Id, loaded.Id);
            Assert.Equal(graph.Counts, loaded.Counts);
        }

        [Fact]
        public void LogWritesEveryLevelThroughFileLogTarget()
        {
            var path = Path.Combine(Scratch.NewFolder(), "test.log");
            var target = new FileLogTarget(path, 1000);
            // The target is enabled here and detached again before the file is read, so later log
            // calls from other tests never reach the disposed target.
            Log.Enable(target);
            Log.Trace("trace {0}", 1);
            Log.Warn("no {arguments}");
            Log.LogException(new InvalidOperationException("boom"));
            Log.Targets.Remove(target);
            target.Dispose();

            var lines = File.ReadAllLines(path);
            // Each line starts with the level in angle brackets. Arguments are formatted into the
            // message, a message without arguments keeps its braces as written, and an exception
            // is logged at Error level with its type and message.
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
                // Sent hands over the response body, which the test expects to be "OK".
                report.Sent += (s, e) => response = e.ResponseText;
                report.SendReport();

                Assert.Equal("OK", response);
                var post = web.ReceivedPosts().Single();
                // The post is multipart form data: each Data entry is a named part whose value
                // follows a blank line.
                Assert.Contains("name=\"reportedBy\";\r\n\r\nplayer", post);
                Assert.Contains("System.InvalidOperationException: crashed", post);
                // The body must end with the closing boundary: CRLF, two dashes, a boundary made
                // of dashes then lowercase hex digits, two more dashes, then CRLF.
                Assert.Matches("\r\n--(-+[0-9a-f]+)--\r\n$", post);
            }

            // Nothing is expected to answer on port 9 at the loopback address, so SendReport must
            // report the failure through Error as a WebException.
            var unreachable = new ErrorReport("http://127.0.0.1:9/", "comment");
            Exception error = null;
            unreachable.Error += (s, e) => error = e.GetException();
            unreachable.SendReport();
            Assert.IsType<System.Net.WebException>(error);
        }

        /// <summary>
        /// Exposes the protected GetWebClient so the test can take clients from the pool directly.
        /// </summary>
        private sealed class ClientPool : Ixvizo.Net.ParallelWebClient
        {
            public ClientPool(Func<WebClient> factory) : base(factory) { }
            public WebClient Take() { return GetWebClient(); }
        }

        [Fact]
        public void ParallelWebClientKeepsEachOperationToItsOwnClient()
        {
            using (var web = new WebStandIn())
            {
                web.Serve("http://files.example/a.txt", "a");
                var clients = new System.Collections.Generic.List<WebClient>();
                // The factory records every client the pool creates, so the test can count them.
                var pool = new ClientPool(() => { var client = new WebClient(); clients.Add(client); return client; });
                var dir = Scratch.NewFolder();
                pool.UploadFile(Scratch.Write(Path.Combine(dir, "up.txt"), "up"), "http://files.example/upload", new NetworkCredential("user", "secret"));
                // After the upload, the only client created no longer holds the credentials passed
                // to UploadFile, so they cannot carry over into a later operation.
                Assert.Null(clients.Single().Credentials);

                int completed = 0;
                bool cancelled = false;
                pool.DownloadFileCompleted += (s, e) => { completed++; cancelled |= e.Cancelled; };
                var first = pool.DownloadFileAsync("http://files.example/a.txt", Path.Combine(dir, "1.txt"));
                Assert.True(Scratch.WaitFor(() => completed == 1, 10));
                pool.DownloadFileAsync("http://files.example/a.txt", Path.Combine(dir, "2.txt"));
                // Disposing the handle of the finished first download must not cancel the second
                // one, which still has to complete with Cancelled false.
                first.Dispose();
                Assert.True(Scratch.WaitFor(() => completed == 2, 10));
                Assert.False(cancelled);
                // The operations ran one after another, so the pool reused its single client.
                Assert.Single(clients);

                // Two clients taken without being returned must be distinct objects.
                Assert.NotSame(pool.Take(), pool.Take());
            }
        }

        [Fact]
        public void LazyRaisesValueAvailableOrProviderError()
        {
            // The provider receives the state given to the constructor, so "value" becomes
            // "value!".
            var lazy = new Ixvizo.Lazy<string>(state => (string)state + "!", "value");
            string available = null;
            lazy.ValueAvailable += (s, e) => available = e.Value;
            Assert.Equal("value!", lazy.Value);
            Assert.Equal("value!", available);
            // ProvideValue replaces the value directly and raises ValueAvailable again with it.
            lazy.ProvideValue("new");
            Assert.Equal("new", lazy.Value);
            Assert.Equal("new", available);

            var failing = new Ixvizo.Lazy<string>(state => { throw new IOException("unreachable"); }, null);
            Exception error = null;
            failing.ProviderError += (s, e) => error = e.Exception;
            // A throwing provider makes TryEvaluate return false and report the exception through
            // ProviderError instead of throwing.
            Assert.False(failing.TryEvaluate());
            Assert.IsType<IOException>(error);
        }

        [Fact]
        public void AsyncOperationWaitersRestartPauseAndCancel()
        {
            var operation = AsyncOperation.Create(state => Thread.Sleep(200));
            operation.Start();
            // A second thread waits on the same operation, so WaitForFinish has to release more
            // than one waiter.
            var otherWaiter = new Thread(() => operation.WaitForFinish());
            otherWaiter.Start();
            Assert.Equal(AsyncOperationStatus.Completed, operation.WaitForFinish());
            Assert.True(otherWaiter.Join(5000));
            // Starting a completed operation runs it a second time.
            operation.Start();
            Assert.Equal(AsyncOperationStatus.Completed, operation.WaitForFinish());

            // The loop never ends on its own and calls SignalBreakpoint on each pass. The
            // Cancelled result therefore comes from Cancel, which is issued here while the
            // operation is paused.
            var pausable = AsyncOperation.Create(state => { while (true) { state.SignalBreakpoint(); Thread.Sleep(10); } }, AsyncOperationOptions.Pausable);
            pausable.Start();
            pausable.Pause();
            pausable.Resume();
            pausable.Pause();
            pausable.Cancel();
            Assert.Equal(AsyncOperationStatus.Cancelled, pausable.WaitForFinish());
        }

        [Fact]
        public void DelayedActionRunsOnTheFirstTick()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            bool ran = false;
            // The action runs once, after about 1000 milliseconds; the test accepts 900 to 1600
            // milliseconds elapsed.
            DelayedAction.Execute(1000, () => ran = true);
            Assert.True(Scratch.WaitFor(() => ran, 5));
            Assert.InRange(watch.ElapsedMilliseconds, 900, 1600);
        }

        [Fact]
        public void BlockingQueueEndsAfterSignalFinishedOnceDrained()
        {
            var queue = new BlockingQueue<int>();
            queue.Enqueue(1);
            var producer = new Thread(() => { Thread.Sleep(100); queue.Enqueue(2); queue.SignalFinished(); });
            producer.Start();
            // ToArray waits until the producer enqueues 2 and calls SignalFinished, then returns
            // both items in the order they were enqueued.
            Assert.Equal(new[] { 1, 2 }, queue.ToArray());
            producer.Join();
        }
    }
}
