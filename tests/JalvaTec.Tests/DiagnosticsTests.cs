/*
 * Tests the trace and event-log helpers end to end. Lines are written through the file, UDP and
 * remoting listeners, then read back through TraceFile or the matching server and compared field
 * by field. Each test instance gets its own temporary folder and runs on an en-US thread culture.
 * Dispose restores the culture and deletes the folder, so a test can count the files it finds
 * there. One theory compiles and runs a small console program with mcs and mono to check that the
 * process exits. The event-log test points the event log at the test folder and swaps
 * ResourceHelper's reader while it runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using JalvaTec.Core.Diagnostics;
using JalvaTec.Core.Diagnostics.TraceListeners;
using JalvaTec.Core.Diagnostics.TraceManager;
using JalvaTec.Core.Diagnostics.TraceManager.Remoting;
using JalvaTec.Core.Diagnostics.TraceManager.UDP;
using JalvaTec.Core.Globalization;
using JalvaTec.Core.Logs;
using Xunit;

namespace JalvaTec.Tests
{
    // Trace lines are written under en-US, whose long time ("9:15:02 AM") is not the "HH:mm:ss.fff" the reader parses.
    public class DiagnosticsTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid keeps runs apart, so Directory.GetFiles(_dir).Single() sees only what the
        /// current test wrote.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "issue7-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The field initializer runs before the constructor body replaces the culture, so this
        /// holds the runner's culture for Dispose to put back.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public DiagnosticsTests()
        {
            Directory.CreateDirectory(_dir);
            // CurrentCulture is per thread, so Task threads started by a test do not get en-US
            // from this line.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            // The recursive delete also removes the event-log folder the event-log test creates
            // inside _dir.
            Directory.Delete(_dir, true);
        }

        // App.config sets the switch "Issue7" to Warning; "General" defaults to Verbose.
        [Fact]
        public void TraceHelperLevelsReachTheFileAndLoadBack()
        {
            // The target path comes from the PathFile attribute rather than from a constructor
            // argument.
            var listener = new FileTraceListener();
            listener.Attributes["PathFile"] = Path.Combine(_dir, "app.log");
            // TraceHelper writes only to the global Trace.Listeners, so the listener is added
            // there and removed in finally; otherwise later tests would keep writing into this
            // folder.
            Trace.Listeners.Add(listener);
            try
            {
                // Four records are expected in all: the listener's own "Trace Initialized" line
                // first, then the info, warning and error lines. The Issue7 info call is below its
                // Warning level and leaves no record.
                TraceHelper.TraceInfo("info line");
                TraceHelper.TraceWarning("warning line");
                TraceHelper.TraceInfo("Issue7", "hidden info");
                TraceHelper.TraceError("Issue7", "Disk", "error line", "details");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                // Close ends the file before the test reads it back.
                listener.Close();
            }

            // Single shows that exactly one file was written. The pattern shows that the listener
            // adds an underscore and a suffix of digits, dashes and h/m/s to the configured base
            // name "app".
            string file = Directory.GetFiles(_dir).Single();
            Assert.Matches(@"app_[-0-9hms]+\.log$", file);
            var trace = new TraceFile(file);
            trace.Load();
            Assert.Equal(new[] { "Trace Initialized", "info line", "warning line", "error line" }, trace.Records.Select(r => r.Message));
            Assert.Equal(new[] { "Info", "Info", "Warning", "Error" }, trace.Records.Select(r => r.Level.ToString()));
            // Index 3 is the error line, after the header and the two General lines.
            TraceRecord error = trace.Records[3];
            Assert.Equal(new[] { "Issue7", "Disk", "details" }, new[] { error.SwitchName, error.Category, error.MessageDetails });
            // MethodName comes from the calling stack frame, so it names this test method rather
            // than TraceHelper.
            Assert.Contains(nameof(TraceHelperLevelsReachTheFileAndLoadBack), error.MethodName);
            Assert.Equal(Process.GetCurrentProcess().Id, error.ProcessID);
        }

        // Threads meeting the same new switch names at once each get its level.
        [Fact]
        public void NewSwitchNamesTracedFromManyThreads()
        {
            // The Guid prefix makes every switch name unseen before, so each of the 80,000 calls
            // has to look up a new switch.
            string prefix = Guid.NewGuid().ToString("N");
            // The barrier releases all four tasks together so that their first-time lookups
            // overlap.
            var start = new Barrier(4);
            // With LongRunning each task gets its own thread, so the four-party barrier does not
            // wait on a busy thread pool. Each task returns its exception instead of throwing, and
            // task.Result gathers all four.
            Exception[] errors = Enumerable.Range(0, 4).Select(t => Task.Factory.StartNew(() =>
            {
                start.SignalAndWait();
                try { for (int i = 0; i < 20000; i++) TraceHelper.TraceInfo(prefix + i, "hidden info"); return null; }
                catch (Exception ex) { return ex; }
            }, TaskCreationOptions.LongRunning)).ToArray().Select(task => task.Result).ToArray();
            // This passes only if all four entries are null, meaning no thread threw.
            Assert.Equal(new Exception[4], errors);
        }

        // A folder alone keeps the default name, taken from the executable's file name.
        [Fact]
        public void FileListenerDefaultNameInConfiguredFolder()
        {
            var listener = new FileTraceListener();
            // The trailing separator makes the path a folder, so the listener chooses the file
            // name itself.
            listener.Attributes["PathFile"] = _dir + Path.DirectorySeparatorChar;
            listener.WriteLine("plain line");
            listener.Close();

            string name = Path.GetFileName(Directory.GetFiles(_dir).Single());
            Assert.EndsWith(".ndt", name);
            // The text before the last underscore is the base name, and the executable's file name
            // must end with it. For a file "X_suffix.ndt" that base name is "X".
            Assert.EndsWith(name.Substring(0, name.LastIndexOf('_')), Path.GetFileName(Application.ExecutablePath));
        }

        /// <summary>
        /// A line with no record-type field is a SystemTrace. Its message is every field after the
        /// assembly name, rejoined with ';' and without the spaces after separators, so " a; b;c"
        /// becomes "a;b;c".
        /// </summary>
        [Fact]
        public void SavedRecordsLoadBackUnchanged()
        {
            var plain = new TraceRecord("09:15:02.007;1234;7; App.exe; a; b;c");
            Assert.Equal(TraceRecordType.SystemTrace, plain.RecordType);
            Assert.Equal("a;b;c", plain.Message);
            Assert.Equal("App.exe", plain.EntryAssemblyName);

            var saved = new TraceFile(Path.Combine(_dir, "saved.ndt"));
            saved.Records.Add(plain);
            // A full Method record: time, two numbers, assembly, record type, level, switch,
            // category, message, details, method name, indent, and an empty trailing field.
            saved.Records.Add(new TraceRecord("23:59:58.999;1;2; App.exe; Trace.Method; Warning; Sw; Cat; msg; det; A.B(); 3;"));
            saved.Save();
            var loaded = new TraceFile(saved.PathFile);
            loaded.Load();

            // Only the time of day is compared, because that is the only part the saved line
            // carries.
            Assert.Equal(new[] { "09:15:02.007", "23:59:58.999" }, loaded.Records.Select(r => r.DateTime.ToString("HH:mm:ss.fff")));
            Assert.Equal(new[] { "App.exe", "App.exe" }, loaded.Records.Select(r => r.EntryAssemblyName));
            TraceRecord method = loaded.Records[1];
            Assert.Equal(new object[] { TraceRecordType.Method, TraceLevel.Warning, "Sw", "Cat", "msg", "det", "A.B()", 3 },
                new object[] { method.RecordType, method.Level, method.SwitchName, method.Category, method.Message, method.MessageDetails, method.MethodName, method.IndentStackFrame });
        }

        // Only the time of day is kept, so a smaller time is the next day.
        [Fact]
        public void RecordsCrossingMidnightLoad()
        {
            string file = Path.Combine(_dir, "midnight.ndt");
            File.WriteAllLines(file, new[] { "23:59:59.900;1;2; App.exe; before", "00:00:00.150;1;2; App.exe; after" });
            var trace = new TraceFile(file);
            trace.Load();
            // 23:59:59.900 to 00:00:00.150 is 250 ms only if the second record is placed on the
            // next day. On the same day the interval would be negative.
            Assert.Equal(TimeSpan.FromMilliseconds(250), trace.Records[1].IntervalTime.TimeOfDay);
        }

        // Records queued in the background must be sent by Close, to the "host:port" given.
        [Fact]
        public void UdpListenerRecordsReachTheUdpServer()
        {
            // The server raises NewRecord on its own thread. The blocking collection lets the test
            // wait for those records with a timeout.
            var received = new BlockingCollection<TraceRecord>();
            // Port 18701 is also used by the console theory, so the server is stopped in finally
            // to free it.
            var server = new TraceUDPServer(18701);
            server.NewRecord += (sender, e) => received.Add(e.Record);
            server.StartListen();
            try
            {
                var listener = new UDPTraceListener("127.0.0.1:18701");
                // Setting the attribute to "1" turns on background sending before any line is
                // written.
                listener.Attributes["SendBackground"] = "1";
                for (int i = 0; i < 20; i++)
                    listener.WriteLine("Trace.Message; Warning; Net; Udp; record " + i + "; ; ; 0;");
                listener.Close();

                var messages = new List<string>();
                TraceRecord record;
                // This takes at most 21 records (the header plus 20 lines), waiting up to 5 s for
                // each. A missing record ends the loop and fails the ordered comparison instead of
                // hanging.
                while (messages.Count < 21 && received.TryTake(out record, 5000))
                    messages.Add(record.Message);
                Assert.Equal(new[] { "Trace Initialized" }.Concat(Enumerable.Range(0, 20).Select(i => "record " + i)), messages);

                // Set after the first line, SendBackground loses no line.
                listener = new UDPTraceListener("127.0.0.1:18701");
                // A new listener sends its own "Trace Initialized" header again, so three messages
                // are expected.
                listener.WriteLine("Trace.Message; Warning; Net; Udp; first; ; ; 0;");
                listener.SendBackground = true;
                listener.WriteLine("Trace.Message; Warning; Net; Udp; later; ; ; 0;");
                listener.Close();
                messages.Clear();
                while (messages.Count < 3 && received.TryTake(out record, 5000))
                    messages.Add(record.Message);
                Assert.Equal(new[] { "Trace Initialized", "first", "later" }, messages);
            }
            finally
            {
                // StopListen runs in finally so that a failed assert still frees the port.
                server.StopListen();
            }
        }

        [Fact]
        public void RemotingListenerRecordsReachTheRemotingServer()
        {
            var received = new BlockingCollection<TraceRecord>();
            // Instance() returns a shared server, so the handler is detached in finally; otherwise
            // later records would land in this test's collection.
            TraceRemotingServer server = TraceRemotingServer.Instance();
            TraceRemotingServer.NewRecordHandler handler = (sender, e) => received.Add(e.Record);
            server.NewRecord += handler;
            // The port is set before StartListen, which opens the listener on it.
            server.PortListen = 18702;
            server.StartListen();
            try
            {
                var listener = new RemotingTraceListener("127.0.0.1:18702");
                listener.WriteLine("Trace.Message; Error; Net; Remoting; over remoting; ; ; 0;");
                // Without an entry assembly (the test's domain) the listener's first line says so.
                TraceRecord record = null;
                bool got;
                // Records are skipped until "over remoting" arrives. A false value from TryTake
                // means 10 s passed without it.
                while ((got = received.TryTake(out record, 10000)) && record.Message != "over remoting") { }
                listener.Dispose();

                Assert.True(got);
                Assert.Equal("over remoting", record.Message);
                Assert.Equal(TraceLevel.Error, record.Level);
            }
            finally
            {
                server.NewRecord -= handler;
                // Every channel named "tcp" is unregistered, because registering a second channel
                // with a name already in use in the same domain fails.
                foreach (IChannel channel in ChannelServices.RegisteredChannels.Where(c => c.ChannelName == "tcp"))
                    ChannelServices.UnregisterChannel(channel);
            }
        }

        // A console program that returns from Main ends, whatever listener or server it started.
        [Theory]
        [InlineData("new TraceUDPServer(18701).StartListen();")]
        [InlineData("var l = new UDPTraceListener(\"127.0.0.1:18701\"); l.Attributes[\"SendBackground\"] = \"1\"; l.WriteLine(\"x\");")]
        [InlineData("var s = TraceRemotingServer.Instance(); s.PortListen = 18702; s.StartListen(); new RemotingTraceListener(\"127.0.0.1:18702\").WriteLine(\"x\");")]
        public void ConsoleProgramEndsAfterMain(string main)
        {
            // core is the library's path. The compiler references it, and MONO_PATH lets the
            // compiled program find it at run time.
            string source = Path.Combine(_dir, "Main.cs"), program = Path.Combine(_dir, "Main.exe"), core = typeof(TraceHelper).Assembly.Location;
            // The InlineData statement becomes the whole body of Main, with the three listener and
            // server namespaces imported.
            File.WriteAllText(source, "using JalvaTec.Core.Diagnostics.TraceListeners; using JalvaTec.Core.Diagnostics.TraceManager.Remoting; " +
                "using JalvaTec.Core.Diagnostics.TraceManager.UDP; class P { static void Main() { " + main + " } }");
            // The test waits for mcs to finish so that Main.exe exists before mono starts.
            Process.Start(new ProcessStartInfo("mcs", "-out:" + program + " -r:" + core + " -r:System.Runtime.Remoting.dll " + source) { UseShellExecute = false }).WaitForExit();
            var start = new ProcessStartInfo("mono", program) { UseShellExecute = false };
            start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(core);
            using (Process run = Process.Start(start))
            {
                // A foreground thread left running by the library would keep the process alive
                // past 20 s. Kill stops it so it does not hold the ports for later tests.
                bool ended = run.WaitForExit(20000);
                if (!ended) run.Kill();
                Assert.True(ended);
            }
        }

        [Fact]
        public void PublishedExceptionAndLogEventReadBackFromEventLog()
        {
            // The environment variable and the reader are both saved here and restored in finally.
            string previousType = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            ResourceReader previousReader = ResourceHelper.ResourceReader;
            // The "local:" type with a path stores the event log as files under _dir, which
            // Dispose deletes.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_dir, "eventlog"));
            // The previous reader is wrapped, so only the DiskFull keys are replaced.
            ResourceHelper.ResourceReader = new EventTexts(previousReader);
            try
            {
                LogHelper.Publish(new InvalidOperationException("issue7 failure"));
                // The text before the comma is the resource key, and '/data' is the argument. With
                // the template "Disk {1} is full" this yields "Disk /data is full".
                var logEvent = new LogEvent("DiskFull.EventMessage,'/data'");
                LogHelper.Publish(logEvent);

                using (var log = new EventLog("Application"))
                {
                    EventLogEntry[] entries = log.Entries.Cast<EventLogEntry>().ToArray();
                    // The event-log folder is new, so exactly the two published entries are
                    // present, in publishing order.
                    Assert.Equal(2, entries.Length);
                    Assert.Equal(EventLogEntryType.Error, entries[0].EntryType);
                    Assert.StartsWith("issue7 failure\n", entries[0].Message);
                    Assert.Contains("DETALHES DA EXCEÇÃO:\n\nSystem.InvalidOperationException: issue7 failure", entries[0].Message);
                    Assert.Equal(EventLogEntryType.Warning, entries[1].EntryType);
                    // InstanceId is the 4711 read from DiskFull.EventNumber.
                    Assert.Equal(4711, entries[1].InstanceId);
                    // After the formatted message come the number, level and link lines, taken
                    // from EventNumber, EventLevel and EventHelpLink.
                    Assert.Contains("Disk /data is full\n\nNúmero: 4711\nNível: High\nLink: http://help/disk\n", entries[1].Message);
                }
            }
            finally
            {
                ResourceHelper.ResourceReader = previousReader;
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previousType);
            }
        }

        // The caller's event texts, laid out as LogEvent reads them; other keys come from the library's resources.
        private class EventTexts : ResourceReader
        {
            /// <summary>
            /// Keys not in _texts are read through this reader.
            /// </summary>
            private readonly ResourceReader _library;
            /// <summary>
            /// OrdinalIgnoreCase lets a key match whatever casing LogEvent uses when it builds it.
            /// </summary>
            private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "DiskFull.EventMessage", "Disk {1} is full" }, { "DiskFull.EventNumber", "4711" },
                { "DiskFull.EventHelpLink", "http://help/disk" }, { "DiskFull.EventEntryType", "Warning" }, { "DiskFull.EventLevel", "High" },
            };

            public EventTexts(ResourceReader library) { _library = library; }
            /// <summary>
            /// A key missing from _texts goes to the library reader's GetString.
            /// </summary>
            protected override string ReadResource(string resourceKey) => _texts.TryGetValue(resourceKey, out string text) ? text : _library.GetString(resourceKey);
            /// <summary>
            /// The culture is ignored, so every culture sees the same texts.
            /// </summary>
            protected override string ReadResource(string resourceKey, CultureInfo culture) => ReadResource(resourceKey);
            /// <summary>
            /// Every culture is reported as present.
            /// </summary>
            public override bool ExistCulture(CultureInfo culture) => true;
            /// <summary>
            /// _library is not disposed here because the test puts it back into ResourceHelper
            /// afterwards.
            /// </summary>
            public override void Dispose() { }
        }
    }
}
