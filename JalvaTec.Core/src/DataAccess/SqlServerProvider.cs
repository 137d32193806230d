using System;
using System.Data;

namespace JalvaTec.Core.DataAccess
{
    /// <summary>
    /// Implementa um 'Provider' de Dados para SQL Server
    /// </summary>
    internal class SqlServerProvider : DataBaseProvider
    {
        #region " Construtores "

        /// <summary>
        /// Construtor
        /// </summary>
        public SqlServerProvider() :
            base()
        {
            this.Connection = new System.Data.SqlClient.SqlConnection();
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public SqlServerProvider(string connectionString) :
            base()
        {
            this.Connection = new System.Data.SqlClient.SqlConnection(connectionString);
        }

        #endregion

        #region " Métodos / Funções Públicos "

        /// <summary>
        /// Cria e retorna a interface do Adapter
        /// </summary>
        /// <returns>IDbDataAdapter</returns>
        public override IDbDataAdapter CreateDataAdapter()
        {
            return new System.Data.SqlClient.SqlDataAdapter();
        }

        /// <summary>
        /// Cria e retorna a interface do Parameter
        /// </summary>
        /// <returns>IDataParameter</returns>
        public override IDataParameter CreateParameter(string parameterName, object value, System.Data.ParameterDirection direction)
        {
            System.Data.SqlClient.SqlParameter parameter = new System.Data.SqlClient.SqlParameter();

            if ((parameterName.Length > 0) && (parameterName.Substring(0, 1) == "@"))
                parameter.ParameterName = parameterName;
            else
                parameter.ParameterName = "@" + parameterName;

            if (value == null)
                parameter.Value = System.DBNull.Value;
            else
                parameter.Value = value;

            parameter.Direction = direction;

            return parameter;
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
            ((System.Data.SqlClient.SqlDataAdapter)dataAdapter).Fill(dataTable);
        }

        /// <summary>
        /// Sets the command timeout.
        /// </summary>
        /// <param name="command">The command.</param>
        public override void SetCommandTimeout(IDbCommand command)
        {
            command.CommandTimeout = CommandTimeout;
        }

        #endregion
    }
}
