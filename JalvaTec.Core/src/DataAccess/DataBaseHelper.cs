namespace JalvaTec.Core.DataAccess
{
	using System;
	using System.Web;
	using System.Data;
    using System.Data.OleDb;
    using JalvaTec.Core.DataAccess.View;

	/// <summary>
	/// Static entry point for running commands through a DataBaseProvider. Every public overload
	/// only fills in defaults (DefaultProvider, no transaction, stored procedure type, no
	/// parameters, a new table) and forwards to one private core method per result kind. Behavior
	/// changes belong in those core methods and in PrepareCommand.
	/// </summary>
	public sealed class DataBaseHelper
	{
		/// <summary>
		/// Stored procedure run by ExecuteView for one page of rows. It must accept the parameters
		/// Table, PrimaryKey, WhereClause, Sort, ActualPage and PageSize.
		/// </summary>
		private const string _spNamePagingRetrieveRows = "proc_Paging_RetrieveRows";
		/// <summary>
		/// Stored procedure run by ExecuteView for the total count. It receives only Table and
		/// WhereClause, and its scalar result is cast to int.
		/// </summary>
		private const string _spNamePagingRowsCount = "proc_Paging_RowsCount";
		/// <summary>
		/// Shared by every thread and by every caller of the overloads without a provider argument,
		/// together with its single connection.
		/// </summary>
		private static DataBaseProvider _defaultProvider;

        /// <summary>
        /// Must be set before any overload without a provider argument is used. Those overloads
        /// read it at each call, so replacing it redirects later calls. While it is unset they fail
        /// with a NullReferenceException when the core method reads provider.Connection, before
        /// PrepareCommand can check anything.
        /// </summary>
        public static DataBaseProvider DefaultProvider
		{
			get { return _defaultProvider; }
			set { _defaultProvider = value; }
		}

		#region ExecuteDataTable Methods

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            string storeProcedureName)
		{
			// Runs the procedure on DefaultProvider outside any transaction and returns a new
			// table.
			return ExecuteDataTable(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteDataTable(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteDataTable(_defaultProvider,
									null,
									commandType,
									commandText,
									null,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            string storeProcedureName)
		{
			return ExecuteDataTable(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The parameters object.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteDataTable(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteDataTable(provider,
									null,
									commandType,
									commandText,
									null,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="fillDataTable">The <see cref="DataTable"/> object to be filled.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            CommandType commandType,
                            string commandText,
                            DataTable fillDataTable)
		{
			return ExecuteDataTable(provider,
									null,
									commandType,
									commandText,
									null,
									fillDataTable);
		}

		/// <summary>
		/// A non-null fillDataTable is filled in place and returned as the same instance. A null
		/// one is replaced by a new table.
		/// </summary>
		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            CommandType commandType,
                            string commandText,
                            DataBaseParameters parameters,
                            DataTable fillDataTable)
		{
			return ExecuteDataTable(provider,
									null,
									commandType,
									commandText,
									parameters,
									fillDataTable);
		}

		/// <summary>
		/// The transaction must still be active. One already committed or rolled back is rejected
		/// by PrepareCommand with an ArgumentException.
		/// </summary>
		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            string storeProcedureName)
		{
			return ExecuteDataTable(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									null,
									null);
		}

		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteDataTable(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters,
									null);
		}

		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteDataTable(provider,
									transaction,
									commandType,
									commandText,
									null,
									null);
		}

		public static DataTable ExecuteDataTable(
                            DataBaseProvider provider,
                            CommandType commandType,
                            string commandText,
                            DataBaseParameters parameters)
		{
			return ExecuteDataTable(provider,
									null,
									commandType,
									commandText,
									parameters,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataTable"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object to be used, null if none.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <param name="fillDataTable">The <see cref="DataTable"/> object to be filled.</param>
		/// <returns>Returns a new instance of a <see cref="DataTable"/> object
		/// containing all the records returned by the executed command.</returns>
		private static DataTable ExecuteDataTable(
									DataBaseProvider provider,
									IDbTransaction transaction,
									CommandType commandType,
									string commandText,
									DataBaseParameters parameters,
									DataTable fillDataTable)
		{
			// Flag to check if the connection is closed
			bool keepOpenedConnection = true;

			// Create the command
			IDbCommand command = provider.Connection.CreateCommand();

			// Prepare the command
			try
			{
				// Prepare the command
				PrepareCommand(
					provider,
					transaction,
					command,
					commandType,
					commandText,
					parameters,
					out keepOpenedConnection);

				// Create the DataAdapter & DataTable
				IDbDataAdapter dataAdapter = provider.CreateDataAdapter();
				// PrepareCommand has already opened the connection, so the adapter leaves its
				// state alone and the finally block below decides whether to close it.
				// provider.Fill casts to the provider's own adapter type, so the adapter must come
				// from the same provider's CreateDataAdapter.
				dataAdapter.SelectCommand = command;

				// A caller's table keeps its existing rows. If it has a primary key, fetched rows
				// with a matching key update those rows instead of being added twice.
				if (fillDataTable == null)
				{
					fillDataTable = new DataTable();
				}

				// Fill the DataTable using default values for DataTable names, etc
				provider.Fill(dataAdapter, fillDataTable);

				// Dispose the data adapter
				IDisposable disposableAdapter = dataAdapter as IDisposable;
				// IDbDataAdapter does not extend IDisposable, so disposal goes through this cast.
				// The adapter is disposed only when the fill completes.
				if (disposableAdapter != null)
				{
					disposableAdapter.Dispose();
				}
			}
			finally
			{
				// Close the connection if exists
				if (keepOpenedConnection == false)
				{
					// keepOpenedConnection starts as true, so nothing is closed if PrepareCommand
					// throws before assigning it. Once PrepareCommand has set it to false, the
					// connection it opened is closed here even when the transaction check or the
					// fill throws.
					provider.Connection.Close();
				}

				// Disposed after the connection is closed, on both success and failure.
				if (command != null)
					command.Dispose();
			}

			// This is the caller's own table when one was passed.
			return fillDataTable;
		}
		#endregion

		#region ExecuteDataSet Methods

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		public static DataSet ExecuteDataSet(
                            string storeProcedureName)
		{
			// Runs the procedure on DefaultProvider outside any transaction. The DataSet gets one
			// table per result set.
			return ExecuteDataSet(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		public static DataSet ExecuteDataSet(string storeProcedureName,
									DataBaseParameters parameters)
		{
			return ExecuteDataSet(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		public static DataSet ExecuteDataSet(
									CommandType commandType,
									string commandText)
		{
			return ExecuteDataSet(_defaultProvider,
									null,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		public static DataSet ExecuteDataSet(
									DataBaseProvider provider,
                                    string storeProcedureName)
		{
			return ExecuteDataSet(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		public static DataSet ExecuteDataSet(
									DataBaseProvider provider,
									string storeProcedureName,
									DataBaseParameters parameters)
		{
			return ExecuteDataSet(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		public static DataSet ExecuteDataSet(
									DataBaseProvider provider,
									CommandType commandType,
									string commandText)
		{
			return ExecuteDataSet(provider,
									null,
									commandType,
									commandText,
									null);
		}

		public static DataSet ExecuteDataSet(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            string storeProcedureName)
		{
			return ExecuteDataSet(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		public static DataSet ExecuteDataSet(
									DataBaseProvider provider,
									IDbTransaction transaction,
									string storeProcedureName,
									DataBaseParameters parameters)
		{
			return ExecuteDataSet(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		public static DataSet ExecuteDataSet(
									DataBaseProvider provider,
									IDbTransaction transaction,
									CommandType commandType,
									string commandText)
		{
			return ExecuteDataSet(provider,
									transaction,
									commandType,
									commandText,
									null);
		}

		public static DataSet ExecuteDataSet(
									DataBaseProvider provider,
									CommandType commandType,
									string commandText,
									DataBaseParameters parameters)
		{
			return ExecuteDataSet(provider,
									null,
									commandType,
									commandText,
									parameters);
		}

		/// <summary>
		/// Gets a new instance of a <see cref="DataSet"/> object filled
		/// by the <see cref="IDbDataAdapter.Fill()"/> method.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object to be used, null if none.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns a new instance of a <see cref="DataSet"/> object
		/// containing one or more <see cref="DataTable"/> objects.</returns>
		private static DataSet ExecuteDataSet(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            CommandType commandType,
                            string commandText,
                            DataBaseParameters parameters)
		{
			// Assigned only inside the try. The return is reached only when the try completes, so
			// it is always set there.
			DataSet dataSet;

			// Flag to check if the connection is closed
			bool keepOpenedConnection = true;

			// Create the command
			IDbCommand command = provider.Connection.CreateCommand();

			// Prepare the command
			try
			{
				// Prepare the command
				PrepareCommand(
					provider,
					transaction,
					command,
					commandType,
					commandText,
					parameters,
					out keepOpenedConnection);

				// Create the DataAdapter & DataTable
				IDbDataAdapter dataAdapter = provider.CreateDataAdapter();
				// Calls IDbDataAdapter.Fill directly rather than provider.Fill, so every result
				// set becomes its own table with the adapter's default names (Table, Table1, ...).
				dataAdapter.SelectCommand = command;
				dataSet = new DataSet();

				// Fill the DataSet using default values for DataTable names, etc
				dataAdapter.Fill(dataSet);

				// Dispose the data adapter
				IDisposable disposableAdapter = dataAdapter as IDisposable;
				// As in ExecuteDataTable, the adapter is disposed only when the fill completes.
				if (disposableAdapter != null)
				{
					disposableAdapter.Dispose();
				}
			}
			finally
			{
				// Close the connection if exists
				if (keepOpenedConnection == false)
				{
					// Closes only a connection that PrepareCommand opened for this call. A
					// connection the caller opened stays open.
					provider.Connection.Close();
				}

				// Close the command if exists
				if (command != null)
					command.Dispose();
			}

			// Return the dataset
			return dataSet;
		}
		#endregion

		#region ExecuteReader Methods

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		public static IDataReader ExecuteReader(
                            string storeProcedureName)
		{
			// The caller owns the returned reader and must close it. When this call opened the
			// connection, closing the reader also closes the connection.
			return ExecuteReader(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		public static IDataReader ExecuteReader(
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteReader(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		public static IDataReader ExecuteReader(
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteReader(_defaultProvider,
									null,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		public static IDataReader ExecuteReader(
                            DataBaseProvider provider,
                            string storeProcedureName)
		{
			return ExecuteReader(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		public static IDataReader ExecuteReader(
                            DataBaseProvider provider,
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteReader(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		public static IDataReader ExecuteReader(
									DataBaseProvider provider,
									CommandType commandType,
									string commandText)
		{
			return ExecuteReader(provider,
									null,
									commandType,
									commandText,
									null);
		}

		public static IDataReader ExecuteReader(DataBaseProvider provider,
									IDbTransaction transaction,
									string storeProcedureName)
		{
			return ExecuteReader(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		public static IDataReader ExecuteReader(DataBaseProvider provider,
									IDbTransaction transaction,
									string storeProcedureName,
									DataBaseParameters parameters)
		{
			return ExecuteReader(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		public static IDataReader ExecuteReader(DataBaseProvider provider,
									IDbTransaction transaction,
									CommandType commandType,
									string commandText)
		{
			return ExecuteReader(provider,
									transaction,
									commandType,
									commandText,
									null);
		}

		public static IDataReader ExecuteReader(DataBaseProvider provider,
									CommandType commandType,
									string commandText,
									DataBaseParameters parameters)
		{
			return ExecuteReader(provider,
									null,
									commandType,
									commandText,
									parameters);
		}

		/// <summary>
		/// Gets an <see cref="IDataReader"/> object.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object to be used, null if none.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns an <see cref="IDataReader"/> object.</returns>
		private static IDataReader ExecuteReader(DataBaseProvider provider,
												IDbTransaction transaction,
												CommandType commandType,
												string commandText,
												DataBaseParameters parameters)
		{
			// Flag to check if the connection is closed
			bool keepOpenedConnection = true;

			// Create the command (not disposed here: some providers close its reader with it)
			IDbCommand command = provider.Connection.CreateCommand();
			{
				// Prepare the command
				PrepareCommand(provider,
								transaction,
								command,
								commandType,
								commandText,
								parameters,
								out keepOpenedConnection);

				// Only failures of ExecuteReader itself reach the catch below.
				try
				{
					// Create the DataReader
					if (keepOpenedConnection)
					{
						// The connection was open before this call, so the reader leaves it open
						// and the caller keeps owning it.
						return command.ExecuteReader();
					}
					else
					{
						// This call opened the connection, so the reader takes ownership and
						// closes it when the reader is closed.
						return command.ExecuteReader(CommandBehavior.CloseConnection);
					}
				}
				catch
				{
					// No reader closes the connection this call opened
					if (keepOpenedConnection == false)
						provider.Connection.Close();
					// A bare throw keeps the original stack trace.
					throw;
				}
			}
		}
		#endregion

		#region ExecuteScalar Methods

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		public static object ExecuteScalar(
                            string storeProcedureName)
		{
			// Returns null when the result set has no rows, and DBNull.Value when the first column
			// is SQL NULL.
			return ExecuteScalar(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		public static object ExecuteScalar(
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteScalar(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		public static object ExecuteScalar(
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteScalar(_defaultProvider,
									null,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		public static object ExecuteScalar(
                            DataBaseProvider provider,
                            string storeProcedureName)
		{
			return ExecuteScalar(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		public static object ExecuteScalar(
                            DataBaseProvider provider,
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteScalar(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		public static object ExecuteScalar(
                            DataBaseProvider provider,
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteScalar(provider,
									null,
									commandType,
									commandText,
									null);
		}

		public static object ExecuteScalar(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            string storeProcedureName)
		{
			return ExecuteScalar(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		public static object ExecuteScalar(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            string storeProcedureName,
                            DataBaseParameters parameters)
		{
			return ExecuteScalar(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		public static object ExecuteScalar(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            CommandType commandType,
                            string commandText)
		{
			return ExecuteScalar(provider,
									transaction,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Gets the first column of the first row in the result set returned by the database.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object to be used, null if none.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		/// <returns>Returns the first column of the first row in the result set returned by 
		/// the database.</returns>
		private static object ExecuteScalar(
                            DataBaseProvider provider,
                            IDbTransaction transaction,
                            CommandType commandType,
                            string commandText,
                            DataBaseParameters parameters)
		{
			// Flag to check if the connection is closed
			bool keepOpenedConnection = true;
			// Assigned inside the try. The return is reached only when execution succeeds.
			object executeScalar;

			// Create the command
			using (IDbCommand command = provider.Connection.CreateCommand())
			{
				// Prepare the command
				PrepareCommand(provider,
								transaction,
								command,
								commandType,
								commandText,
								parameters,
								out keepOpenedConnection);

                // The close sits in a finally inside the using block, so the connection is closed
                // before the command is disposed, whether or not execution throws.
                try
                {
                    // Execute the scalar
                    executeScalar = command.ExecuteScalar();
                }
                finally
                {
                    // Close the connection if exists
                    if (keepOpenedConnection == false)
                    {
                        provider.Connection.Close();
                    }
                }
            }

			// Null when no row came back, and DBNull.Value when the first column is SQL NULL.
			// Callers must check for both before casting.
			return (executeScalar);
		}

		#endregion

		#region ExecuteNonQuery Methods

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		public static void ExecuteNonQuery(
						string storeProcedureName)
		{
			// Runs the procedure on DefaultProvider outside any transaction. The affected-row
			// count is not returned.
			ExecuteNonQuery(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		public static void ExecuteNonQuery(
							string storeProcedureName,
							DataBaseParameters parameters)
		{
			ExecuteNonQuery(_defaultProvider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		public static void ExecuteNonQuery(
							CommandType commandType,
							string commandText)
		{
			ExecuteNonQuery(_defaultProvider,
									null,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		public static void ExecuteNonQuery(
                            DataBaseProvider provider,
                            string storeProcedureName)
		{
			ExecuteNonQuery(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="storeProcedureName">The name of the stored procedure to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		public static void ExecuteNonQuery(
                            DataBaseProvider provider,
                            string storeProcedureName,
							DataBaseParameters parameters)
		{
			ExecuteNonQuery(provider,
									null,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		public static void ExecuteNonQuery(DataBaseProvider provider,
									CommandType commandType,
									string commandText)
		{
			ExecuteNonQuery(provider,
									null,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		public static void ExecuteNonQuery(DataBaseProvider provider,
									CommandType commandType,
									string commandText,
									DataBaseParameters parameters)
		{
			ExecuteNonQuery(provider,
									null,
									commandType,
									commandText,
									parameters);
		}

		public static void ExecuteNonQuery(
							DataBaseProvider provider,
							IDbTransaction transaction,
							string storeProcedureName)
		{
			ExecuteNonQuery(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									null);
		}

		public static void ExecuteNonQuery(
							DataBaseProvider provider,
							IDbTransaction transaction,
							string storeProcedureName,
							DataBaseParameters parameters)
		{
			ExecuteNonQuery(provider,
									transaction,
									CommandType.StoredProcedure,
									storeProcedureName,
									parameters);
		}

		public static void ExecuteNonQuery(
							DataBaseProvider provider,
							IDbTransaction transaction,
							CommandType commandType,
							string commandText)
		{
			ExecuteNonQuery(provider,
									transaction,
									commandType,
									commandText,
									null);
		}

		/// <summary>
		/// Executes a SQL statement against the Connection object of a .NET data provider.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object to be used, null if none.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects.</param>
		private static void ExecuteNonQuery(DataBaseProvider provider,
											IDbTransaction transaction,
											CommandType commandType,
											string commandText,
											DataBaseParameters parameters)
		{
			// Flag to check if the connection is closed
			bool keepOpenedConnection = true;

			// Create the command
			using (IDbCommand command = provider.Connection.CreateCommand())
			{
				// Prepare the command
				PrepareCommand(provider,
								transaction,
								command,
								commandType,
								commandText,
								parameters,
								out keepOpenedConnection);

				// The row count returned by ExecuteNonQuery is discarded.
				try
				{
					// Execute the non query
					command.ExecuteNonQuery();
				}
				finally
				{
					// Close the connection if exists
					if (keepOpenedConnection == false)
					{
						provider.Connection.Close();
					}
				}
			}
		}
		#endregion

		/// <summary>
		///		Performs a paging query to the database.
		/// </summary>
		public static DataTable ExecuteView(SourceViewAttribute source)
		{
			// Without paging settings, the read asks for page 1 with a page size of 1000, and no
			// total count is fetched.
			return ExecuteView(_defaultProvider,
				null,
				source,
				null,
				null);
		}
		/// <summary>
		///		Performs a paging query to the database.
		/// </summary>
		public static DataTable ExecuteView(
							SourceViewAttribute source,
							PagingViewAttribute paging)
		{
			return ExecuteView(_defaultProvider,
				null,
				source,
				paging,
				null);
		}

		/// <summary>
		///		Performs a paging query to the database.
		/// </summary>
		public static DataTable ExecuteView(
							SourceViewAttribute source,
							PagingViewAttribute paging,
							SearchViewAttribute search)
		{
			return ExecuteView(_defaultProvider,
				null,
				source,
				paging,
				search);
		}

		public static DataTable ExecuteView(DataBaseProvider provider,
							SourceViewAttribute source)
		{
			return ExecuteView(provider,
				null,
				source,
				null,
				null);
		}
		public static DataTable ExecuteView(DataBaseProvider provider,
							SourceViewAttribute source,
							PagingViewAttribute paging)
		{
			return ExecuteView(provider,
				null,
				source,
				paging,
				null);
		}
		public static DataTable ExecuteView(DataBaseProvider provider,
							SourceViewAttribute source,
							PagingViewAttribute paging,
							SearchViewAttribute search)
		{
			return ExecuteView(provider,
				null,
				source,
				paging,
				search);
		}

		public static DataTable ExecuteView(DataBaseProvider provider,
											IDbTransaction transaction,
											SourceViewAttribute source)
		{
			return ExecuteView(provider,
				transaction,
				source,
				null,
				null);
		}

		public static DataTable ExecuteView(DataBaseProvider provider,
											IDbTransaction transaction,
											SourceViewAttribute source,
											PagingViewAttribute paging)
		{
			return ExecuteView(provider,
				transaction,
				source,
				paging,
				null);
		}
		/// <summary>
		///		Performs a paging query to the database.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object.</param>
		/// <param name="source">The source of the query.</param>
		/// <param name="paging">
		///		The paging settings, null to read without paging.
		///		When given, it receives the total rows count.
		/// </param>
		/// <param name="search">The search filter, null if none.</param>
		/// <returns>A <see cref="DataTable"/> object instance containing the result set.</returns>
		public static DataTable ExecuteView(DataBaseProvider provider,
											IDbTransaction transaction,
											SourceViewAttribute source,
											PagingViewAttribute paging,
											SearchViewAttribute search)
		{
			// Checked before any parameter is built or connection opened, so a null source has no
			// side effects.
			if (source == null)
			{
				throw new ArgumentNullException("Source");
			}

			// Parameters are created through provider.CreateParameter, so provider must not be
			// null here.
			DataBaseParameters parameters = new DataBaseParameters(provider);
			// May be null or empty. The Firebird and OleDb providers send a null value as
			// DBNull.Value.
			string whereClause = source.WhereClause;

			// The search filter applies only when both SearchField and SearchCondition are
			// non-empty. Both must be non-null whenever search is given, because their Length is
			// read.
			if ((search != null) && (search.SearchField.Length > 0) && (search.SearchCondition.Length > 0))
			{
				// Quotes are doubled so the text stays inside the string literal. Literal % and _
				// are bracketed so they match themselves in LIKE. This has to run before the
				// wildcard translation below, or the user's * and ? would be bracketed too.
				// Example: "50%_a" becomes "50[%][_]a".
				string searchCondition = search.SearchCondition.Replace("'", "''").Replace("%", "[%]").Replace("_", "[_]");
				// Turns the user wildcards into LIKE wildcards. Example: "ab*c?" becomes "ab%c_",
				// which is matched as LIKE '%ab%c_%'.
				searchCondition = searchCondition.Replace("*", "%").Replace("?", "_");
				// The field name is delimited as an identifier because it is concatenated into the
				// clause and not passed as a parameter.
				string searchField = QuoteSearchField(search.SearchField);

				// The existing clause is joined with AND as it stands, so it must already be a
				// complete condition.
				if ((whereClause != null) && (whereClause.Length > 0))
				{
					// The pattern is always wrapped in %, so even without wildcards the search is
					// a contains match.
					whereClause += (" AND " + searchField + " LIKE '%" + searchCondition + "%'");
				}
				else
				{
					whereClause = (searchField + " LIKE '%" + searchCondition + "%'");
				}
			}

			// Names are given without @. The shown providers add the prefix when they create each
			// parameter.
			parameters.Add("Table", source.Table);
			parameters.Add("PrimaryKey", source.PrimaryKey);
			parameters.Add("WhereClause", whereClause);

			// The paging procedure always receives a Sort value. Without a SortField, it sorts by
			// the primary key.
			if ((source.SortField != null) && (source.SortField.Length > 0))
			{
				parameters.Add("Sort", source.SortField);
			}
			else
			{
				parameters.Add("Sort",
				source.PrimaryKey);
			}

			// The requested page values are used only when AllowPaging is true. Otherwise page 1
			// with a page size of 1000 is requested.
			if ((paging != null) && (paging.AllowPaging == true))
			{
				parameters.Add("ActualPage", paging.ActualPage);
				parameters.Add("PageSize", paging.PageSize);
			}
			else
			{
				parameters.Add("ActualPage", 1);
				parameters.Add("PageSize", 1000);
			}

			// Flag to check if the connection is closed
			bool keepOpenedConnection = true;

			// Opened here so both procedure calls share one open connection. The core methods find
			// it open, leave it open, and it is closed once in the finally below.
			if (provider.Connection.State == ConnectionState.Closed)
			{
				keepOpenedConnection = false;
				provider.Connection.Open();
			}

			DataTable result;
			try
			{
				// Execute a query
				result = ExecuteDataTable(provider,
					transaction,
					_spNamePagingRetrieveRows,
					parameters);

				// The count runs whenever paging is given, even when AllowPaging is false. It uses
				// a fresh parameter set holding only Table and WhereClause. Its result must be a
				// boxed int: a null or any other numeric type makes the cast throw.
				if (paging != null)
				{
					// Clear current parameters
					parameters.Clear();

					// Changing paramenters for counting
					parameters.Add("Table", source.Table);
					parameters.Add("WhereClause", whereClause);

					// Calculate rows count
					paging.RowsCount = (int)ExecuteScalar(provider,
					transaction,
					_spNamePagingRowsCount,
					parameters);
				}
			}
			finally
			{
				// Only a connection opened by this method is closed. One opened by the caller
				// stays open.
				if (keepOpenedConnection == false)
					provider.Connection.Close();
			}

			return (result);
		}

		/// <summary>
		///		Delimits each part of a (possibly qualified) column name as an identifier.
		/// </summary>
		private static string QuoteSearchField(string searchField)
		{
			// Splits on every dot, so each part of a qualified name is delimited separately.
			// Example: "dbo.Name" becomes "[dbo].[Name]".
			string[] parts = searchField.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				// Spaces around each part are dropped, so "dbo . Name" gives the same result.
				string part = parts[i].Trim();
				// A part that is already bracketed is unwrapped, and its doubled ]] undone, so it
				// is not delimited twice. The Length > 1 test keeps a lone "[" from counting as
				// bracketed.
				if ((part.Length > 1) && part.StartsWith("[") && part.EndsWith("]"))
				{
					part = part.Substring(1, part.Length - 2).Replace("]]", "]");
				}
				// Every ] inside the name is doubled so it cannot end the identifier early.
				// Example: "a]b" becomes "[a]]b]". An empty part becomes "[]".
				parts[i] = "[" + part.Replace("]", "]]") + "]";
			}
			return string.Join(".", parts);
		}

		/// <summary>
		/// This internal method is used to populate a <b>IDbCommand</b> object before the 
		/// statement execution.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider"/> object.</param>
		/// <param name="transaction">The <see cref="IDbTransaction"/> object to be used, null if none.</param>
		/// <param name="command">The <b>IDbCommand</b> object to be prepared.</param>
		/// <param name="commandType">The <see cref="CommandType"/> enumeration value.</param>
		/// <param name="commandText">The name of the stored procedure or the statement to execute.</param>
		/// <param name="parameters">The array of <see cref="IDataParameter"/> objects to be used.</param>	
		/// <param name="keepOpenedConnection">Returns trues if the connection is already opened.</param>
		/// <exception cref="ArgumentNullException"> One of the following errors occurred:
		///		<list type="bullet">
		///			<item>
		///			The provided command text is a null reference (Nothing in VB.NET) or an empty string.
		///			</item>
		///			<item>
		///			The provided provider or its connection is a null reference (Nothing in VB.NET).
		///			</item>
		///		</list>
		/// </exception>
		/// <exception cref="ArgumentException">
		///		The provided transaction was already committed or rolled back.
		/// </exception>
		private static void PrepareCommand(DataBaseProvider provider,
											IDbTransaction transaction,
											IDbCommand command,
											CommandType commandType,
											string commandText,
											DataBaseParameters parameters,
											out bool keepOpenedConnection)
		{
			// Verify the command text 
			if ((commandText == null) || (commandText.Length == 0))
			{
				// All checks come before the connection is opened, so an invalid call never opens
				// it. In that case keepOpenedConnection is left unassigned, and callers, which
				// start it at true, close nothing.
				throw new ArgumentNullException("commandText");
			}

			// Verify the provider
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}

			// Verify the provider
			if (provider.Connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			//Sets the command timeout depending on the provider being used
			provider.SetCommandTimeout(command);

			// Open the connection if it is close
			if (provider.Connection.State == ConnectionState.Closed)
			{
				// Set before Open. If Open throws, the caller still sees false and calls Close on
				// the unopened connection, which ADO.NET connections accept.
				keepOpenedConnection = false;
				// Open the connection
				provider.Connection.Open();
			}
			else
			{
				// A connection that was already open belongs to the caller, and these helpers
				// never close it.
				keepOpenedConnection = true;
			}

			// Set the command
			command.CommandType = commandType;
			command.CommandText = commandText;

			// Check transaction
			if (transaction != null)
			{
				// ADO.NET clears a transaction's Connection once the transaction is committed or
				// rolled back. This check runs after the connection may already have been opened.
				if (transaction.Connection == null)
				{
					throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
				}
				else
				{
					command.Transaction = transaction;
				}
			}

			// Check if is necessary use the parameters
			if (parameters != null)
			{
				// Add the parameters
				foreach (IDataParameter parameter in parameters)
				{
					// Parameters keep the order of the collection, which matters for providers
					// that bind by position, such as OleDb.
					command.Parameters.Add(parameter);
				}

				// Runs once, after every parameter is in place and only when parameters were
				// given, so the provider sees the full set.
				provider.ChangeNamedParameters(ref command);
			}
		}
	}
}
