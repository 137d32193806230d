using System;
using System.Data;

namespace JalvaTec.Core.DataAccess
{
    /// <summary>
    /// Implementa um 'Provider' de Dados para OleDB com SQL Server
    /// </summary>
    internal class OleDBSqlServerProvider : DataBaseProvider
    {
        #region " Construtores "

        /// <summary>
        /// Construtor
        /// </summary>
        public OleDBSqlServerProvider() :
            base()
        {
            this.Connection = new System.Data.OleDb.OleDbConnection();
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public OleDBSqlServerProvider(string connectionString) :
            base()
        {
            this.Connection = new System.Data.OleDb.OleDbConnection(connectionString);
        }

        #endregion

        #region " Métodos / Funções Públicos "

        /// <summary>
        /// Cria e retorna a interface do Adapter
        /// </summary>
        /// <returns>IDbDataAdapter</returns>
        public override IDbDataAdapter CreateDataAdapter()
        {
            return new System.Data.OleDb.OleDbDataAdapter();
        }

        /// <summary>
        /// Cria e retorna a interface do Parameter
        /// </summary>
        /// <returns>IDataParameter</returns>
        public override IDataParameter CreateParameter(string parameterName, object value, System.Data.ParameterDirection direction)
        {
            System.Data.OleDb.OleDbParameter parameter = new System.Data.OleDb.OleDbParameter();

            // The "@" prefix is added only when missing, so "@id" and "id" both become "@id". An
            // empty name also gets just "@", and a null name throws at the Length check.
            if ((parameterName.Length > 0) && (parameterName.Substring(0, 1) == "@"))
                parameter.ParameterName = parameterName;
            else
                parameter.ParameterName = "@" + parameterName;

            // A null value is stored as DBNull, because ADO.NET does not send a plain null as SQL
            // NULL.
            if (value == null)
                parameter.Value = System.DBNull.Value;
            else
                parameter.Value = value;

            parameter.Direction = direction;

            return parameter;
        }

        #endregion

        #region " Métodos / Funções Internos "

        /// <summary>
        /// OleDb binds parameters by position with "?" markers, so each named marker in the text is
        /// swapped for "?". Parameters must therefore be added in the order their markers appear in
        /// the SQL.
        /// </summary>
        internal override void ChangeNamedParameters(ref IDbCommand command)
        {
            if ((command == null) ||
                (command.Parameters == null))
                return;

            // This is a plain text Replace, so "@id" also rewrites the front of "@id2". If one
            // name is a prefix of another, the longer one must be added first.
            foreach (System.Data.IDataParameter p in command.Parameters)
                command.CommandText = command.CommandText.Replace(p.ParameterName, "?");
        }

        #endregion

        #region " Métodos Abstratos "

        /// <summary>
        /// Preenche o dataAdapter com o dataTable
        /// </summary>
        /// <param name="dataAdapter">DataAdapter</param>
        /// <param name="dataTable">DataTable preenchido</param>
        public override void Fill(IDbDataAdapter dataAdapter, System.Data.DataTable dataTable)
        {
            ((System.Data.OleDb.OleDbDataAdapter)dataAdapter).Fill(dataTable);
        }

        /// <summary>
        /// Sets the command timeout.
        /// </summary>
        /// <param name="command">The command.</param>
        public override void SetCommandTimeout(IDbCommand command)
        {
            // The value comes from the base class CommandTimeout, so every command built through
            // this provider gets the same timeout.
            command.CommandTimeout = CommandTimeout;
        }

        #endregion
    }
}
