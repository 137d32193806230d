/*
 * Tests the resource-translation manager without a database. An in-memory IGlobalizationStore
 * serves the dataset that Culture builds for each culture and records every call it receives as a
 * string. The tests compare those strings with the expected calls. They cover the typed dataset's
 * relations and change tracking, reading through ManagerReader, the static manager cache, CSV
 * export and import, and writing ResX, JSON and compiled .resources files. DBGlobalizationStore is
 * pointed at a local address where no server listens, so its paths that reach the database fail
 * quickly. Dispose clears the static cache and the temp folder, so one test's manager never
 * reaches the next test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using JalvaTec.Core.DataAccess;
using JalvaTec.Core.Exceptions;
using JalvaTec.Core.Globalization;
using JalvaTec.Core.Globalization.Manager;
using JalvaTec.Core.Logs;
using Xunit;

namespace JalvaTec.Tests
{
    /// <summary>
    /// The globalization manager without SQL Server: the typed dataset, ManagerReader, CSV export and
    /// import, resource files, and the store's own paths that end before the database.
    /// </summary>
    public class GlobalizationManagerTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each instance's exported and generated files apart, so the file-count
        /// asserts see only this test's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "jt-globmanager-" + Guid.NewGuid().ToString("N"));

        public GlobalizationManagerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The cache is static, so a manager added by one test would otherwise stay for every
            // later test.
            ResourcesCultureManager.ResetCache();
            Directory.Delete(_dir, true);
        }

        /// <summary>One culture's translations as the database procedures give them.</summary>
        private static ResourcesCultureDataset Culture(string name)
        {
            // Every culture shares four Resources rows: ids 1 and 4 are strings, 2 is a concept
            // and 3 is an event. pt-BR translates all four, en-US translates all but 4 ("Bye"),
            // and any other culture gets only string 1, whose text is the culture name.
            ResourcesCultureDataset ds = new ResourcesCultureDataset();
            ds.Resources.Rows.Add(1, "Hello", (short)ResourceType.ResourceString);
            ds.Resources.Rows.Add(2, "Client", (short)ResourceType.ResourceConcept);
            ds.Resources.Rows.Add(3, "Saved", (short)ResourceType.ResourceEvent);
            ds.Resources.Rows.Add(4, "Bye", (short)ResourceType.ResourceString);
            if (name == "pt-BR")
            {
                // The ';' inside the text checks that export and import keep the field separator
                // out of the data.
                ds.ResourceCultureString.Rows.Add(1, "Olá; mundo");
                ds.ResourceCultureString.Rows.Add(4, "Tchau");
                ds.ResourceCultureConcept.Rows.Add(2, "Cliente", "Clientes", "Cliente final", "Clientes finais", "Quem compra");
                ds.ResourceCultureEvent.Rows.Add(3, 1001, "Gravado", "http://help/1001", 4, (byte)6);
            }
            else if (name == "en-US")
            {
                ds.ResourceCultureString.Rows.Add(1, "Hello; world");
                ds.ResourceCultureConcept.Rows.Add(2, "Client", "Clients", "End client", "End clients", "Who buys");
                ds.ResourceCultureEvent.Rows.Add(3, 1001, "Saved", "http://help/1001", 4, (byte)6);
            }
            else
            {
                // At least one string: Mono's ResXResourceWriter cannot close an empty file.
                ds.ResourceCultureString.Rows.Add(1, name);
            }
            // AcceptChanges marks every row Unchanged, so GetChanges returns null until a test
            // edits a row.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>A store as a caller hands one in: translations in memory, calls recorded.</summary>
        private sealed class MemoryStore : IGlobalizationStore
        {
            /// <summary>
            /// Calls keeps the calls in the order they arrive, and the tests compare that order.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// This keeps the very dataset passed to UpdateResources, so a test can assert Same.
            /// </summary>
            public ResourcesCultureDataset Updated;

            public ResourcesCultureDataset RetrieveResources(CultureInfo culture, string namespaceName)
            {
                Calls.Add("Retrieve " + culture.Name + " " + namespaceName);
                // fr-FR fails, which shows that ManagerReader falls back to the neutral pt-BR
                // text.
                if (culture.Name == "fr-FR")
                {
                    throw new InvalidOperationException("culture not reachable");
                }
                return Culture(culture.Name);
            }

            /// <summary>
            /// Only string exports get rows; concept and event exports get a table with these four
            /// columns and no rows.
            /// </summary>
            public DataSet RetrieveResourcesTranslation(ResourceType resourceType, CultureInfo culture, ResourceStatus resourceStatus, string namespaceName)
            {
                // The layout of proc_Export_ResourcesCulture for strings; the other types come empty.
                DataTable table = new DataTable();
                foreach (string column in new[] { "ResourceID", "ResourceKey", "StringTextNeutral", "StringTextTranslated" })
                {
                    table.Columns.Add(column, column == "ResourceID" ? typeof(int) : typeof(string));
                }
                if (resourceType == ResourceType.ResourceString)
                {
                    // pt-BR acts as the neutral text, and each of its string rows is paired by id
                    // with the requested culture. A missing translation gives "", so for en-US id
                    // 4 exports as Tchau with an empty translation.
                    ResourcesCultureDataset neutral = Culture("pt-BR"), translated = Culture(culture.Name);
                    foreach (ResourcesCultureDataset.ResourceCultureStringRow row in neutral.ResourceCultureString.Rows)
                    {
                        ResourcesCultureDataset.ResourceCultureStringRow other = translated.ResourceCultureString.FindByResourceID(row.ResourceID);
                        table.Rows.Add(row.ResourceID, row.ResourcesRow.ResourceKey, row.StringText, other == null ? "" : other.StringText);
                    }
                }
                DataSet result = new DataSet();
                result.Tables.Add(table);
                return result;
            }

            public int SetCulture(int cultureID, string cultureInfo, string cultureDescription)
            {
                Calls.Add("SetCulture " + cultureID + " " + cultureInfo);
                // The id is returned unchanged, so the import goes on with the culture id it asked
                // for.
                return cultureID;
            }

            public bool UpdateStringCulture(int cultureID, int resourceID, string stringTextNeutral, string stringTextTranslated)
            {
                // Each call is recorded as "String culture id [neutral] [translated]", so the
                // tests can check the texts after import has unescaped them.
                Calls.Add("String " + cultureID + " " + resourceID + " [" + stringTextNeutral + "] [" + stringTextTranslated + "]");
                // An empty translation is refused, as the database refuses a changed neutral text.
                return stringTextTranslated.Length > 0;
            }

            public void UpdateResources(ResourcesCultureDataset resources, CultureInfo culture, int namespaceID, string namespacesList)
            {
                // The call's arguments are kept for the asserts; nothing else happens.
                Updated = resources;
                Calls.Add("UpdateResources " + culture.Name + " " + namespaceID + " " + namespacesList);
            }

            /// <summary>
            /// These members are never reached by the tests, so any call to one fails the test.
            /// </summary>
            public DataTable RetrieveResourcesNeutralJoin(CultureInfo cultureNeutral, string namespaceName, bool isTranslation) => throw new NotSupportedException();
            public DataTable RetrieveOthersCultures(CultureInfo cultureNeutral, int resourceID, ResourceType resourceType) => throw new NotSupportedException();
            public void NamespaceUpdate(int resourceID, int namespaceID, string namespacesList) => throw new NotSupportedException();
            public bool UpdateConceptCulture(int cultureID, int resourceID, string a, string b, string c, string d, string e, string f, string g, string h, string i, string j) => throw new NotSupportedException();
            public bool UpdateEventCulture(int cultureID, int resourceID, string eventMessageNeutral, string eventMessageTranslated) => throw new NotSupportedException();
            public bool UpdateEventCulture(int cultureID, int resourceID, string eventMessageNeutral, string eventMessageTranslated, System.Diagnostics.EventLogEntryType eventEntryType, LogLevel eventLevel, int eventNumber, string eventHelpLink) => throw new NotSupportedException();
            public void Dispose() { }
        }

        [Fact]
        public void Dataset_GivesTypedRowsTheirResourceAndOnlyItsChanges()
        {
            ResourcesCultureDataset ds = Culture("pt-BR");

            // The Resources table is the dataset's first table.
            Assert.Same(ds.Resources, ds.Tables[0]);
            ResourcesCultureDataset.ResourceCultureConceptRow concept = ds.ResourceCultureConcept.FindByResourceID(2);
            Assert.Equal("Clientes finais", concept.FullNamePlural);
            Assert.Equal("Client", concept.ResourcesRow.ResourceKey);
            Assert.Equal((short)ResourceType.ResourceConcept, concept.ResourcesRow.ResourceType);
            Assert.Equal(1001, ds.ResourceCultureEvent.FindByResourceID(3).EventNumber);
            // Id 2 is a concept, so it has no string row.
            Assert.Null(ds.ResourceCultureString.FindByResourceID(2));
            Assert.Null(ds.GetChanges());

            ds.ResourceCultureString.FindByResourceID(4).StringText = "Até logo";
            ResourcesCultureDataset changes = ds.GetChanges();

            // GetChanges copies only the edited string row, yet its parent Resources row can still
            // be reached through the relation.
            ResourcesCultureDataset.ResourceCultureStringRow changed = Assert.Single(changes.ResourceCultureString.Rows.Cast<ResourcesCultureDataset.ResourceCultureStringRow>());
            Assert.Equal(DataRowState.Modified, changed.RowState);
            Assert.Equal("Bye", changed.ResourcesRow.ResourceKey);
            // Tables with no edits come back empty in the changes copy.
            Assert.Empty(changes.ResourceCultureConcept.Rows);
        }

        [Fact]
        public void DeletedResource_IsReachedWithItsOriginalIdFromTheChanges()
        {
            ResourcesCultureDataset ds = Culture("pt-BR");
            // Deleting the parent Resources row also marks its child string row Deleted, as the
            // next asserts show.
            ds.ResourceCultureString.FindByResourceID(4).ResourcesRow.Delete();

            // What DBGlobalizationStore.UpdateResources reads to call proc_Resources_Remove.
            ResourcesCultureDataset.ResourceCultureStringRow deleted = ds.GetChanges().ResourceCultureString[0];

            Assert.Equal(DataRowState.Deleted, deleted.RowState);
            Assert.NotNull(deleted.ResourcesRow);
            Assert.Equal(DataRowState.Deleted, deleted.ResourcesRow.RowState);
            // The deleted row still gives 4 as its ResourceID, which is the value the removal
            // needs.
            Assert.Equal(4, deleted.ResourcesRow.ResourceID);
        }

        [Fact]
        public void DBStore_UpdateResourcesWithNothingChanged_ReturnsWithoutTheDatabase()
        {
            // No server listens there: any database call would fail.
            using (DBGlobalizationStore store = new DBGlobalizationStore(DataBaseProviders.SQLServer, "Data Source=127.0.0.1;Initial Catalog=JalvaTec;Connect Timeout=1"))
            {
                ResourcesCultureDataset resources = Culture("pt-BR");
                // With no pending changes the store must return before it connects; a connection
                // attempt would fail within the one-second timeout.
                store.UpdateResources(resources, new CultureInfo("pt-BR"), 1, "1");
                // The dataset is still unchanged.
                Assert.Null(resources.GetChanges());
            }
        }

        [Fact]
        public void DBStore_UpdateResourcesThatFail_KeepsTheEditsAndTheNewTranslationPending()
        {
            // en-US has no string 4, so this leaves one Modified row (id 1) and one Added row (id
            // 4).
            ResourcesCultureDataset resources = Culture("en-US");
            resources.ResourceCultureString.FindByResourceID(1).StringText = "Hi";
            resources.ResourceCultureString.Rows.Add(4, "Bye");
            // Each row the store cannot write shows a message box: close them. (A quit message an
            // earlier test left on this thread may end them before they show.)
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // A Forms timer ticks on this thread, and the modal loop of a message box keeps
                // those ticks coming while the box is shown.
                timer.Tick += (sender, e) =>
                {
                    // The matching boxes are copied with ToList before closing, so OpenForms does
                    // not change during enumeration.
                    foreach (System.Windows.Forms.Form box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                    {
                        box.Close();
                    }
                };
                timer.Start();
                // No server listens there: every database call fails.
                using (DBGlobalizationStore store = new DBGlobalizationStore(DataBaseProviders.SQLServer, "Data Source=127.0.0.1;Initial Catalog=JalvaTec;Connect Timeout=1"))
                {
                    store.UpdateResources(resources, new CultureInfo("en-US"), 1, "1");
                }
            }

            // A failed write leaves the row states as they were, so the edits remain pending for a
            // later try.
            Assert.Equal(DataRowState.Modified, resources.ResourceCultureString.FindByResourceID(1).RowState);
            Assert.Equal(DataRowState.Added, resources.ResourceCultureString.FindByResourceID(4).RowState);
        }

        /// <summary>
        /// Each case shows one rule. A concept key alone gives its first text. "Key.Field" picks a
        /// field. An event number comes back as text. A quoted literal joined with + is
        /// concatenated with the key's text. fr-FR, whose retrieval throws, falls back to the pt-BR
        /// text.
        /// </summary>
        [Theory]
        [InlineData("Hello", "en-US", "Hello; world")]
        [InlineData("Client", "en-US", "Client")]
        [InlineData("Client.FullNamePlural", "en-US", "End clients")]
        [InlineData("Saved", "pt-BR", "Gravado")]
        [InlineData("Saved.EventNumber", "en-US", "1001")]
        [InlineData("'literal' + Hello", "pt-BR", "literalOlá; mundo")]
        [InlineData("Hello", "fr-FR", "Olá; mundo")]
        public void ManagerReader_ReadsTheCultureThroughTheManager(string resourceString, string culture, string expected)
        {
            MemoryStore store = new MemoryStore();
            // The manager is built with namespace id 1 and namespace name "JalvaTec.Core".
            ManagerReader reader = new ManagerReader(new ResourcesCultureManager(store, 1, "JalvaTec.Core"));

            Assert.Equal(expected, reader.GetString(resourceString, new CultureInfo(culture)));
            // The store was asked for the requested culture even when that call failed.
            Assert.Contains("Retrieve " + culture + " JalvaTec.Core", store.Calls);
        }

        [Fact]
        public void ManagerReader_UnknownOrUntranslatedKeyThrows()
        {
            ManagerReader reader = new ManagerReader(new ResourcesCultureManager(new MemoryStore(), 1, "JalvaTec.Core"));
            CultureInfo english = new CultureInfo("en-US");

            // "Bye" exists but has no en-US string; "Nothing" is not a resource at all. Each case
            // gives its own message.
            Assert.Equal("Não traduzido", Assert.Throws<HandleException>(() => reader.GetString("Bye", english)).Message);
            Assert.Equal("Recurso Inexistente", Assert.Throws<HandleException>(() => reader.GetString("Nothing", english)).Message);
        }

        [Fact]
        public void GetCache_GivesTheAddedManagerAndThrowsWhenThereIsNone()
        {
            // The cache is cleared first, because other tests in this class may have added a
            // manager.
            ResourcesCultureManager.ResetCache();
            Assert.Throws<ApplicationException>(() => ResourcesCultureManager.GetCache());

            ResourcesCultureManager manager = new ResourcesCultureManager(new MemoryStore(), 1, "JalvaTec.Core");
            ResourcesCultureManager.AddCache(manager);

            // The manager given back is the very instance added.
            Assert.Same(manager, ResourcesCultureManager.GetCache(true));
        }

        [Fact]
        public void UpdateAll_HandsTheNeutralEditsToTheStoreWithTheManagersNamespace()
        {
            MemoryStore store = new MemoryStore();
            ResourcesCultureManager manager = new ResourcesCultureManager(store, 7, "JalvaTec.Core");
            // ResourcesNeutral is the pt-BR dataset, as the recorded call shows.
            manager.ResourcesNeutral.ResourceCultureString.FindByResourceID(1).StringText = "Oi";

            manager.UpdateAll("7,8");

            Assert.Same(manager.ResourcesNeutral, store.Updated);
            // The namespace id comes from the constructor, and the namespaces list passes through
            // unchanged.
            Assert.Equal("UpdateResources pt-BR 7 7,8", store.Calls.Last());
        }

        [Fact]
        public void Export_ThenImport_BringsTheTranslationsBackToTheStore()
        {
            MemoryStore store = new MemoryStore();
            ResourcesCultureManager manager = new ResourcesCultureManager(store, 1, "JalvaTec.Core");
            // Code page 28591 is ISO-8859-1. The file is read with it so the accented letters
            // compare equal.
            Encoding latin1 = Encoding.GetEncoding(28591);

            // One file is written per resource type, named by culture and type.
            manager.Export(_dir, new CultureInfo("en-US"), "JalvaTec.Core");

            Assert.Single(Directory.GetFiles(_dir, "en-US.Concept.*.csv"));
            Assert.Single(Directory.GetFiles(_dir, "en-US.Event.*.csv"));
            string file = Assert.Single(Directory.GetFiles(_dir, "en-US.String.*.csv"));
            // The header line names the type and culture, the next line names the columns, and
            // each row ends with ';'. A ';' inside a text is written as "#pev#" so it cannot split
            // the row.
            Assert.Equal(new[] { "ResourceType:String;Culture:en-US", "ResourceID;ResourceKey;StringTextNeutral;StringTextTranslated",
                "1;Hello;Olá#pev# mundo;Hello#pev# world;", "4;Bye;Tchau;;" }, File.ReadAllLines(file, latin1));

            // Import writes the rows the store refuses to Strings.csv in the temp folder, from any
            // working directory.
            string currentDirectory = Environment.CurrentDirectory;
            // The working directory is moved into _dir to show that the refused-rows file goes to
            // the temp folder wherever the working directory is.
            Environment.CurrentDirectory = _dir;
            try
            {
                // Import returns false because the store refused row 4, whose translation is
                // empty.
                Assert.False(manager.Import(file));
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
            }
            // The refused row is written back with its id, key, neutral text and empty
            // translation.
            Assert.Equal("4;Bye;Tchau;", File.ReadAllText(Path.Combine(Path.GetTempPath(), "Strings.csv"), latin1).Trim());
            // 1033 is the en-US culture id. "#pev#" has been turned back into ";" before the texts
            // reach the store.
            Assert.Equal(new[] { "SetCulture 1033 en-US", "String 1033 1 [Olá; mundo] [Hello; world]", "String 1033 4 [Tchau] []" },
                store.Calls.Where(call => !call.StartsWith("Retrieve")));
        }

        [Fact]
        public void Import_UnquotesOnlyTheFieldsASpreadsheetQuoted()
        {
            MemoryStore store = new MemoryStore();
            string file = Path.Combine(_dir, "en-US.String.csv");
            // A field holding quotes comes wrapped in quotes with its inner quotes doubled, as a
            // spreadsheet saves it. For example "diga ""oi""" must arrive as diga "oi", and a
            // field without quotes is left as it is.
            File.WriteAllLines(file, new[] { "ResourceType:String;Culture:en-US", "ResourceID;ResourceKey;StringTextNeutral;StringTextTranslated",
                "1;Hello;\"diga \"\"oi\"\"\";say hi;", "4;Bye;\"\"\"Tchau\"\"\";;", "5;Quote;\"a \"\"b\"\"\";\"c \"\"d\"\"\";" }, Encoding.GetEncoding(28591));

            // Type and culture come from the header line, since this file name lacks them. The
            // result is false because row 4 has no translation.
            Assert.False(new ResourcesCultureManager(store, 1, "JalvaTec.Core").Import(file));

            Assert.Equal(new[] { "String 1033 1 [diga \"oi\"] [say hi]", "String 1033 4 [\"Tchau\"] []", "String 1033 5 [a \"b\"] [c \"d\"]" },
                store.Calls.Where(call => call.StartsWith("String")));
        }

        [Theory]
        [InlineData(AssembliesTypes.ResX)]
        [InlineData(AssembliesTypes.Json)]
        public void BuildSatelliteAssemblies_WritesTheStringsOfEachCulture(AssembliesTypes assemblyType)
        {
            MemoryStore store = new MemoryStore();
            ResourcesCultureManager manager = new ResourcesCultureManager(store, 1, "JalvaTec.Core");

            // This writes a Strings file per culture in the chosen format, holding only string
            // resources.
            manager.BuildSatelliteAssemblies(_dir, assemblyType);

            // The empty suffix is the neutral file, which holds the pt-BR texts.
            foreach (string culture in new[] { "", ".pt-BR", ".en-US", ".es-ES", ".ca-ES" })
            {
                Dictionary<string, string> strings = ReadStrings(Path.Combine(_dir, "Strings" + culture + (assemblyType == AssembliesTypes.ResX ? ".resx" : ".json")));
                if (culture == ".en-US")
                {
                    // en-US has no translation for "Bye", so only "Hello" is written.
                    Assert.Equal(new Dictionary<string, string> { { "Hello", "Hello; world" } }, strings);
                }
                else if (culture.Length == 0 || culture == ".pt-BR")
                {
                    Assert.Equal(new Dictionary<string, string> { { "Hello", "Olá; mundo" }, { "Bye", "Tchau" } }, strings);
                }
                else
                {
                    // Other cultures hold only the string whose text Culture set to their own
                    // name.
                    Assert.Equal(new Dictionary<string, string> { { "Hello", culture.Substring(1) } }, strings);
                }
            }
        }

        [Fact]
        public void BuildSatelliteAssemblies_ResGenMissingThrowsAndResGenPresentWritesTheResources()
        {
            ResourcesCultureManager manager = new ResourcesCultureManager(new MemoryStore(), 1, "JalvaTec.Core");
            string currentDirectory = Environment.CurrentDirectory;
            // The manager looks for ResGen under the working directory, so the directory is set to
            // _dir.
            Environment.CurrentDirectory = _dir;
            try
            {
                // With no tool present a plain Exception is thrown and no .resources file is
                // written.
                Assert.Throws<Exception>(() => manager.BuildSatelliteAssemblies(_dir, new CultureInfo("en-US")));
                Assert.False(File.Exists(Path.Combine(_dir, "Strings.en-US.resources")));

                // Mono's resgen.exe in the ResGen folder of the working directory, where the manager looks.
                Directory.CreateDirectory(Path.Combine(_dir, "ResGen"));
                // resgen.exe is copied from the runtime's folder and renamed to the ResGen.exe the
                // manager starts.
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "resgen.exe"), Path.Combine(_dir, "ResGen", "ResGen.exe"));
                manager.BuildSatelliteAssemblies(_dir, new CultureInfo("en-US"));
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
            }
            using (System.Resources.ResourceReader reader = new System.Resources.ResourceReader(Path.Combine(_dir, "Strings.en-US.resources")))
            {
                // The compiled file must hold the en-US text for "Hello".
                Assert.Contains(reader.Cast<System.Collections.DictionaryEntry>(), entry => (string)entry.Key == "Hello" && (string)entry.Value == "Hello; world");
            }
            // The intermediate .txt file is gone after compiling.
            Assert.False(File.Exists(Path.Combine(_dir, "Strings.en-US.txt")));
        }

        /// <summary>
        /// A .json path is read as one flat object of keys to strings; anything else is read as
        /// ResX. The casts expect every value to be a string.
        /// </summary>
        private static Dictionary<string, string> ReadStrings(string path)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            if (path.EndsWith(".json"))
            {
                foreach (KeyValuePair<string, object> pair in new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(path)))
                {
                    strings.Add(pair.Key, (string)pair.Value);
                }
                return strings;
            }
            using (ResXResourceReader reader = new ResXResourceReader(path))
            {
                foreach (System.Collections.DictionaryEntry entry in reader)
                {
                    strings.Add((string)entry.Key, (string)entry.Value);
                }
            }
            return strings;
        }
    }
}
