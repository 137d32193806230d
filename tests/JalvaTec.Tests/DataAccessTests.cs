/*
 * Runs JalvaTec.Core's data-access helpers against a real Firebird server, and against a SQLite
 * file opened through the SQL Server Compact provider. The FirebirdDatabase fixture is shared by
 * all tests of the class. Its database, with four ITEMS rows and a few procedures, is made the
 * first time a test reads ConnectionString and is dropped when the class is done. Tests take
 * providers from Firebird(), which records them so Dispose can close their connections. The tests
 * check results, whether DataBaseHelper leaves a connection as it found it, how a transaction
 * reaches each command, and what ExecuteView sends to paging procedures that echo it back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FirebirdSql.Data.FirebirdClient;
using JalvaTec.Core.DataAccess;
using JalvaTec.Core.DataAccess.View;
using Xunit;

namespace JalvaTec.Tests
{
    /// <summary>
    /// A Firebird database made in the temp folder on the local server (127.0.0.1:3050, SYSDBA password from
    /// Debian's /etc/firebird/3.0/SYSDBA.password), created on first use and dropped at the end.
    /// A server that can't be reached makes the Firebird tests fail.
    /// </summary>
    public sealed class FirebirdDatabase : IDisposable
    {
        /// <summary>
        /// Lazy runs Create at most once, on the first read. If Create throws, the same exception
        /// is thrown again on every later read, so each test that needs the database fails.
        /// </summary>
        private readonly Lazy<string> _connectionString = new Lazy<string>(Create);

        public string ConnectionString => _connectionString.Value;

        private static string Create()
        {
            // Takes the last ISC_PASSWORD= line of the file and cuts off the 13-character prefix
            // and the quotes around the value; a file with no such line makes Last throw.
            string password = File.ReadAllLines("/etc/firebird/3.0/SYSDBA.password")
                .Select(l => l.Trim()).Where(l => l.StartsWith("ISC_PASSWORD=")).Select(l => l.Substring(13).Trim('"')).Last();
            string file = Path.Combine(Path.GetTempPath(), "jalvatec-dataaccess-" + Guid.NewGuid().ToString("N") + ".fdb");
            // With no ApplicationName, FirebirdClient reads System.Web's HostingEnvironment once System.Web is loaded; under
            // Mono that hands the whole process's ConfigurationManager to ASP.NET, and later tests read no appSettings.
            string cs = new FbConnectionStringBuilder
            {
                DataSource = "127.0.0.1", Port = 3050, Database = file, UserID = "SYSDBA", Password = password,
                Pooling = false, ConnectionTimeout = 10, Charset = "UTF8", ApplicationName = "JalvaTec.Tests"
            }.ToString();
            // Pooling is off so that closing a connection really ends it, which the drop in
            // Dispose relies on; each statement below then runs alone on one open connection.
            FbConnection.CreateDatabase(cs);
            using (FbConnection connection = new FbConnection(cs))
            {
                connection.Open();
                foreach (string sql in new[]
                {
                    "CREATE TABLE ITEMS (ID INTEGER NOT NULL PRIMARY KEY, NAME VARCHAR(40))",
                    "INSERT INTO ITEMS VALUES (1, 'alpha')", "INSERT INTO ITEMS VALUES (2, 'beta')",
                    "INSERT INTO ITEMS VALUES (3, 'gamma')", "INSERT INTO ITEMS VALUES (4, 'delta')",
                    // Selectable and executable procedures with an input parameter.
                    "CREATE PROCEDURE ITEMS_FROM (MIN_ID INTEGER) RETURNS (ID INTEGER, NAME VARCHAR(40)) AS BEGIN " +
                    "FOR SELECT ID, NAME FROM ITEMS WHERE ID >= :MIN_ID ORDER BY ID INTO :ID, :NAME DO SUSPEND; END",
                    "CREATE PROCEDURE ADD_ITEM (ID INTEGER, NAME VARCHAR(40)) AS BEGIN INSERT INTO ITEMS VALUES (:ID, :NAME); END",
                    "CREATE PROCEDURE ITEMS_COUNT (MIN_ID INTEGER) RETURNS (CNT INTEGER) AS BEGIN " +
                    "SELECT COUNT(*) FROM ITEMS WHERE ID >= :MIN_ID INTO :CNT; END",
                    // The paging procedures ExecuteView calls (its SQL is SQL Server's): these hand back what reached
                    // the server, and the count of the table's rows as the transaction sees them.
                    "CREATE PROCEDURE PROC_PAGING_RETRIEVEROWS (TBL VARCHAR(100), PK VARCHAR(100), WHERE_CLAUSE VARCHAR(1000), " +
                    "SORT VARCHAR(100), ACTUAL_PAGE INTEGER, PAGE_SIZE INTEGER) RETURNS (TBL_OUT VARCHAR(100), PK_OUT VARCHAR(100), " +
                    "WHERE_OUT VARCHAR(1000), SORT_OUT VARCHAR(100), PAGE_OUT INTEGER, SIZE_OUT INTEGER) AS BEGIN " +
                    "TBL_OUT = :TBL; PK_OUT = :PK; WHERE_OUT = :WHERE_CLAUSE; SORT_OUT = :SORT; PAGE_OUT = :ACTUAL_PAGE; " +
                    "SIZE_OUT = :PAGE_SIZE; SUSPEND; END",
                    "CREATE PROCEDURE PROC_PAGING_ROWSCOUNT (TBL VARCHAR(100), WHERE_CLAUSE VARCHAR(1000)) RETURNS (CNT INTEGER) AS " +
                    "BEGIN EXECUTE STATEMENT 'SELECT COUNT(*) FROM ' || :TBL INTO :CNT; END"
                })
                {
                    using (FbCommand command = new FbCommand(sql, connection))
                        command.ExecuteNonQuery();
                }
            }
            return cs;
        }

        public void Dispose()
        {
            // Only a database that was made is dropped: when no test read ConnectionString, or
            // Create failed, there is nothing to drop.
            if (_connectionString.IsValueCreated)
                FbConnection.DropDatabase(_connectionString.Value);
        }
    }

    public class DataAccessTests : IClassFixture<FirebirdDatabase>, IDisposable
    {
        private readonly FirebirdDatabase _db;
        private readonly List<DataBaseProvider> _providers = new List<DataBaseProvider>();

        public DataAccessTests(FirebirdDatabase db)
        {
            _db = db;
        }

        private DataBaseProvider Firebird()
        {
            // Each call gives a new provider on the fixture's database and keeps it in _providers
            // for Dispose.
            _providers.Add(DataBaseProvider.CreateProvider(DataBaseProviders.FireBird, _db.ConnectionString));
            return _providers[_providers.Count - 1];
        }

        // A failed test leaves no connection open, so the database can be dropped.
        public void Dispose()
        {
            _providers.ForEach(p => p.Connection.Dispose());
        }

        private static string[] Names(DataTable table)
        {
            // Convert.ToString turns a DBNull NAME into an empty string instead of throwing.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["NAME"])).ToArray();
        }

        [Fact]
        public void ExecuteDataTable_TextWithParameter_ReturnsRowsAndClosesConnection()
        {
            DataBaseProvider provider = Firebird();
            // The dictionary key has no "@" while the SQL names @minId, so the provider adds the
            // prefix (see the CreateProvider test); a minId of 2 gives IDs 2, 3 and 4.
            DataBaseParameters parameters = new DataBaseParameters(provider, new Dictionary<string, object> { { "minId", 2 } });

            DataTable table = DataBaseHelper.ExecuteDataTable(provider, CommandType.Text,
                "SELECT ID, NAME FROM ITEMS WHERE ID >= @minId ORDER BY ID", parameters);

            Assert.Equal(new[] { "beta", "gamma", "delta" }, Names(table));
            // The helper opened the connection itself, and it is closed again once the table is
            // filled.
            Assert.Equal(ConnectionState.Closed, provider.Connection.State);
        }

        // Mended slip: Prepare ran before the parameters were added, so every procedure with parameters failed
        // ("Input parameter mismatch"); prepared after them, a selectable procedure gave only its first row.
        [Fact]
        public void ExecuteDataSet_StoredProcedureWithParameter_ReturnsRowsOrEmptyTable()
        {
            DataBaseProvider provider = Firebird();

            DataSet rows = DataBaseHelper.ExecuteDataSet(provider, "ITEMS_FROM", new DataBaseParameters(provider) { { "MIN_ID", 3 } });
            // A minimum above every ID gives no rows, yet the table still carries the procedure's
            // columns.
            DataSet none = DataBaseHelper.ExecuteDataSet(provider, "ITEMS_FROM", new DataBaseParameters(provider) { { "MIN_ID", 99 } });

            Assert.Equal(new[] { "gamma", "delta" }, Names(rows.Tables[0]));
            Assert.Equal(0, none.Tables[0].Rows.Count);
            Assert.Contains("NAME", none.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void ExecuteScalar_ProcedureWithParameter_ThroughConnectionAttribute_ReturnsOutput()
        {
            FbConnectionStringBuilder cs = new FbConnectionStringBuilder(_db.ConnectionString);
            // The password is encrypted as in the non-AES ConnectionAttribute case below, and the
            // cipher takes the place of the plain password.
            string cipher = Encrypt(TripleDES.Create(), MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("CRYPTO_KEY_PLACEHOLDER")), cs.Password);
            // The fields are cipher, user, database, data source and provider number; 3 gives the
            // Firebird provider here, as the procedure call below must run on Firebird.
            ConnectionAttribute attribute = new ConnectionAttribute(string.Join(",", cipher, cs.UserID, cs.Database, cs.DataSource, 3));
            // Options are appended to the built connection string; the application name is set for
            // the reason given in FirebirdDatabase.Create.
            attribute.Options = "Pooling=false;Application Name=JalvaTec.Tests";
            DataBaseProvider provider = DataBaseProvider.CreateProvider(attribute.ProviderType, attribute);
            _providers.Add(provider);
            DataBaseParameters parameters = new DataBaseParameters(provider);
            parameters.Add("MIN_ID", 2);

            // ITEMS_COUNT counts the IDs from 2 up (2, 3 and 4), so it returns 3.
            Assert.Equal(3, Convert.ToInt32(DataBaseHelper.ExecuteScalar(provider, "ITEMS_COUNT", parameters)));
        }

        // Mended slip: the command was disposed on return, which closes a Firebird reader before it is read.
        [Fact]
        public void ExecuteReader_ClosingTheReaderClosesTheConnectionItOpened()
        {
            DataBaseProvider provider = Firebird();
            DataBaseParameters parameters = new DataBaseParameters(provider);
            // This name already carries "@", and it is kept as given.
            parameters.Add("@name", "gamma");
            List<int> ids = new List<int>();

            using (IDataReader reader = DataBaseHelper.ExecuteReader(provider, CommandType.Text,
                "SELECT ID FROM ITEMS WHERE NAME <> @name ORDER BY ID", parameters))
            {
                while (reader.Read())
                    ids.Add(reader.GetInt32(0));
                // While the reader is open, the connection it reads from stays open.
                Assert.Equal(ConnectionState.Open, provider.Connection.State);
            }

            Assert.Equal(new[] { 1, 2, 4 }, ids);
            Assert.Equal(ConnectionState.Closed, provider.Connection.State);
        }

        [Fact]
        public void ExecuteNonQuery_InTransaction_KeepsConnectionOpenAndRollsBack()
        {
            DataBaseProvider provider = Firebird();
            const string count = "SELECT COUNT(*) FROM ITEMS";
            // The test opens the connection itself, so the helpers below must leave it open; only
            // finally closes it.
            provider.Connection.Open();
            try
            {
                IDbTransaction transaction = provider.Connection.BeginTransaction();
                DataBaseParameters parameters = new DataBaseParameters(provider);
                parameters.Add("id", 10);
                // A null value is sent as NULL: the row read back inside the transaction has
                // DBNull as its NAME.
                parameters.Add("name", null);

                DataBaseHelper.ExecuteNonQuery(provider, transaction, "ADD_ITEM", parameters);
                DataTable inside = DataBaseHelper.ExecuteDataTable(provider, transaction, CommandType.Text, "SELECT NAME FROM ITEMS WHERE ID = 10");
                object countInside = DataBaseHelper.ExecuteScalar(provider, transaction, CommandType.Text, count);
                transaction.Rollback();

                Assert.Equal(ConnectionState.Open, provider.Connection.State);
                Assert.Equal(DBNull.Value, inside.Rows[0]["NAME"]);
                // Inside the transaction the count sees the added row (5); after Rollback, a
                // command without the transaction sees 4 again.
                Assert.Equal(5, Convert.ToInt32(countInside));
                Assert.Equal(4, Convert.ToInt32(DataBaseHelper.ExecuteScalar(provider, CommandType.Text, count)));

                // The mistake PrepareCommand checks for: a transaction already ended.
                ArgumentException error = Assert.Throws<ArgumentException>(() =>
                    DataBaseHelper.ExecuteNonQuery(provider, transaction, CommandType.Text, "DELETE FROM ITEMS"));
                Assert.Equal("transaction", error.ParamName);
            }
            finally
            {
                provider.Connection.Close();
            }
            // A fresh provider on its own connection confirms that nothing was committed.
            Assert.Equal(4, Convert.ToInt32(DataBaseHelper.ExecuteScalar(Firebird(), CommandType.Text, count)));
        }

        // Mended slips: the transaction was not handed to the paging commands, the connection was closed under it,
        // and each search was ANDed onto the caller's source.WhereClause, so a second search kept the first one.
        [Fact]
        public void ExecuteView_InTransaction_SendsEachSearchAloneAndCountsRows()
        {
            DataBaseProvider provider = Firebird();
            // Table ITEMS, key ID, no sort field and a fixed where clause; the paging procedures
            // echo back each value they receive.
            SourceViewAttribute source = new SourceViewAttribute("ITEMS", "ID", null, "ID > 0");
            PagingViewAttribute paging = new PagingViewAttribute { ActualPage = 2, PageSize = 3 };
            provider.Connection.Open();
            IDbTransaction transaction = provider.Connection.BeginTransaction();
            // This row, inserted inside the transaction, makes the count 5, which only a count run
            // through the same transaction can see.
            DataBaseHelper.ExecuteNonQuery(provider, transaction, CommandType.Text, "INSERT INTO ITEMS VALUES (20, 'zeta')");

            DataRow first = DataBaseHelper.ExecuteView(provider, transaction, source, paging,
                new SearchViewAttribute { SearchField = "NAME", SearchCondition = "al*" }).Rows[0];
            // RowsCount holds 5, so the row count was taken through the transaction.
            Assert.Equal(5, paging.RowsCount);
            transaction.Rollback();
            // This time there is no transaction and no paging; the connection the test opened is
            // still open.
            DataRow second = DataBaseHelper.ExecuteView(provider, null, source, null,
                new SearchViewAttribute { SearchField = "t.NAME", SearchCondition = "10%_x'" }).Rows[0];

            // The values come back in order: table, key, where clause, sort, page and size. The
            // sort falls back to the key ID, and the search "al*" becomes [NAME] LIKE '%al%%': the
            // * turns into %, and the whole is wrapped in %.
            Assert.Equal(new object[] { "ITEMS", "ID", "ID > 0 AND [NAME] LIKE '%al%%'", "ID", 2, 3 }, first.ItemArray);
            // Each dotted part of the field is bracketed, % and _ are escaped as [%] and [_], and
            // the quote is doubled: 10%_x' becomes '%10[%][_]x''%'.
            Assert.Equal("ID > 0 AND [t].[NAME] LIKE '%10[%][_]x''%'", second["WHERE_OUT"]);
            // With no paging given, page 1 with a size of 1000 is sent.
            Assert.Equal(new object[] { 1, 1000 }, new[] { second["PAGE_OUT"], second["SIZE_OUT"] });
            // The searches are built apart from the caller's WhereClause, which keeps its value.
            Assert.Equal("ID > 0", source.WhereClause);
            Assert.Equal(4, Convert.ToInt32(DataBaseHelper.ExecuteScalar(provider, CommandType.Text, "SELECT COUNT(*) FROM ITEMS")));
        }

        // Mended slips: ExecuteView closed a connection the caller had opened, so the caller could not go on with it,
        // and a lowercase direction word, or one after a field name starting with the word, got a second " ASC".
        [Fact]
        public void ExecuteView_KeepsTheCallersConnectionOpenAndSendsALowercaseSortAsGiven()
        {
            DataBaseProvider provider = Firebird();
            SourceViewAttribute source = new SourceViewAttribute { Table = "ITEMS", PrimaryKey = "ID", SortField = "NAME desc" };
            provider.Connection.Open();

            DataRow row = DataBaseHelper.ExecuteView(provider, source).Rows[0];
            Assert.Equal(ConnectionState.Open, provider.Connection.State);
            // Beginning and rolling back a transaction shows that the connection is still open and
            // usable after the view.
            provider.Connection.BeginTransaction().Rollback();
            Assert.Equal("NAME desc", row["SORT_OUT"]);

            source.SortField = "DESCRIPTION Desc";
            Assert.Equal("DESCRIPTION Desc", source.SortField);
            source.SortField = "DESCRIPTION";
            // DESCRIPTION begins with DESC but is not a direction, so the setter adds " ASC"; a
            // separate direction word after the field, in any case, is left as it is.
            Assert.Equal("DESCRIPTION ASC", source.SortField);
        }

        [Fact]
        public void SqlServerCeProvider_RunsTextCommandsOnAFileDatabase()
        {
            string file = Path.Combine(Path.GetTempPath(), "jalvatec-sqlce-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                // The SQL Server Compact provider takes a SQLite connection string here, because
                // its System.Data.SqlServerCe classes hand the work on to SQLite.
                DataBaseProvider provider = DataBaseProvider.CreateProvider(DataBaseProviders.SQLServerCe, "Data Source=" + file);
                DataBaseHelper.ExecuteNonQuery(provider, CommandType.Text, "CREATE TABLE notes (id INTEGER PRIMARY KEY, body TEXT)");
                foreach (string body in new[] { "one", "two", "three" })
                {
                    DataBaseParameters insert = new DataBaseParameters(provider);
                    insert.Add("body", body);
                    // SQLite fills an INTEGER PRIMARY KEY column in insert order, so the rows get
                    // ids 1, 2 and 3, and id >= 2 gives "two" and "three".
                    DataBaseHelper.ExecuteNonQuery(provider, CommandType.Text, "INSERT INTO notes (body) VALUES (@body)", insert);
                }
                DataBaseParameters parameters = new DataBaseParameters(provider);
                parameters.Add("@first", 2);

                DataTable table = DataBaseHelper.ExecuteDataTable(provider, CommandType.Text, "SELECT body FROM notes WHERE id >= @first ORDER BY id", parameters);
                DataSet empty = DataBaseHelper.ExecuteDataSet(provider, CommandType.Text, "SELECT body FROM notes WHERE id > 3");
                object count = DataBaseHelper.ExecuteScalar(provider, CommandType.Text, "SELECT COUNT(*) FROM notes");

                Assert.Equal(new[] { "two", "three" }, table.Rows.Cast<DataRow>().Select(r => (string)r["body"]));
                Assert.Equal(0, empty.Tables[0].Rows.Count);
                // SQLite returns COUNT as a 64-bit integer, hence the long.
                Assert.Equal(3L, Convert.ToInt64(count));
                // Each helper call opened and closed its own connection.
                Assert.Equal(ConnectionState.Closed, provider.Connection.State);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // OLE DB is left out: Mono's OleDbConnection throws NotImplementedException in its constructor and again in
        // its finalizer, which ends the test process.
        [Theory]
        [InlineData(DataBaseProviders.SQLServer, "SqlServerProvider", "SqlConnection")]
        [InlineData(DataBaseProviders.Oracle, "OracleProvider", "OracleConnection")]
        [InlineData(DataBaseProviders.FireBird, "FirebirdProvider", "FbConnection")]
        [InlineData(DataBaseProviders.SQLServerCe, "SqlServerCeProvider", "SqlCeConnection")]
        [InlineData((DataBaseProviders)0, "SqlServerProvider", "SqlConnection")]
        public void CreateProvider_GivesTheEnginesProviderWithPrefixedParameters(DataBaseProviders type, string provider, string connection)
        {
            // With or without a connection string and timeout, each type gives the same provider
            // and connection classes; the value 0 gives the SQL Server provider.
            DataBaseProvider plain = DataBaseProvider.CreateProvider(type);
            DataBaseProvider withString = DataBaseProvider.CreateProvider(type, "", 45);

            foreach (DataBaseProvider p in new[] { plain, withString })
            {
                Assert.Equal(provider, p.GetType().Name);
                Assert.Equal(connection, p.Connection.GetType().Name);
            }
            Assert.Equal(45, withString.CommandTimeout);
            // A name without "@" gets the prefix, a name that has it is not prefixed twice, and a
            // null value becomes DBNull.Value; this holds for every type in the data above.
            IDataParameter named = plain.CreateParameter("id", null, ParameterDirection.Output);
            IDataParameter prefixed = plain.CreateParameter("@id", 7, ParameterDirection.Input);
            Assert.Equal(new object[] { "@id", DBNull.Value, ParameterDirection.Output }, new object[] { named.ParameterName, named.Value, named.Direction });
            Assert.Equal(new object[] { "@id", 7, ParameterDirection.Input }, new object[] { prefixed.ParameterName, prefixed.Value, prefixed.Direction });
        }

        /// <summary>
        /// The fields are cipher, user, catalog, data source, an optional port and the provider
        /// number. With a port the data source becomes "db.example,1433", and without one it is
        /// just "db.example".
        /// </summary>
        [Theory]
        [InlineData(false, "{0},sa,Sales,db.example,1433,1", DataBaseProviders.SQLServer, "Data Source=db.example,1433")]
        [InlineData(true, "{0},sa,Sales,db.example,1", DataBaseProviders.SQLServer, "Data Source=db.example")]
        public void ConnectionAttribute_DecryptsThePasswordAndBuildsTheConnectionString(bool aes, string format, DataBaseProviders type, string dataSource)
        {
            // The secret holds a comma and a non-ASCII letter. Only its Base64 cipher, which has
            // no commas, sits in the comma-separated attribute, and UTF-8 carries the ä.
            string secret = "pä$$,word";
            // With the flag set, the password is encrypted with AES under a 32-byte SHA-256 key;
            // without it, with TripleDES under a 16-byte MD5 key.
            string cipher = aes ? Encrypt(Aes.Create(), SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("AES_KEY_PLACEHOLDER")), secret)
                                : Encrypt(TripleDES.Create(), MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("CRYPTO_KEY_PLACEHOLDER")), secret);

            ConnectionAttribute attribute = new ConnectionAttribute(string.Format(format, cipher), aes);
            attribute.Options = "Pooling=false";

            Assert.Equal(type, attribute.ProviderType);
            // The built string runs in this order: password, Persist Security Info, user, catalog,
            // data source, then the options.
            string expected = "Password=" + secret + ";Persist Security Info=True;User ID=sa;Initial Catalog=Sales;" + dataSource + ";Pooling=false";
            Assert.Equal(expected, attribute.GetConnectionString());
            Assert.Equal(expected, DataBaseProvider.CreateProvider(attribute.ProviderType, attribute).Connection.ConnectionString);
        }

        /// <summary>
        /// Encrypts with a fresh random IV and returns Base64 of the IV followed by the cipher
        /// text, using the algorithm's default mode and padding.
        /// </summary>
        private static string Encrypt(SymmetricAlgorithm algorithm, byte[] key, string clear)
        {
            algorithm.Key = key;
            algorithm.GenerateIV();
            byte[] text = Encoding.UTF8.GetBytes(clear);
            using (ICryptoTransform encryptor = algorithm.CreateEncryptor())
                return Convert.ToBase64String(algorithm.IV.Concat(encryptor.TransformFinalBlock(text, 0, text.Length)).ToArray());
        }
    }
}
