/*
 * Drives the MPSDesktop program's windows from the test thread. A UI thread started for each test
 * runs either the program's entry point or a bare Main form, while an HttpListener thread serves
 * the pages. Tests find windows by polling Application.OpenForms by type name. They read and
 * change controls only through Invoke on the owning form, and WaitUntil retries each check for up
 * to 15 seconds. The constructor saves the exe config file and writes a version and an address.
 * Dispose closes what is left, joins the UI thread, stops the server and restores the file, so the
 * next test starts from the saved config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JalvaTec.Core.Globalization;
using JalvaTec.tormeTro.Server.Tool.MPSDesktop;
using JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils;
using Xunit;

namespace JalvaTec.Tests
{
    /// <summary>
    /// The jobs of MPSDesktop's windows, run on a UI thread of their own against a small MPS
    /// server on 127.0.0.1 (the browser is the CefSharp stand-in).
    /// </summary>
    public sealed class MPSDesktopTests : IDisposable
    {
        /// <summary>
        /// Site is served by _server; Nothing is never added to its prefixes, so the tests use it
        /// as an address whose load fails.
        /// </summary>
        private const string Site = "http://127.0.0.1:18310/";
        private const string Nothing = "http://127.0.0.1:18311/";
        /// <summary>
        /// Title of the home pages Serve returns; the home tab's text equals it once a page has
        /// loaded.
        /// </summary>
        private const string Home = "tormeTro - MPS";

        private readonly HttpListener _server = new HttpListener();
        /// <summary>
        /// Request counts per absolute path, raised by Serve on each request and read through Hits
        /// to detect reloads.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _hits = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// A unique file name sent in the Content-Disposition of /report.csv, so the file saved
        /// under the user's Downloads folder belongs to this run.
        /// </summary>
        private readonly string _download = "mpsdesktop-test-" + Guid.NewGuid().ToString("N") + ".csv";
        private readonly string _configPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
        /// <summary>
        /// Holds the config bytes from before the test, or null when the file did not exist;
        /// Dispose writes them back or deletes the file.
        /// </summary>
        private readonly byte[] _config;
        private Thread _ui;

        public MPSDesktopTests()
        {
            _config = File.Exists(_configPath) ? File.ReadAllBytes(_configPath) : null;
            // Every test starts with version 2 and Site as address; tests that need the
            // first-start dialog blank them again.
            ConfigurationManagerHelper.Add("Version", "2");
            ConfigurationManagerHelper.Add("MPSAddress", Site);
            _server.Prefixes.Add(Site);
            _server.Start();
            // Serve runs until _server.Close makes its blocked GetContext throw.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            // Closes the last entry of OpenForms one at a time, so message boxes and dialogs go
            // before the main window. It stops after 20 rounds and waits up to 500 ms after each
            // one for the UI thread to end.
            for (int i = 0; i < 20 && _ui != null && _ui.IsAlive && Forms().Count > 0; i++)
            {
                Form top = Forms().Last();
                // Invoke can throw once the form is disposed or its thread has ended; the loop
                // then just tries again.
                try { top.Invoke((MethodInvoker)top.Close); } catch (Exception) { }
                _ui.Join(500);
            }
            // The next test's program starts only when this one's UI thread has ended.
            _ui?.Join(5000);
            _server.Close();
            if (_config == null)
                File.Delete(_configPath);
            else
                File.WriteAllBytes(_configPath, _config);
        }

        /// <summary>
        /// Three cases of the first-start dialog: an empty address, an address whose page is not
        /// MPS, and Site, which goes on to the main window.
        /// </summary>
        [Theory]
        [InlineData(null, "GPVWhiteSpaceError")]
        [InlineData(Site + "other.html", "GPVAddressIsInvalid")]
        [InlineData(Site, null)]
        public void FirstStartAsksForTheAddress(string address, string error)
        {
            // A blank address and version make the entry point open the Configurations dialog
            // before any main window.
            ConfigurationManagerHelper.Add("MPSAddress", "");
            ConfigurationManagerHelper.Add("Version", "");
            RunProgram();

            Form dialog = OpenForm("Configurations");
            Control label = Find(dialog, "labelResult"), other = Find(dialog, "txtAnother");
            OnUi(dialog, () => ((RadioButton)Find(dialog, "rbtMpsAnother")).Checked = true);
            Save(dialog, address);
            if (error != null)
            {
                // The error shows in red in labelResult; for an empty address txtAnother also
                // turns red, while for the non-MPS page only the label is checked.
                WaitUntil(() => OnUi(dialog, () => label.Text == ResourceHelper.GetString(error) && label.ForeColor == Color.Red && (address == null || other.ForeColor == Color.Red)), error);
                return;
            }

            Form main = OpenForm("Main");
            // A fresh OpenExeConfiguration reads the file from disk, so this checks what Save
            // really wrote.
            Assert.Equal(Site, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["MPSAddress"].Value);
            // The address and the version the dialog wrote are the ones the main window reads.
            WaitUntil(() => OnUi(main, () => Tabs(main).TabPages[0].Text) == Home, "home tab title");
            Assert.Empty(MessageBoxes());
        }

        [Fact]
        public void InvalidAddressKeepsOtherBrowserProcessesAndTheRetryWorks()
        {
            // A browser subprocess of another program, running before the dialog.
            string folder = Path.Combine(Path.GetTempPath(), "mpsdesktop-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A copy of /bin/sleep under the browser subprocess's file name, made executable and
            // run for 60 seconds, plays the other program's process.
            File.Copy("/bin/sleep", Path.Combine(folder, "CefSharp.BrowserSubProcess"));
            Process.Start("chmod", "+x " + Path.Combine(folder, "CefSharp.BrowserSubProcess")).WaitForExit();
            Process other = Process.Start(Path.Combine(folder, "CefSharp.BrowserSubProcess"), "60");
            try
            {
                ConfigurationManagerHelper.Add("MPSAddress", "");
                RunProgram();
                Form dialog = OpenForm("Configurations");
                Control label = Find(dialog, "labelResult");
                OnUi(dialog, () => ((RadioButton)Find(dialog, "rbtMpsAnother")).Checked = true);
                Save(dialog, Site + "other.html");
                // Waiting until btnSave is enabled again makes sure the failed check has finished
                // before the second Save.
                WaitUntil(() => OnUi(dialog, () => label.Text == ResourceHelper.GetString("GPVAddressIsInvalid") && Find(dialog, "btnSave").Enabled), "address is invalid");

                Save(dialog, Site);
                OpenForm("Main");
                // WaitForExit returning false after 500 ms shows that the process outlived both
                // the failed check and the retry.
                Assert.False(other.WaitForExit(500), "the other program's browser process was killed");
            }
            finally
            {
                // The sleeping process and its folder are removed whatever the test's outcome.
                if (!other.HasExited)
                    other.Kill();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MainWindowShowsTheLogoUntilThePageLoads()
        {
            // Stays -1 unless beforeRun runs; the callback counts logos in the home browser before
            // Application.Run starts the message loop, so before any page can load.
            int logosBeforeLoad = -1;
            Form main = RunMain(m => logosBeforeLoad = Browser(Tabs(m).TabPages[0]).Controls.OfType<PictureBox>().Count());

            WaitUntil(() => OnUi(main, () => Tabs(main).TabPages[0].Text) == Home, "home tab title");
            Assert.Equal(1, logosBeforeLoad);
            // Once the title has arrived, the browser control holds no child controls, so the logo
            // is gone.
            Assert.Empty(OnUi(main, () => Browser(Tabs(main).TabPages[0]).Controls.Cast<Control>().ToList()));
            Assert.Empty(MessageBoxes());
        }

        [Theory]
        [InlineData("newer/", false)]
        [InlineData("blocked/", true)]
        public void VersionCheckWarnsOrBlocks(string page, bool blocked)
        {
            // Both pages offer version 3 over the configured 2; they differ only in the block
            // version, 1 for newer/ and 2 for blocked/.
            ConfigurationManagerHelper.Add("MPSAddress", Site + page);
            Form main = RunMain();

            Form box = WaitFor(() => MessageBoxes().FirstOrDefault(), "version message");
            string text = MessageText(box);
            Assert.Contains(ResourceHelper.GetString("GPVMPSDesktopVersionAvailable"), text);
            Assert.Equal(blocked, text.Contains(ResourceHelper.GetString("GPVMPSDesktopVersionBlocked")));
            OnUi(box, box.Close);

            // Blocked: Application.Exit closes the program's windows (Mono sends its quit message to
            // the process's first UI thread, so this test thread's loop itself stays idle).
            // Newer: the main window stays with the page.
            if (blocked)
                WaitUntil(() => main.IsDisposed && Forms().Count == 0, "program closed");
            else
                Assert.False(_ui.Join(500) || main.IsDisposed);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FailedFirstLoadAsksForAnotherAddress(bool enterAnother)
        {
            // Nothing is not served by _server, so the first page load fails and the program warns
            // with GPVAddressIsInvalid before reopening the dialog.
            ConfigurationManagerHelper.Add("MPSAddress", Nothing);
            RunProgram();

            Form warning = WaitFor(() => MessageBoxes().FirstOrDefault(), "warning");
            Assert.Equal(ResourceHelper.GetString("GPVAddressIsInvalid"), MessageText(warning));
            OnUi(warning, warning.Close);

            Form dialog = OpenForm("Configurations");
            Control other = Find(dialog, "txtAnother");
            Assert.Equal(Nothing, OnUi(dialog, () => other.Text));
            Assert.Equal(Color.Red, OnUi(dialog, () => other.ForeColor));

            if (enterAnother)
            {
                Save(dialog, Site);
                Form main = OpenForm("Main");
                WaitUntil(() => OnUi(main, () => Tabs(main).TabPages[0].Text) == Home, "home tab title");
            }
            else
            {
                OnUi(dialog, dialog.Close);
                Assert.True(_ui.Join(15000), "the program exits");
                // The address blanked at the start still reads empty, so closing without saving
                // wrote nothing.
                Assert.Equal("", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["MPSAddress"].Value);
            }
        }

        [Fact]
        public void PopUpOpensATab()
        {
            string handedOn = Path.Combine(Path.GetTempPath(), "mpsdesktop-test-" + Guid.NewGuid().ToString("N"));
            // A shell script that writes its first argument into the file handedOn. Setting it as
            // BROWSER lets the test read which address reached the system's handler.
            File.WriteAllText(handedOn + ".sh", "#!/bin/sh\necho \"$1\" > " + handedOn + "\n");
            Process.Start("chmod", "+x " + handedOn + ".sh").WaitForExit();
            Environment.SetEnvironmentVariable("BROWSER", handedOn + ".sh");
            try
            {
                Form main = Loaded(RunMain());
                TabControl tabs = Tabs(main);

                PopUp(main, Site + "mpsreports/");
                // The tab text is the title cut to 20 characters, then "...", then four spaces:
                // "MPS Reports - Printer page counters" becomes "MPS Reports - Printe..." plus
                // four spaces.
                WaitUntil(() => OnUi(main, () => tabs.TabCount == 2 && tabs.SelectedIndex == 1 && tabs.TabPages[1].Text == "MPS Reports - Printe...    "), "reports tab");

                // A page that is not MPS goes to the system's handler and its tab closes.
                PopUp(main, Site + "other.html");
                // TabCount back at 2 shows that the tab opened for other.html closed after handing
                // its address on.
                WaitUntil(() => OnUi(main, () => tabs.TabCount) == 2 && File.Exists(handedOn), "handed on");
                WaitUntil(() => File.ReadAllText(handedOn).Trim() == Site + "other.html", "handed on address");

                PopUp(main, Nothing);
                // A failed pop-up load keeps its tab, titled URLNotFound plus the same four
                // spaces, with one logo PictureBox left in its browser.
                WaitUntil(() => OnUi(main, () => tabs.TabPages[2].Text) == ResourceHelper.GetString("URLNotFound") + "    ", "not found tab");
                Assert.Single(OnUi(main, () => Browser(tabs.TabPages[2]).Controls.OfType<PictureBox>().ToList()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("BROWSER", null);
                File.Delete(handedOn);
                File.Delete(handedOn + ".sh");
            }
        }

        [Fact]
        public void ClosingATabSelectsTheOneToItsLeft()
        {
            Form main = Loaded(RunMain());
            TabControl tabs = Tabs(main);
            PopUp(main, Site + "mpsreports/");
            PopUp(main, Site + "mpsreports/");
            // Each pop-up opens a tab and selects it, so two calls leave three tabs with the last
            // one selected.
            WaitUntil(() => OnUi(main, () => tabs.TabCount == 3 && tabs.SelectedIndex == 2), "two pop-up tabs");

            // A click on the close image of the selected last tab.
            OnUi(main, () =>
            {
                Rectangle tab = tabs.GetTabRect(2);
                var click = new MouseEventArgs(MouseButtons.Left, 1, tab.Right - 7, tab.Y + 10, 0);
                // OnMouseClick is protected, so reflection calls it on the tab control with a
                // point 7 px inside the tab's right edge and 10 px below its top.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabs, new object[] { click });
            });
            Assert.Equal(2, OnUi(main, () => tabs.TabCount));
            Assert.Equal(1, OnUi(main, () => tabs.SelectedIndex));

            // A download from a tab saves the file and closes the tab; from the home tab it reloads.
            string saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", _download);
            // Records whether Downloads existed, so the finally block removes the folder only if
            // this test created it.
            bool hadDownloads = Directory.Exists(Path.GetDirectoryName(saved));
            try
            {
                PopUp(main, Site + "report.csv");
                WaitUntil(() => File.Exists(saved) && OnUi(main, () => tabs.TabCount == 2 && tabs.SelectedIndex == 1), "download tab closed");
                // Loading the download from the home tab must request "/" once more; the hit count
                // on "/" detects that reload, and TabCount shows no tab was added or closed.
                int homeLoads = Hits("/");
                OnUi(main, () => Browser(tabs.TabPages[0]).Load(Site + "report.csv"));
                WaitUntil(() => Hits("/") == homeLoads + 1, "home tab reloaded");
                Assert.Equal(2, OnUi(main, () => tabs.TabCount));
            }
            finally
            {
                File.Delete(saved);
                if (!hadDownloads)
                    Directory.Delete(Path.GetDirectoryName(saved));
            }
        }

        [Fact]
        public void F5ReloadsTheMainBrowser()
        {
            Form main = Loaded(RunMain());
            PopUp(main, Site + "mpsreports/");
            // Hits on "/" count only home page loads; the pop-up tab's load goes to /mpsreports/
            // and leaves the count alone.
            int homeLoads = Hits("/");

            // OnKeyUp is protected, so reflection raises F5 on the main form directly.
            OnUi(main, () => typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { new KeyEventArgs(Keys.F5) }));

            // Exactly one more hit on "/" shows that F5 reloaded the home browser and not the
            // pop-up tab.
            WaitUntil(() => Hits("/") == homeLoads + 1, "main browser reloaded");
        }

        [Fact]
        public void SettingsMenuOpensTheDialogWithTheAddress()
        {
            Form main = Loaded(RunMain());
            var menu = (MenuStrip)Find(main, "configurationMPSMenuStrip");
            ToolStripItem item = OnUi(main, () => menu.Items["configurationToolStripMenuItem"]);
            Assert.Equal(ResourceHelper.GetString("GPVConfiguration"), OnUi(main, () => item.Text));

            // BeginInvoke returns at once, so this thread can go on to look for the dialog while
            // the click is still being handled.
            main.BeginInvoke((MethodInvoker)item.PerformClick);
            Form dialog = OpenForm("Configurations");
            Assert.True(OnUi(dialog, () => ((RadioButton)Find(dialog, "rbtMpsAnother")).Checked));
            Assert.Equal(Site, OnUi(dialog, () => Find(dialog, "txtAnother").Text));

            // Closing without saving keeps the window (OK would restart the program).
            OnUi(dialog, dialog.Close);
            WaitUntil(() => !Forms().Contains(dialog), "dialog closed");
            Assert.True(OnUi(main, () => main.Visible));
        }

        /// <summary>
        /// Answers each request with the page stored under its absolute path, or with a non-MPS
        /// page titled "Other site" for any other path, counting every hit. /report.csv also gets
        /// an attachment header naming _download. The loop ends when GetContext throws after Close.
        /// </summary>
        private void Serve()
        {
            // The root page carries version 2 and block version 1, matching the configured version
            // 2, so loading it shows no message.
            string version = "<mpsdesktopversion>{0}</mpsdesktopversion><mpsdesktopblockversion>{1}</mpsdesktopblockversion>";
            var pages = new Dictionary<string, string>
            {
                ["/"] = Page(Home, string.Format(version, 2, 1)),
                ["/newer/"] = Page(Home, string.Format(version, 3, 1)),
                ["/blocked/"] = Page(Home, string.Format(version, 3, 2)),
                ["/mpsreports/"] = Page("MPS Reports - Printer page counters", "counters"),
                ["/report.csv"] = "printer;pages\n",
            };
            while (true)
            {
                HttpListenerContext context;
                try { context = _server.GetContext(); } catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath, body;
                _hits.AddOrUpdate(path, 1, (key, count) => count + 1);
                if (!pages.TryGetValue(path, out body))
                    body = Page("Other site", "not MPS");
                if (path == "/report.csv")
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=" + _download);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Page(string title, string body) => "<html><head><title>" + title + "</title></head><body>" + body + "</body></html>";

        /// <summary>
        /// Returns 0 for a path never requested.
        /// </summary>
        private int Hits(string path) => _hits.TryGetValue(path, out int count) ? count : 0;

        /// <summary>
        /// The UI thread is STA, as Windows Forms expects. It runs in the background so a hung
        /// program cannot keep the test process alive, and _ui keeps it for Dispose and the Join
        /// checks.
        /// </summary>
        private void StartUi(ThreadStart run)
        {
            _ui = new Thread(run) { IsBackground = true };
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
        }

        /// <summary>
        /// Runs the program's real entry point, so the config decides between the first-start
        /// dialog and the main window.
        /// </summary>
        private void RunProgram() => StartUi(() => typeof(Main).Assembly.EntryPoint.Invoke(null, null));

        /// <summary>
        /// Skips the entry point and runs a Main form directly. beforeRun sees the form after
        /// construction and before its message loop starts, and the call returns once the form is
        /// visible.
        /// </summary>
        private Form RunMain(Action<Form> beforeRun = null)
        {
            StartUi(() =>
            {
                var main = new Main();
                beforeRun?.Invoke(main);
                Application.Run(main);
            });
            return OpenForm("Main");
        }

        private static Form Loaded(Form main)
        {
            WaitUntil(() => OnUi(main, () => Tabs(main).TabPages[0].Text) == Home, "home page loaded");
            return main;
        }

        /// <summary>
        /// Calls the selected tab's LifeSpanHandler on the UI thread, as the browser would for a
        /// pop-up.
        /// </summary>
        private static void PopUp(Form main, string address) =>
            OnUi(main, () => Browser(Tabs(main).SelectedTab).LifeSpanHandler.OnBeforePopup(address));

        /// <summary>
        /// Sets the text and clicks Save in one UI call, so the click handler sees the new address.
        /// </summary>
        private static void Save(Form dialog, string address) => OnUi(dialog, () =>
        {
            Find(dialog, "txtAnother").Text = address;
            ((Button)Find(dialog, "btnSave")).PerformClick();
        });

        private static List<Form> Forms()
        {
            // Reading OpenForms while the UI thread changes it can throw; that case reads as no
            // forms, and callers simply poll again.
            try { return Application.OpenForms.Cast<Form>().ToList(); } catch (InvalidOperationException) { return new List<Form>(); }
        }

        /// <summary>
        /// Message boxes are found by their form type name, and only visible ones count.
        /// </summary>
        private static List<Form> MessageBoxes() => Forms().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList();

        /// <summary>
        /// The box's text is read by reflection from its private msgbox_text field.
        /// </summary>
        private static string MessageText(Form box) => (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);

        /// <summary>
        /// Polls for the first visible form of that type name; the name also labels the timeout.
        /// </summary>
        private static Form OpenForm(string typeName) => WaitFor(() => Forms().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible), typeName);

        private static TabControl Tabs(Form main) => (TabControl)Find(main, "chromeBrowserTabControl");

        private static ChromiumWebBrowserMPS Browser(TabPage tab) => tab.Controls.OfType<ChromiumWebBrowserMPS>().Single();

        /// <summary>
        /// Searches all nested controls and takes the first match; a missing name throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static Control Find(Control form, string name) => form.Controls.Find(name, true)[0];

        /// <summary>
        /// Invoke runs the delegate on the control's UI thread and blocks until it returns, handing
        /// back its result.
        /// </summary>
        private static T OnUi<T>(Control control, Func<T> read) => (T)control.Invoke(read);

        private static void OnUi(Control control, Action action) => control.Invoke(action);

        private static T WaitFor<T>(Func<T> probe, string what) where T : class
        {
            T found = null;
            // The probe's last result is kept through the closure, so the caller gets the object
            // that ended the wait.
            WaitUntil(() => (found = probe()) != null, what);
            return found;
        }

        private static void WaitUntil(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 15000)
            {
                // Exceptions from forms closing, or from tabs and controls not yet there, count as
                // "not yet"; any other exception ends the wait at once.
                try
                {
                    if (condition())
                        return;
                }
                catch (Exception e) when (e is InvalidOperationException || e is ObjectDisposedException || e is ArgumentOutOfRangeException) { }
                Thread.Sleep(50);
            }
            // The what text names the step that timed out after 15 s of polling every 50 ms.
            throw new TimeoutException("Waited for: " + what);
        }
    }
}
