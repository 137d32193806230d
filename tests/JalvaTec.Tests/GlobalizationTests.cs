/*
 * These tests check the JalvaTec.Core.Globalization string lookup, culture settings, form
 * localization and web culture selection. Sandbox copies the test output's DLLs and neutral
 * strings to a temporary folder and adds an en-US strings file. Its Run method then creates an
 * application domain rooted there, with a generated config file and MONO_REGISTRY_PATH pointing
 * into the sandbox. Isolated is created inside that domain, and its methods return plain strings
 * for the tests to compare. Settings written by one Run are read back by a later Run of the same
 * sandbox. The web test serves the copied site and reads the chosen cultures from the page through
 * Get.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using JalvaTec.Core.Globalization;
using JalvaTec.Core.Win32;
using Xunit;

namespace JalvaTec.Tests
{
    public class GlobalizationTests
    {
        /// <summary>
        /// RegionalFormatsStored writes under this key in HKEY_LOCAL_MACHINE; the registry test
        /// finds it as the lowercased path
        /// LocalMachine/software/jalvatec/framework/globalization/values.xml.
        /// </summary>
        const string GlobKey = "SOFTWARE\\JalvaTec\\Framework\\Globalization";

        /// <summary>Runs in an application domain of its own, so the settings store, the config files and the
        /// strings reader are chosen anew, from that domain's config file and from the folder of its JalvaTec.Core.dll.</summary>
        public class Isolated : MarshalByRefObject
        {
            /// <summary>
            /// Gives the UI culture first, then the formats culture; for example "en-US|fr-FR"
            /// after LocalizeLanguage en-US and RegionalFormats fr-FR.
            /// </summary>
            static string Names() => Thread.CurrentThread.CurrentUICulture.Name + "|" + Thread.CurrentThread.CurrentCulture.Name;

            /// <summary>
            /// The expected results show how lookups fall back. GPVWarning is missing from the
            /// en-US file, so the neutral "Aviso" is returned. An unknown key gives "* NFD:
            /// NoSuchKey *". A key written as an expression joins entries with its quoted
            /// separator, such as "Save - Error". ExistCulture is True only for en-US, because only
            /// Strings.en-US.resources was written.
            /// </summary>
            public string[] Strings()
            {
                // Makes the calls with no culture argument read the neutral strings, whatever
                // culture the thread had in this domain.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                var english = new CultureInfo("en-US");
                return new[] {
                    ResourceHelper.GetString("GPVLoading"), ResourceHelper.GetString("NoSuchKey"),
                    ResourceHelper.GetString("GPVSave", english), ResourceHelper.GetString("GPVWarning", english),
                    ResourceHelper.GetString("GPVSave + ' - ' + GPVError", english),
                    ResourceHelper.GetString("GPVSave + ', ' + GPVError"), ResourceHelper.GetString("GPVSave + ', ' + GPVError", english),
                    ResourceHelper.ResourceReader.ExistCulture(english) + "|" + ResourceHelper.ResourceReader.ExistCulture(new CultureInfo("es-ES")),
                };
            }

            /// <summary>Applies the stored settings, then (when given) writes new ones as a caller would.</summary>
            public string[] Settings(string regionalFormats, string localizeLanguage)
            {
                // Captures the stored cultures before any write, so the result's first entry
                // reflects what an earlier Run saved.
                GlobalizationSettings.InitializeCulture();
                string stored = Names();
                if (regionalFormats != null)
                {
                    // After these setters, the thread's cultures have changed as well; the config
                    // test expects Names to give "es-ES|de-DE" right after them.
                    GlobalizationSettings.LocalizeLanguage = new CultureInfo(localizeLanguage);
                    GlobalizationSettings.RegionalFormats = new CultureInfo(regionalFormats);
                }
                return new[] { stored, Names(), GlobalizationSettings.RegionalFormats.Name + "|" + GlobalizationSettings.LocalizeLanguage.Name };
            }

            /// <summary>
            /// Writes the raw value straight into the registry and reads the property back. " de-DE
            /// " comes back trimmed, and an unknown name gives the thread's current formats
            /// culture.
            /// </summary>
            public string RegionalFormatsStored(string value)
            {
                Registry.Write(RegistryRoot.HKEY_LOCAL_MACHINE, GlobKey, "RegionalFormats", value);
                return GlobalizationSettings.RegionalFormats.Name;
            }
        }

        /// <summary>A copy of the test output (JalvaTec.Core.dll with its Resources, plus an English strings file made
        /// here) with its own config file and its own Mono registry folder (MONO_REGISTRY_PATH).</summary>
        sealed class Sandbox : IDisposable
        {
            /// <summary>
            /// The "N" format gives 32 hex digits with no dashes, so each sandbox gets a fresh,
            /// valid folder name.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "jt-glob-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Not created here; the config-store test asserts that this folder never appears when
            /// tormeTroConfigFile is set.
            /// </summary>
            public string Registry => Path.Combine(Dir, "registry");

            public Sandbox()
            {
                // Copies every DLL, including this test assembly, so that Isolated can be loaded
                // from the new domain's ApplicationBase.
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                Directory.CreateDirectory(Path.Combine(Dir, "Resources"));
                foreach (string dll in Directory.GetFiles(bin, "*.dll"))
                    File.Copy(dll, Path.Combine(Dir, Path.GetFileName(dll)));
                File.Copy(Path.Combine(bin, "Resources", "Strings.resources"), Path.Combine(Dir, "Resources", "Strings.resources"));
                // Only three entries are written, so GPVWarning falls back to the neutral file and
                // ExistCulture reports en-US.
                using (var writer = new ResourceWriter(Path.Combine(Dir, "Resources", "Strings.en-US.resources")))
                {
                    writer.AddResource("GPVLoading", "Loading...");
                    writer.AddResource("GPVSave", "Save");
                    writer.AddResource("GPVError", "Error");
                }
            }

            /// <summary>
            /// appSettings is inserted as raw XML; an empty string gives a config with no keys,
            /// which selects the registry store.
            /// </summary>
            public T Run<T>(string appSettings, Func<Isolated, T> job)
            {
                string config = Path.Combine(Dir, "app.config"), cwd = Directory.GetCurrentDirectory();
                File.WriteAllText(config, "<configuration><appSettings>" + appSettings + "</appSettings></configuration>");
                string registryPath = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
                // Set before the domain is created so that code in the domain sees the sandbox
                // registry; the previous value is kept for the finally block.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
                AppDomain domain = AppDomain.CreateDomain("jt-glob", null, new AppDomainSetup { ApplicationBase = Dir, ConfigurationFile = config });
                try
                {
                    // The result crosses the domain boundary; every test here returns strings or
                    // string arrays.
                    return job((Isolated)domain.CreateInstanceAndUnwrap(typeof(Isolated).Assembly.FullName, typeof(Isolated).FullName));
                }
                finally
                {
                    // The domain is unloaded first; then the environment variable is restored (a
                    // null value removes it) along with the process-wide working directory.
                    AppDomain.Unload(domain);
                    Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryPath);
                    Directory.SetCurrentDirectory(cwd);
                }
            }

            /// <summary>
            /// Deletes the copied files, the config files and the registry folder recursively.
            /// </summary>
            public void Dispose() => Directory.Delete(Dir, true);
        }

        [Fact]
        public void ResourceHelper_ReadsKnownMissingAndCultureStrings()
        {
            using (var sandbox = new Sandbox())
            {
                // An empty appSettings block is enough here, since string lookup does not depend
                // on the settings store.
                string[] texts = sandbox.Run("", isolated => isolated.Strings());
                Assert.Equal(new[] { "Carregando...", "* NFD: NoSuchKey *", "Save", "Aviso", "Save - Error", "Salvar, Erro", "Save, Error", "True|False" }, texts);
            }
            // The neutral strings beside the test's own JalvaTec.Core.dll, as MPSDesktop reads them.
            Assert.Equal("Carregando...", ResourceHelper.GetString("GPVLoading", CultureInfo.InvariantCulture));

            // A reader used in a using block is disposed once more by its finalizer.
            var reader = new SatelliteAssemblyReader();
            // After the using block disposes the reader, the explicit Dispose below calls it
            // again, so the test fails if a repeated Dispose throws.
            using (reader)
                Assert.Equal("Salvar", reader.GetString("GPVSave", CultureInfo.InvariantCulture));
            reader.Dispose();
        }

        [Fact]
        public void GlobalizationSettings_RegistryStore_KeepsCulturesInTheRegistry()
        {
            using (var sandbox = new Sandbox())
            {
                // No tormeTroConfigFile: the registry store, here Mono's file-backed registry in the sandbox.
                string[] first = sandbox.Run("", isolated => isolated.Settings("fr-FR", "en-US"));
                // first[0] is not checked; first[1] holds the thread cultures after the setters
                // and first[2] holds the values the properties read back.
                Assert.Equal(new[] { "en-US|fr-FR", "fr-FR|en-US" }, new[] { first[1], first[2] });
                // Mono's registry keeps each key as a values.xml file under the sandbox's registry
                // folder.
                Assert.True(File.Exists(Path.Combine(sandbox.Registry, "LocalMachine/software/jalvatec/framework/globalization/values.xml")));

                // A new domain reads them back from the files; stored names are trimmed, a bad one gives the thread's culture.
                string[] second = sandbox.Run("", isolated => new[] {
                    isolated.Settings(null, null)[0], isolated.RegionalFormatsStored(" de-DE "), isolated.RegionalFormatsStored("xx-Nowhere") });
                // All three calls run in one new domain, so "xx-Nowhere" falls back to fr-FR,
                // which InitializeCulture had just applied from the store.
                Assert.Equal(new[] { "en-US|fr-FR", "de-DE", "fr-FR" }, second);
            }
        }

        [Fact]
        public void GlobalizationSettings_ConfigStore_ReadsAndWritesGlobKeys()
        {
            using (var sandbox = new Sandbox())
            {
                // The padded " fr-FR " checks that values read from this file are trimmed, as the
                // stored result "en-US|fr-FR" shows.
                string server = Path.Combine(sandbox.Dir, "tormeTro.config");
                File.WriteAllText(server, "<configuration><appSettings><add key=\"glob_RegionalFormats\" value=\" fr-FR \" />"
                    + "<add key=\"glob_LocalizeLanguage\" value=\"en-US\" /></appSettings></configuration>");
                string[] result = sandbox.Run("<add key=\"tormeTroConfigFile\" value=\"" + server + "\" />",
                    isolated => isolated.Settings("de-DE", "es-ES"));
                string written = File.ReadAllText(server);
                // The setters rewrite the glob_ keys in the file named by tormeTroConfigFile, not
                // in the domain's own app.config.
                Assert.Contains("key=\"glob_RegionalFormats\" value=\"de-DE\"", written);
                Assert.Contains("key=\"glob_LocalizeLanguage\" value=\"es-ES\"", written);
                Assert.Equal(new[] { "en-US|fr-FR", "es-ES|de-DE", "de-DE|es-ES" }, result);
                Assert.False(Directory.Exists(sandbox.Registry));
            }
        }

        [Fact]
        public void GlobalizationForms_LocalizesFormFromTags()
        {
            // No sandbox is used, so the strings come from the Resources beside the test's own
            // JalvaTec.Core.dll.
            using (var form = new Form { Tag = "GPVConfiguration", Menu = new MainMenu() })
            {
                // The label's Text "x" is replaced from its Tag; the panel has no Tag, yet its
                // child button is still localized.
                var label = new Label { Tag = "GPVMPSAddress", Text = "x" };
                var button = new Button { Tag = "GPVSave" };
                var panel = new Panel();
                panel.Controls.Add(button);
                var tabs = new TabControl();
                var page = new TabPage { Tag = "GPVUpdates" };
                var check = new CheckBox { Tag = "GPVOther" };
                page.Controls.Add(check);
                tabs.TabPages.Add(page);
                var list = new ListView();
                // Column headers, list items and subitems, and menu items use their text as the
                // key; tree nodes use their Tag.
                list.Columns.Add("GPVError");
                list.Items.Add(new ListViewItem(new[] { "Version", "Level" }));
                var tree = new TreeView();
                tree.Nodes.Add(new TreeNode("x") { Tag = "GPVWarning" });
                form.Menu.MenuItems.Add("GPVUpdates");
                form.Controls.AddRange(new Control[] { label, panel, tabs, list, tree });

                GlobalizationForms.LocalizeResources(form);

                Assert.Equal(new[] { "Configurações", "Endereço do MPS", "Salvar", "Atualizações", "Outro", "Erro", "Versão", "Nível", "Aviso", "Atualizações" },
                    new[] { form.Text, label.Text, button.Text, page.Text, check.Text, list.Columns[0].Text, list.Items[0].Text,
                        list.Items[0].SubItems[1].Text, tree.Nodes[0].Text, form.Menu.MenuItems[0].Text });
            }
        }

        /// <summary>JalvaTec.Core/WebSite served as its README says: fastcgi-mono-server4 on 127.0.0.1:18401 behind nginx
        /// on 127.0.0.1:18400 (nginx.conf of the site), from a copy whose bin/ holds the built JalvaTec.Core.dll.</summary>
        [Fact]
        public void GlobalizationHttpModule_SetsCulturesFromBrowserCookieAndSession()
        {
            using (var sandbox = new Sandbox())
            {
                // The server's own settings (registry store): what a browser with no known language gets.
                sandbox.Run("", isolated => isolated.Settings("pt-BR", "pt-BR"));
                string site = Path.Combine(sandbox.Dir, "site"), bin = Path.Combine(site, "bin");
                string source = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test output until it finds a folder with a JalvaTec.Core
                // subfolder. TrimEnd is needed because BaseDirectory ends in a slash, and
                // GetDirectoryName would otherwise return the same folder.
                while (!Directory.Exists(Path.Combine(source, "JalvaTec.Core")))
                    source = Path.GetDirectoryName(source.TrimEnd('/'));
                CopyFolder(Path.Combine(source, "JalvaTec.Core", "WebSite"), site);
                CopyFolder(Path.Combine(sandbox.Dir, "Resources"), Path.Combine(bin, "Resources"));
                // Overwrites any DLL in the copied site so the server runs the build under test.
                File.Copy(Path.Combine(sandbox.Dir, "JalvaTec.Core.dll"), Path.Combine(bin, "JalvaTec.Core.dll"), true);

                // The fastcgi backend listens on 18401, and nginx on 18400 forwards requests to
                // it.
                var fastCgi = new ProcessStartInfo("/usr/bin/fastcgi-mono-server4", "--applications=/:" + site + " --socket=tcp:127.0.0.1:18401") { UseShellExecute = false };
                fastCgi.EnvironmentVariables["MONO_REGISTRY_PATH"] = sandbox.Registry;
                using (Process host = Process.Start(fastCgi))
                using (Process front = Process.Start(new ProcessStartInfo("/usr/sbin/nginx", "-p " + site + "/ -c nginx.conf -g \"pid " + site + "/nginx.pid;\"") { UseShellExecute = false }))
                {
                    try
                    {
                        string text = null;
                        // Polls every 500 ms for up to 90 seconds; each WebException means the
                        // servers are not ready yet.
                        for (var watch = Stopwatch.StartNew(); text == null && watch.Elapsed < TimeSpan.FromSeconds(90); Thread.Sleep(500))
                        {
                            try { text = Get("es-ES,en-US;q=0.8", null, out _); } catch (WebException) { }
                        }
                        // The first language with strings of its own wins; its cultures stay in the session.
                        Assert.Equal("Loading...|en-US|en-US", Get("es-ES,en-US;q=0.8", null, out string session));
                        // Once the session holds en-US, the pt-BR header no longer changes the
                        // result.
                        Assert.Equal("Loading...|en-US|en-US", Get("pt-BR", session, out _));
                        // The culture cookie sets the formats culture (fr-FR) and the UI culture
                        // (en-US) separately.
                        Assert.Equal("Loading...|en-US|fr-FR", Get("pt-BR", "JalvaTec.Core.Globalization=CurrentCulture=fr-FR&CurrentUICulture=en-US", out _));
                        // pt-BR has no strings file of its own, and the result matches the pt-BR
                        // server settings written at the start.
                        Assert.Equal("Carregando...|pt-BR|pt-BR", Get("pt-BR", null, out _));
                        // A bare language with no culture of its doubled form ("en-EN") gets them too.
                        Assert.Equal("Carregando...|pt-BR|pt-BR", Get("en", null, out _));
                    }
                    finally
                    {
                        // nginx is stopped before its backend; any process still running after 15
                        // seconds is killed.
                        foreach (Process p in new[] { front, host })
                        {
                            // TERM lets nginx's master end its workers.
                            using (Process kill = Process.Start("/bin/kill", "-TERM " + p.Id)) kill.WaitForExit();
                            if (!p.WaitForExit(15000)) p.Kill();
                        }
                    }
                }
            }
        }

        /// <summary>Returns the localized label, the UI culture and the formats culture the page shows.</summary>
        static string Get(string acceptLanguage, string cookie, out string sessionCookie)
        {
            // Requests go through nginx on 18400, never straight to the fastcgi port.
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:18400/Default.aspx");
            request.Timeout = 60000;
            request.Headers["Accept-Language"] = acceptLanguage;
            if (cookie != null) request.Headers["Cookie"] = cookie;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string page = reader.ReadToEnd();
                // With no Set-Cookie header, or no session id in it, the match is empty and
                // sessionCookie becomes "", not null.
                sessionCookie = Regex.Match(response.Headers["Set-Cookie"] ?? "", "ASP.NET_SessionId=[^;]*").Value;
                // Reads the text of the element with the given id up to the first '<'; a missing
                // id gives "".
                Func<string, string> span = id => Regex.Match(page, "id=\"" + id + "\">([^<]*)<").Groups[1].Value;
                return span("Loading") + "|" + span("ui") + "|" + span("formats");
            }
        }

        /// <summary>
        /// Copies recursively and overwrites existing files, so a copy made into a filled folder
        /// replaces what is already there.
        /// </summary>
        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }
}
