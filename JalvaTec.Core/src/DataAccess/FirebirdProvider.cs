/*
 * Binds the shared data-access helpers to the Firebird client: DataBaseHelper takes its connection
 * and adapters from here, DataBaseParameters builds each parameter through CreateParameter, and
 * every command gets the provider's CommandTimeout before it runs.
 */
namespace JalvaTec.Core.DataAccess
{
	using System;
	using System.Data;
	using FirebirdSql.Data.FirebirdClient;

	internal class FirebirdProvider : DataBaseProvider
	{
		public FirebirdProvider()
		{
			this.Connection = new FbConnection();
		}

		public FirebirdProvider(string connectionString)
		{
			this.Connection = new FbConnection(connectionString);
		}

		public override IDbDataAdapter CreateDataAdapter()
		{
			return new FbDataAdapter();
		}

		public override IDataParameter CreateParameter(
										string parameterName,
										object value,
										ParameterDirection direction)
		{
			FbParameter parameter = new FbParameter();
			// The @ prefix is added only when missing, so "Table" and "@Table" both become
			// "@Table"; an empty name becomes "@".
			if (parameterName.Length > 0 && parameterName.Substring(0, 1) == "@")
			{
				parameter.ParameterName = parameterName;
			}
			else
			{
				parameter.ParameterName = "@" + parameterName;
			}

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

		public override void Fill(IDbDataAdapter dataAdapter, DataTable dataTable)
		{
			((FbDataAdapter)dataAdapter).Fill(dataTable);
		}

		public override void SetCommandTimeout(IDbCommand command)
		{
			command.CommandTimeout = CommandTimeout;
		}
	}
}
