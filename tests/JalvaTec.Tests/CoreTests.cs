/*
 * Tests JalvaTec.Core's memory caches and their store-backed wrapper, the XML settings document,
 * the two configuration singletons, time-zone conversion and the mapping of SQL errors to resource
 * messages, using xUnit. xUnit builds one CoreTests per test, so the constructor gives each test a
 * fresh temporary folder, and Dispose deletes that folder with its contents. The singleton tests
 * run their job in a new AppDomain whose .config is written by WriteConfig. The job's answer comes
 * back through the domain's "result" data, and Setting then reads the files to see what the code
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using JalvaTec.Core.Caching;
using JalvaTec.Core.ConfigurationDocument;
using JalvaTec.Core.ConfigurationFiles;
using JalvaTec.Core.Date;
using JalvaTec.Core.Exceptions;
using JalvaTec.Core.Globalization;
using Xunit;

namespace JalvaTec.Tests
{
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// A Guid in "N" form (32 hex digits, no hyphens) makes the folder unique to this instance,
        /// so tests never see each other's files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "jalvatec-core-" + Guid.NewGuid().ToString("N"));

        public CoreTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The first collection and the wait for finalizers clear what is unreachable; the second
        /// pass frees objects that only became unreachable once their finalizers had run, so weak
        /// references to them read as dead before a test checks.
        /// </summary>
        static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        [Fact]
        public void StrongCacheAddsReadsEnumeratesAndRemoves()
        {
            using (ICache<string, string> cache = new StrongMemoryCache<string, string>())
            {
                cache.Add("a", "1");
                cache.Add("b", "2");
                // Adding a key that is already there neither throws nor replaces the data: "a"
                // still reads "1" below.
                cache.Add("a", "other");
                Assert.Equal("1", cache.GetData("a"));
                Assert.True(cache.TryGetData("b", out string b) && b == "2");
                Assert.Equal(new[] { "a=1", "b=2" }, cache.Select(i => i.Key + "=" + i.Data).OrderBy(s => s));
                cache.Remove("a");
                Assert.False(cache.ContainsKey("a"));
                Assert.Equal(1, cache.Count);
            }
        }

        [Fact]
        public void WeakCacheKeepsEntriesWhileTheirDataLives()
        {
            using (ICache<string, object> cache = new WeakMemoryCache<string, object>())
            {
                object held = new object[] { "kept" };
                // The same object is stored under two keys, so "removed" can go only through
                // Remove, never through collection, while held keeps its data alive.
                cache.Add("held", held);
                cache.Add("removed", held);
                // Added on a thread that ends, so no stack slot of this one can still point at the data.
                var adder = new Thread(() => cache.Add("unheld", new object[] { "dropped" }));
                adder.Start();
                adder.Join();
                Collect();
                Assert.True(cache.ContainsKey("held"));
                Assert.Same(held, cache["held"]);
                // Once its data has been collected, an entry is reported as missing by TryGetData.
                Assert.False(cache.TryGetData("unheld", out object gone));
                cache.Remove("removed");
                // Null items are skipped, so an enumerator that yields null for collected entries
                // still passes; only "held" may remain, since "removed" was removed and "unheld"
                // was collected.
                Assert.Equal(new[] { "held" }, cache.Where(i => i != null).Select(i => i.Key));
                GC.KeepAlive(held);
            }
        }

        /// <summary>
        /// An in-memory store that counts Select calls, so a test can tell a read served by the
        /// cache from one that went to the store; Select gives null for a missing key.
        /// </summary>
        class Store : ICacheStoreAdapter<int, string>
        {
            public readonly Dictionary<int, string> Rows = new Dictionary<int, string>();
            public int Selects;
            public void Insert(int key, string data) => Rows.Add(key, data);
            public void Delete(int key) => Rows.Remove(key);
            public void Update(int key, string data) => Rows[key] = data;
            public string Select(int key) { Selects++; return Rows.TryGetValue(key, out string data) ? data : null; }
            public Dictionary<int, string> SelectAll() => new Dictionary<int, string>(Rows);
        }

        [Fact]
        public void SmartCacheSyncReadsMissesFromItsStoreAndWritesThroughIt()
        {
            var store = new Store();
            store.Rows[1] = "one";
            using (var sync = new SmartCacheSync<int, string>(new StrongMemoryCache<int, string>(), store))
            {
                Assert.True(sync.TryGetData(1, out string one) && one == "one");
                // The second read of key 1 is served by the cache, so the store has been read only
                // once.
                Assert.True(sync.TryGetData(1, out one));
                Assert.Equal(1, store.Selects);
                Assert.False(sync.TryGetData(2, out string missing));

                // Each write goes to both the store and the cache: after inserting 2, updating 1
                // and deleting 2, the store holds only 1 = "uno", and the cache agrees.
                sync.Insert(2, "two");
                sync.Update(1, "uno");
                sync.Delete(2);
                Assert.Equal(new Dictionary<int, string> { { 1, "uno" } }, store.Rows);
                Assert.Equal("uno", sync.CachedData[1]);
                Assert.False(sync.CachedData.ContainsKey(2));
            }
        }

        [Fact]
        public void ConfigDocumentDefaultsReadsAndWritesBack()
        {
            string file = Path.Combine(_dir, "settings.xml");
            // The file does not exist yet, so each read gives its default.
            Assert.Equal("localhost", ConfigDocument.GetValue(file, "Server", "localhost"));
            Assert.Equal("3050", ConfigDocument.GetValue(file, "Port", "3050"));
            ConfigDocument.SetValue(file, "Server", "db1");
            Assert.Equal("db1", ConfigDocument.GetValue(file, "Server", "ignored"));
            // Port was never set, yet a read without a default finds "3050": the earlier read with
            // a default wrote it into the file.
            Assert.Equal("3050", ConfigDocument.GetValue(file, "Port"));
            Assert.Contains("<Server>db1</Server>", File.ReadAllText(file));
        }

        [Fact]
        public void ConfigDocumentReadsAKeyGivenWithSurroundingSpaces()
        {
            string file = Path.Combine(_dir, "settings.xml");
            ConfigDocument.SetValue(file, "Server", "db1");
            Assert.Equal("db1", ConfigDocument.GetValue(file, " Server ", "ignored"));
        }

        // The program's own settings are the .config of its AppDomain: each run gets a domain of its own
        // with a config file made here, so the singletons and the files touched are this test's alone.
        static string[] RunInDomain(string configFile, CrossAppDomainDelegate job)
        {
            // The current directory belongs to the whole process, so anything the job changes in
            // the other domain is put back in finally.
            string cwd = Environment.CurrentDirectory;
            // The new domain shares the test's ApplicationBase, so it loads the same assemblies,
            // but it reads configFile as its own .config.
            AppDomain domain = AppDomain.CreateDomain("config", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile,
            });
            try
            {
                // Both jobs are static methods, so DoCallBack needs no object from this domain;
                // each job leaves its answer with SetData("result"), and the string[] is copied
                // back across.
                domain.DoCallBack(job);
                return (string[])domain.GetData("result");
            }
            finally
            {
                // Unloading drops the domain together with the configuration singletons made in
                // it, so the next run starts with fresh ones.
                AppDomain.Unload(domain);
                Environment.CurrentDirectory = cwd;
            }
        }

        static string WriteConfig(string path, params string[] settings)
        {
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <appSettings>\n" +
                string.Concat(settings.Select(s => "    " + s + "\n")) + "  </appSettings>\n</configuration>\n");
            return path;
        }

        /// <summary>
        /// Reads the file itself through a mapped configuration, not through this domain's
        /// settings; a missing key gives null.
        /// </summary>
        static string Setting(string file, string key) => ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value;

        static void UseLocalConfiguration()
        {
            // Runs in the other domain: Debug comes from the file ("true" reads back as "True"),
            // and TotalThreads is missing, so it falls back to 4. Debug is then written as false.
            var config = LocalConfiguration.Instance;
            AppDomain.CurrentDomain.SetData("result", new[]
            {
                config.GetValue(BasicLocalConfigurationKeys.Debug, false).ToString(),
                config.GetValue(BasicLocalConfigurationKeys.TotalThreads, 4).ToString(),
            });
            config.SetValue(BasicLocalConfigurationKeys.Debug, false);
        }

        [Fact]
        public void LocalConfigurationReadsDefaultsAndWritesTheProgramsConfig()
        {
            string local = WriteConfig(Path.Combine(_dir, "program.exe.config"), "<add key=\"Debug\" value=\"true\" />");
            Assert.Equal(new[] { "True", "4" }, RunInDomain(local, UseLocalConfiguration));
            // TotalThreads is in the file now only because reading it with a default wrote the
            // default back.
            Assert.Equal("4", Setting(local, "TotalThreads"));
            Assert.Equal("False", Setting(local, "Debug"));
        }

        static void UseServerConfiguration()
        {
            // The local .config names the server file through tormeTroConfigFile; the timeout
            // comes from there (60), and misc_Version falls back to "1.0".
            var config = ServerConfiguration.Instance;
            AppDomain.CurrentDomain.SetData("result", new[]
            {
                config.GetValue(BasicServerConfigurationKeys.db_CommandTimeout, 30).ToString(),
                config.GetValue(BasicServerConfigurationKeys.misc_Version, "1.0"),
            });
            config.SetValue(BasicServerConfigurationKeys.db_CommandTimeout, "90");
        }

        [Fact]
        public void ServerConfigurationReadsDefaultsAndWritesTheFileNamedByTheLocalConfig()
        {
            string server = WriteConfig(Path.Combine(_dir, "tormeTro.config"), "<add key=\"db_CommandTimeout\" value=\"60\" />");
            string local = WriteConfig(Path.Combine(_dir, "program.exe.config"), "<add key=\"tormeTroConfigFile\" value=\"" + server + "\" />");
            Assert.Equal(new[] { "60", "1.0" }, RunInDomain(local, UseServerConfiguration));
            Assert.Equal("1.0", Setting(server, "misc_Version"));
            Assert.Equal("90", Setting(server, "db_CommandTimeout"));
            Assert.Null(Setting(local, "misc_Version"));
        }

        // Windows zone ids come from the stand-in folder stubs/WindowsTimeZones, through TZDIR when it is not set.
        [Fact]
        public void ToUTCConvertsFromANumberedWindowsZone()
        {
            string previous = Environment.GetEnvironmentVariable("TZDIR");
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // When TZDIR is unset, the loop walks up from the test's base folder until it finds
            // one holding stubs/WindowsTimeZones.
            while (previous == null && !Directory.Exists(Path.Combine(dir, "stubs", "WindowsTimeZones")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            try
            {
                Environment.SetEnvironmentVariable("TZDIR", previous ?? Path.Combine(dir, "stubs", "WindowsTimeZones"));
                // The expected value puts the zone numbered 24 three hours behind UTC on this
                // date: 10:00 local becomes 13:00 UTC.
                Assert.Equal(new DateTime(2024, 6, 1, 13, 0, 0), DateTimeHelper.ToUTC(new DateTime(2024, 6, 1, 10, 0, 0), 24));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZDIR", previous);
            }
        }

        [Fact]
        public void HandleExceptionTakesItsMessageFromResources() =>
            Assert.Equal("Erro no banco de dados.", new HandleException("ERRO_NO_BANCO_DE_DADOS").Message);

        static SqlException SqlError(int number)
        {
            // SqlException and SqlError have no public constructors, so the error, its collection
            // and the exception are all built through non-public members found by reflection.
            var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            // Uses SqlError's constructor with the fewest parameters. Its first argument is taken
            // to be the error number; strings get "test", other value types their default and
            // references null.
            ConstructorInfo ctor = typeof(SqlError).GetConstructors(flags).OrderBy(c => c.GetParameters().Length).First();
            object[] args = ctor.GetParameters().Select((p, i) => i == 0 ? number : p.ParameterType == typeof(string) ? "test"
                : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            typeof(SqlErrorCollection).GetMethod("Add", flags).Invoke(errors, new[] { ctor.Invoke(args) });
            return (SqlException)typeof(SqlException).GetMethods(flags)
                .Single(m => m.Name == "CreateException" && m.GetParameters().Length == 2).Invoke(null, new object[] { errors, "" });
        }

        /// <summary>
        /// Each error number maps to its own resource key: 17, 4060 and 18456 give the three
        /// messages listed, and the original exception stays as InnerException.
        /// </summary>
        [Theory]
        [InlineData(17, "BANCO_DE_DADOS_PARADO")]
        [InlineData(4060, "IP_ERRADO_DO_BANCO_DE_DADOS")]
        [InlineData(18456, "ERRO_NO_BANCO_DE_DADOS")]
        public void TreatExceptionMapsSqlErrorNumbersToMessages(int number, string key)
        {
            SqlException sql = SqlError(number);
            HandleException handled = HandleException.TreatException(sql);
            Assert.Equal(ResourceHelper.GetString(key), handled.Message);
            Assert.DoesNotContain("NFD", handled.Message);
            Assert.Same(sql, handled.InnerException);
        }
    }
}
