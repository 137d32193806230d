using System;
using System.Data;

namespace JalvaTec.Core.DataAccess
{
    /// <summary>
    /// Implementa um 'Provider' de Dados para SQL Server Compact Edition
    /// </summary>
    internal class SqlServerCeProvider : DataBaseProvider
    {
        #region " Construtores "

        /// <summary>
        /// Construtor
        /// </summary>
        public SqlServerCeProvider() :
            base()
        {
            this.Connection = new System.Data.SqlServerCe.SqlCeConnection();
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public SqlServerCeProvider(string connectionString) :
            base()
        {
            this.Connection = new System.Data.SqlServerCe.SqlCeConnection(connectionString);
        }

        #endregion

        #region " Métodos / Funções Públicos "

        /// <summary>
        /// Cria e retorna a interface do Adapter
        /// </summary>
        /// <returns>IDbDataAdapter</returns>
        public override IDbDataAdapter CreateDataAdapter()
        {
            return new System.Data.SqlServerCe.SqlCeDataAdapter();
        }

        /// <summary>
        /// Cria e retorna a interface do Parameter
        /// </summary>
        /// <returns>IDataParameter</returns>
        public override IDataParameter CreateParameter(string parameterName, object value, System.Data.ParameterDirection direction)
        {
            System.Data.SqlServerCe.SqlCeParameter parameter = new System.Data.SqlServerCe.SqlCeParameter();

            // Same naming rule as the other providers: add "@" only when the name lacks it.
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
            ((System.Data.SqlServerCe.SqlCeDataAdapter)dataAdapter).Fill(dataTable);
        }

        /// <summary>
        /// Sets the command timeout.
        /// </summary>
        /// <param name="command">The command.</param>
        public override void SetCommandTimeout(IDbCommand command)
        {
            //Nao suportado.
        }

        #endregion
    }
}
