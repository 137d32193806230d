using System;
using System.Data;

namespace JalvaTec.Core.DataAccess
{
    /// <summary>
    /// Implementa um 'Provider' de Dados para Oracle
    /// </summary>
    internal class OracleProvider : DataBaseProvider
    {
        #region " Construtores "

        /// <summary>
        /// Construtor
        /// </summary>
        public OracleProvider() :
            base()
        {
            this.Connection = new System.Data.OracleClient.OracleConnection();
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public OracleProvider(string connectionString) :
            base()
        {
            this.Connection = new System.Data.OracleClient.OracleConnection(connectionString);
        }

        #endregion

        #region " Métodos / Funções Públicos "

        /// <summary>
        /// Cria e retorna a interface do Adapter
        /// </summary>
        /// <returns>IDbDataAdapter</returns>
        public override IDbDataAdapter CreateDataAdapter()
        {
            return new System.Data.OracleClient.OracleDataAdapter();
        }

        /// <summary>
        /// Cria e retorna a interface do Parameter
        /// </summary>
        /// <returns>IDataParameter</returns>
        public override IDataParameter CreateParameter(string parameterName, object value, System.Data.ParameterDirection direction)
        {
            System.Data.OracleClient.OracleParameter parameter = new System.Data.OracleClient.OracleParameter();

            // OracleParameter receives the same "@" prefix as the other providers, so callers can
            // pass one name form to any engine.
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
            ((System.Data.OracleClient.OracleDataAdapter)dataAdapter).Fill(dataTable);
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
