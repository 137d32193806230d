// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which is Windows-only and not served
// by any registry here. Only the members JalvaTec.Core calls; the work is handed on to SQLite
// through Mono.Data.Sqlite, whose classes are sealed and so are wrapped. The connection string is
// SQLite's ("Data Source=file.db").
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        private readonly SqliteConnection _inner;

        public SqlCeConnection() : this(string.Empty) { }

        public SqlCeConnection(string connectionString)
        {
            _inner = new SqliteConnection(connectionString);
        }

        public override string ConnectionString { get => _inner.ConnectionString; set => _inner.ConnectionString = value; }
        public override string Database => _inner.Database;
        public override string DataSource => _inner.DataSource;
        public override string ServerVersion => _inner.ServerVersion;
        public override ConnectionState State => _inner.State;
        public override void ChangeDatabase(string databaseName) => _inner.ChangeDatabase(databaseName);
        public override void Close() => _inner.Close();
        public override void Open() => _inner.Open();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new SqlCeCommand(_inner.CreateCommand(), this);
    }

    /// <summary>Holds SqlCeParameters and copies them into the SQLite command at each execution.</summary>
    public class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand _inner;
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();
        private DbConnection _connection;

        internal SqlCeCommand(SqliteCommand inner, DbConnection connection)
        {
            _inner = inner;
            _connection = connection;
        }

        public override string CommandText { get => _inner.CommandText; set => _inner.CommandText = value; }
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get => _inner.CommandType; set => _inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get => _connection; set => _connection = value; }
        protected override DbParameterCollection DbParameterCollection => _parameters;
        protected override DbTransaction DbTransaction { get => _inner.Transaction; set => _inner.Transaction = (SqliteTransaction)value; }
        public override void Cancel() => _inner.Cancel();
        /// <summary>
        /// Prepare does nothing in this stub, unlike SQL Server Compact, whose SqlCeCommand.Prepare
        /// prepares the command on the data source.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqlCeParameter();

        private SqliteCommand Bind()
        {
            _inner.Parameters.Clear();
            foreach (SqlCeParameter parameter in _parameters)
                _inner.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
            return _inner;
        }

        public override int ExecuteNonQuery() => Bind().ExecuteNonQuery();
        public override object ExecuteScalar() => Bind().ExecuteScalar();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Bind().ExecuteReader(behavior);
    }

    public class SqlCeParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { }
    }

    public class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly Collections.Generic.List<DbParameter> _items = new Collections.Generic.List<DbParameter>();

        public override int Count => _items.Count;
        public override object SyncRoot => _items;
        public override int Add(object value) { _items.Add((DbParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((Collections.ICollection)_items).CopyTo(array, index);
        public override Collections.IEnumerator GetEnumerator() => _items.GetEnumerator();
        public override int IndexOf(object value) => _items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => _items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => _items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => _items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string parameterName) => _items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => _items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = value;
    }

    /// <summary>
    /// Only the parameterless constructor exists in this stub, unlike SQL Server Compact, whose
    /// SqlCeDataAdapter also takes a command, or query text with a connection.
    /// </summary>
    public class SqlCeDataAdapter : DbDataAdapter
    {
    }
}
