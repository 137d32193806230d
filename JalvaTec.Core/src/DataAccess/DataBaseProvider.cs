namespace JalvaTec.Core.DataAccess
{
	using System.Data;
    using System.Data.OleDb;
    using JalvaTec.Core.DataAccess.View;

    public abstract class DataBaseProvider
	{
		public IDbConnection Connection;

		public abstract IDbDataAdapter CreateDataAdapter();

		public abstract IDataParameter CreateParameter(
									string parameterName,
									object value,
									ParameterDirection direction);

		public abstract void Fill(
									IDbDataAdapter dataAdapter,
									DataTable dataTable);

		private int _commandTimeout = 30;

		/// <summary>
		/// Time of expiration for query bases.
		/// </summary>
		public int CommandTimeout
		{
			get { return _commandTimeout; }
			set { _commandTimeout = value; }
		}

		/// <summary>
		/// Create a new DataProvider based on the provider type.
		/// </summary>
		/// <param name="providerType">
		///		<list type="bullet">
		///			<item>
		///				<term>SQLServer</term>
		///				<description>SQLServer Provider</description>
		///			</item>
		///			<item>
		///				<term>SQLServerCe</term>
		///				<description>SQLServer CE Provider</description>
		///			</item>
		///			<item>
		///				<term>Oracle</term>
		///				<description>Oracle Provider</description>
		///			</item>
		///			<item>
		///				<term>FireBird</term>
		///				<description>Firebird Provider</description>
		///			</item>
		///			<item>
		///				<term>OleDBSQLServer</term>
		///				<description>OleDB SQLServer Provider</description>
		///			</item>
		///		</list>
		///	</param>
		/// <returns>The new <see cref="DataBaseProvider"/> for the provider.</returns>
		public static DataBaseProvider CreateProvider(DataBaseProviders providerType)
		{
			switch (providerType)
			{
				case DataBaseProviders.SQLServer:
					return new SqlServerProvider();

				case DataBaseProviders.SQLServerCe:
					return new SqlServerCeProvider();

				case DataBaseProviders.Oracle:
					return new OracleProvider();

				case DataBaseProviders.FireBird:
					return new FirebirdProvider();

                case DataBaseProviders.OleDBSQLServer:
                    return new OleDBSqlServerProvider();

                case DataBaseProviders.OleDBSQLCE:
                    return new OleDBSqlCeProvider();

				default:
					return new SqlServerProvider();
			}
		}

		/// <summary>
		/// Create a new DataProvider based on the provider type.
		/// </summary>
		/// <param name="providerType">
		///		<list type="bullet">
		///			<item>
		///				<term>SQLServer</term>
		///				<description>SQLServer Provider</description>
		///			</item>
		///			<item>
		///				<term>SQLServerCe</term>
		///				<description>SQLServer CE Provider</description>
		///			</item>
		///			<item>
		///				<term>Oracle</term>
		///				<description>Oracle Provider</description>
		///			</item>
		///			<item>
		///				<term>FireBird</term>
		///				<description>Firebird Provider</description>
		///			</item>
		///			<item>
		///				<term>OleDBSQLServer</term>
		///				<description>OleDB SQLServer Provider</description>
		///			</item>
		///			<item>
		///				<term>OleDBSQLCE</term>
		///				<description>OleDB SQLServer CE Provider</description>
		///			</item>
		///		</list>
		///	</param>
		/// <param name="connectionString">Connection string for the provider.</param>
		/// <param name="commandTimeout">Command timeout for the provider.</param>
		/// <returns>The new <see cref="DataBaseProvider"/> for the provider.</returns>
		public static DataBaseProvider CreateProvider(DataBaseProviders providerType, string connectionString, int commandTimeout)
		{
			DataBaseProvider _lRetval;
			switch (providerType)
			{
				case DataBaseProviders.SQLServer:
					_lRetval = new SqlServerProvider(connectionString);
					break;

				case DataBaseProviders.SQLServerCe:
					_lRetval = new SqlServerCeProvider(connectionString);
					break;

				case DataBaseProviders.Oracle:
					_lRetval = new OracleProvider(connectionString);
					break;

				case DataBaseProviders.FireBird:
					_lRetval = new FirebirdProvider(connectionString);
					break;

                case DataBaseProviders.OleDBSQLServer:
                    _lRetval = new OleDBSqlServerProvider(connectionString);
                    break;

                case DataBaseProviders.OleDBSQLCE:
                    _lRetval = new OleDBSqlCeProvider(connectionString);
                    break;

				default:
					_lRetval = new SqlServerProvider(connectionString);
					break;
			}

			_lRetval.CommandTimeout = commandTimeout;

			return _lRetval;
		}

		/// <summary>
		/// Create a new DataProvider based on the provider type.
		/// </summary>
		/// <param name="providerType">The provider type.</param>
		/// <param name="connectionString">Connection string for the provider.</param>
		/// <returns>The new <see cref="DataBaseProvider"/> for the provider.</returns>
		public static DataBaseProvider CreateProvider(DataBaseProviders providerType, string connectionString)
		{
			return CreateProvider(providerType, connectionString, 30);
		}

		/// <summary>
		/// Create a new DataProvider based on the provider type.
		/// </summary>
		/// <param name="providerType">The provider type.</param>
		/// <param name="connectionAttribute">Connection settings for the provider.</param>
		/// <returns>The new <see cref="DataBaseProvider"/> for the provider.</returns>
		public static DataBaseProvider CreateProvider(DataBaseProviders providerType, ConnectionAttribute connectionAttribute)
		{
			return CreateProvider(providerType, connectionAttribute.GetConnectionString(), 30);
		}

		/// <summary>
		/// Create a new DataProvider based on the provider type.
		/// </summary>
		/// <param name="providerType">The provider type.</param>
		/// <param name="connectionAttribute">Connection settings for the provider.</param>
		/// <param name="commandTimeout">Command timeout for the provider.</param>
		/// <returns>The new <see cref="DataBaseProvider"/> for the provider.</returns>
		public static DataBaseProvider CreateProvider(DataBaseProviders providerType, ConnectionAttribute connectionAttribute, int commandTimeout)
		{
			return CreateProvider(providerType, connectionAttribute.GetConnectionString(), commandTimeout);
		}

		internal virtual void ChangeNamedParameters(ref IDbCommand command)
		{

		}

		public abstract void SetCommandTimeout(IDbCommand command);
	}
}
