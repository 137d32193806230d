/*
 * Binds the shared data-access helpers to an OLE DB connection in the same way as the Firebird
 * provider: DataBaseHelper opens, fills and times out commands through these overrides, and
 * DataBaseParameters creates each parameter here. ChangeNamedParameters is not overridden, so
 * parameters reach the command with the names given here.
 */
using System;
using System.Data.OleDb;
using System.Data;

namespace JalvaTec.Core.DataAccess
{
    internal class OleDBSqlCeProvider : DataBaseProvider
    {
        public OleDBSqlCeProvider()
        {
            this.Connection = new OleDbConnection();
        }

        public OleDBSqlCeProvider(string connectionString)
        {
            this.Connection = new OleDbConnection(connectionString);
        }

        public override IDbDataAdapter CreateDataAdapter()
        {
            return new OleDbDataAdapter();
        }

        public override IDataParameter CreateParameter(
										string parameterName,
										object value,
										ParameterDirection direction)
        {
            OleDbParameter parameter = new OleDbParameter();
            // The @ prefix is added only when missing; an empty name yields "@".
            if (parameterName.Length > 0 && parameterName.Substring(0, 1) == "@")
            {
                parameter.ParameterName = parameterName;
            }
            else
            {
                parameter.ParameterName = "@" + parameterName;
            }

            // A null value is stored as DBNull.Value so the database receives SQL NULL.
            if (value == null)
            {
                parameter.Value = System.DBNull.Value;
            }
            else
            {
                parameter.Value = value;
            }

            parameter.Direction = direction;
            return parameter;
        }

        /// <summary>
        /// The cast expects the adapter made by CreateDataAdapter; any other adapter type throws
        /// InvalidCastException.
        /// </summary>
        public override void Fill(IDbDataAdapter dataAdapter, DataTable dataTable)
        {
            ((OleDbDataAdapter)dataAdapter).Fill(dataTable);
        }

        public override void SetCommandTimeout(IDbCommand command)
        {
            command.CommandTimeout = CommandTimeout;
        }
    }
}
