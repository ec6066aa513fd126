using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Management;
using CALBETEC.Mercury.Common;

namespace CALBETEC.Mercury.Common.Data
{
	/// <summary>
	/// A helper class to encapsulate the ADO.NET data access objects.
	/// </summary>
	public class DataAccess
	{
		#region Public Constants Members

		/// <summary>
		/// Fallback command timeout, in seconds, used when configuration gives no usable value.
		/// </summary>
		public const int DEFAULT_COMMAND_TIMEOUT = 300;

		// Individual Communication Source Type, the following constants classify the individual
		// source in three ways
		public const string INDV_ORG_TYP_MESSAGE     = "M";
		public const string INDV_ORG_TYP_CUSTOMER    = "U";
		public const string INDV_ORG_TYP_RECIPIENT   = "B";
		public const string INDV_ORG_TYP_SALE		 = "X";
		public const string INDV_ORG_TYP_TICKET		 = "A";
		public const string INDV_ORG_TYP_PRODUCT		 = "P";	
		public const string INDV_ORG_TYP_EVENTLOCATION	 = "Q";	
		public const string INDV_ORG_TYP_EVENTS		 = "N";	
		
		// Order & Messaging Constants
		public const string COMMENT_TYPE_ORDER_FROM			= "OFROM";   // Order From
		public const string COMMENT_TYPE_ORDER_TO			= "OTO";	   // Order To
		public const string COMMENT_TYPE_DEL_DATE_INST		= "DINST";   // Delivery Instruction
		public const string COMMENT_TYPE_SPEC_INST           = "SINST";   // Special Instruction
		public const string COMMENT_TYPE_MSG_HEADER	         = "MHDR";    // Message Text
		public const string COMMENT_TYPE_MSG_FOOTER	         = "MFTR";    // Message Text
		public const string COMMENT_TYPE_ORDER_HEADER		= "OHDR";    // Order Footer
		public const string COMMENT_TYPE_ORDER_FOOTER		= "OFTR";    // Order Footer
		public const string COMMENT_TYPE_OPERATOR          = "OPER";    // Operator user comment
		public const string COMMENT_TYPE_GEN_TEXT          = "GENTX";   // General comment
		public const string COMMENT_TYPE_REASON_TEXT	   = "RSNTX";   // Reason you might lose money for this order
		public const string COMMENT_TYPE_NOTES			   = "NOTES";
		public const string COMMENT_TYPE_CREDIT_REF		   = "CRDRF";	// FTDE indicator
		/// <summary>
		/// The misspelt COMMNET prefix is part of the public name, so callers refer to it that way.
		/// </summary>
		public const string COMMNET_TYPE_MULTIPLE_RECIP    = "MRECP";
		public const string COMMNET_TYPE_TICKET_REF        = "TICRF";
		public const string COMMENT_TYPE_ORDERED_BY        = "ORDBY";// data-entry operator's name, from the eADS
		public const string COMMENT_TYPE_SEL_GUIDE_RECIPE  = "RCPE"; // Product's recipe from guide
		public const string COMMENT_TYPE_FLORIST_CONTACT   = "FLCON";// Florist contact author, comments etc.
		public const string COMMENT_TYPE_FLORIST_INFO      = "FLINF";// Florist information 
		public const string COMMENT_TYPE_INVOICE_ADDR	   = "INVO"; // Invoice address comments
		#endregion

		/// <summary>
		/// Applied to every command built by CreateCommand, unless a timeout overload has set
		/// _callTimeout for its own call.
		/// </summary>
		private static int _commandTimeout;
		/// <summary>
		/// The timeout of a timeout overload's call, kept per thread, so commands that other threads
		/// create meanwhile keep _commandTimeout.
		/// </summary>
		[ThreadStatic]
		private static int? _callTimeout;

		/// <summary>
		/// Starts from the default so the field holds a valid value even if reading configuration
		/// throws. A negative configured value is also replaced by the default, while zero is kept
		/// as configured.
		/// </summary>
		static DataAccess()
		{
			_commandTimeout = DEFAULT_COMMAND_TIMEOUT;

			// Any failure while reading configuration leaves the default in place instead of
			// failing type initialisation, which would make every later DataAccess call throw.
			try
			{
				GeneralSystemConfiguration config = new GeneralSystemConfiguration();
				_commandTimeout = config.DataAccessCommandTimeout;
				if (_commandTimeout < 0)
					_commandTimeout = DEFAULT_COMMAND_TIMEOUT;
			}
			catch
			{
				_commandTimeout = DEFAULT_COMMAND_TIMEOUT;
			}
		}

		/// <summary>
		/// To prevent from creating an instance of DataAccess class.
		/// </summary>
		private DataAccess()
		{
		}


		#region StartTransaction
		/// <summary>
		/// Start a transaction based on a specified Connection.
		/// </summary>
		/// <param name="connection">The connection to start a transaction with.</param>
		/// <returns>The transaction object started.</returns>
		public static MercuryDataTransaction StartTransaction(IDbConnection connection)
		{
			// The MercuryDataTransaction holds the transaction. Callers commit or roll back
			// through it and own the connection it uses.
			return new MercuryDataTransaction(connection);
		}
		#endregion	
		
		#region CreateTransaction
		/// <summary>
		/// Start a transaction based on a specified database.
		/// </summary>
		/// <param name="database">The database to start a transaction with.</param>
		/// <returns>The transaction object started.</returns>
		public static MercuryDataTransaction CreateTransaction(Database database)
		{
			return new MercuryDataTransaction(database);
		}
		#endregion

		#region ExecuteNonQuery
		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(Database database, CommandType commandType, string commandText)
		{
			// A null parameter array means no parameters are attached.
			return ExecuteNonQuery(database, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="timeOut">How long this command should try for before timing out (in Sec).</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(Database database, CommandType commandType, string commandText, int timeOut)
		{
			// Sets the timeout for this call only, on this thread. The finally block restores the
			// previous value even when execution throws.
			int? old = _callTimeout;
			_callTimeout = timeOut;
			try
			{
				return ExecuteNonQuery(database, commandType, commandText, (IDbDataParameter[])null);
			}
			finally
			{
				_callTimeout = old;
			}
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(Database database, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// The connection is opened here, before the inner overload runs. PrepareCommand
			// therefore sees it open and leaves closing to this using block, which disposes it
			// even on failure.
			using(IDbConnection connection = CreateConnection(database))
			{
				connection.Open();
				return ExecuteNonQuery(connection, commandType, commandText, commandParameters);
			}			
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText)
		{
			return ExecuteNonQuery(connection, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="timeOut">How long this command should try for before timing out (in Sec).</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText, int timeOut)
		{
			// Same per-thread timeout for this call as the database overload, restored in finally.
			int? old = _callTimeout;
			_callTimeout = timeOut;
			try
			{
				return ExecuteNonQuery(connection, commandType, commandText, (IDbDataParameter[])null);
			}
			finally
			{
				_callTimeout = old;
			}
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// Both an open and a closed connection are accepted. A closed one is opened by
			// PrepareCommand and closed again below only in that case, so a connection the caller
			// opened stays open.
			if(connection == null) throw new ArgumentNullException("connection");	
			// Create the command and prepare it to be executed.
			IDbCommand command = CreateCommand(commandText, connection);
			bool mustCloseConnection = false;
			// Sets mustCloseConnection to true only if the connection had to be opened here.
			PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters, out mustCloseConnection);

			int ret;
			try
			{
				// execute against the database.
				ret = command.ExecuteNonQuery();

				// cleanup the parameters for the next use of the command.
				command.Parameters.Clear();
			}
			finally
			{
				// A connection opened here is closed again, also when ExecuteNonQuery throws.
				if(mustCloseConnection) connection.Close();
			}

			return ret;
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText)
		{
			return ExecuteNonQuery(mercTransaction, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute an SQL statement that returns no records (update, insert, delete, and etc).
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// The transaction's connection is never closed here. Its lifetime belongs to whoever
			// created the transaction.
			if(mercTransaction == null) throw new ArgumentNullException("mercTransaction");	
			// A committed or rolled-back ADO.NET transaction has a null Connection, so that state
			// is rejected before a command is built on it.
			if(mercTransaction.Transaction != null && mercTransaction.Transaction.Connection == null)
				throw new ArgumentException("The transaction was rolledbacked or committed, please provide an open transaction.", "transaction");

			// Create the command and prepare it to be executed.
			IDbCommand command = CreateCommand(commandText, mercTransaction.Transaction.Connection, mercTransaction);
			bool mustCloseConnection = false;
			PrepareCommand(command, mercTransaction.Transaction.Connection, mercTransaction.Transaction, commandType, commandText, commandParameters, out mustCloseConnection);

			// execute against the database.
			int ret = command.ExecuteNonQuery();

			// cleanup the parameters for the next use of the command.
			command.Parameters.Clear();

			return ret;
		}
		#endregion

		#region ExecuteDataset
		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(Database database, CommandType commandType, string commandText)
		{
			return ExecuteDataset(database, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(Database database, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// Opens first so the inner overload does not close the connection. The using block
			// disposes it after the DataSet is filled.
			using(IDbConnection connection = CreateConnection(database))
			{
				connection.Open();
				return ExecuteDataset(connection, commandType, commandText, commandParameters);
			}
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="datasetInstance">The DataSet instance to be filled.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(Database database, CommandType commandType, string commandText, DataSet datasetInstance, params IDbDataParameter[] commandParameters)
		{
			// As above. The caller's DataSet is filled and returned rather than a new one.
			using(IDbConnection connection = CreateConnection(database))
			{
				connection.Open();
				return ExecuteDataset(connection, commandType, commandText, datasetInstance, commandParameters);
			}
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText)
		{
			return ExecuteDataset(connection, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			if(connection == null) throw new ArgumentNullException("connection");

			// Create the command ot be executed.
			IDbCommand command = CreateCommand(commandText, connection);
			bool mustCloseConnection = false;
			// If the connection was closed on entry, it is opened here and closed below once the
			// fill completes.
			PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters, out mustCloseConnection);

			// Execute query and fill the returned data into the data adapter.
			IDbDataAdapter adapter = CreateDataAdapter(command);
			// A fresh DataSet gets one table per result set, named Table, Table1, Table2 and so on
			// by the adapter's defaults.
			DataSet ds = new DataSet();
			try
			{
				adapter.Fill(ds);

				//Cleanup the parameter for the next use of the command.
				command.Parameters.Clear();
			}
			finally
			{
				// Cleanup the temporaer connection, also when the fill throws.
				if(mustCloseConnection) connection.Close();

				// Cleanup the data adapter.
				if(adapter is IDisposable) ((IDisposable)adapter).Dispose();
			}

			return ds;
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="datasetInstance">The DataSet instance to be filled.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText, DataSet datasetInstance, params IDbDataParameter[] commandParameters)
		{
			// datasetInstance must not be null, because its Tables are read below.
			if(connection == null) throw new ArgumentNullException("connection");

			// Create the command ot be executed.
			IDbCommand command = CreateCommand(commandText, connection);
			bool mustCloseConnection = false;
			PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters, out mustCloseConnection);

			// Execute query and fill the returned data into the data adapter.
			IDbDataAdapter adapter = CreateDataAdapter(command);
		
			// Get the table mappings
			int index = 0;
			// An empty DataSet adds no mappings, so results arrive under the default names Table,
			// Table1 and so on.
			foreach(DataTable table in datasetInstance.Tables)
			{
				// The first result set has no numeric suffix in the adapter's naming, which is why
				// index 0 is handled separately.
				if(index == 0)
					((DataTableMappingCollection)adapter.TableMappings).AddRange(new DataTableMapping[]{new DataTableMapping("Table", table.TableName)});
				else
					((DataTableMappingCollection)adapter.TableMappings).AddRange(new DataTableMapping[]{new DataTableMapping("Table" + index, table.TableName)});
				index++;	
			}
			// Existing tables and their schema receive the rows. Rows already present are kept, so
			// the fill adds to them.
			try
			{
				adapter.Fill(datasetInstance);
			
				//Cleanup the parameter for the next use of the command.
				command.Parameters.Clear();
			}
			finally
			{
				// Cleanup the temporaer connection, also when the fill throws.
				if(mustCloseConnection) connection.Close();

				// Cleanup the data adapter.
				if(adapter is IDisposable) ((IDisposable)adapter).Dispose();
			}
			
			return datasetInstance;
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText)
		{
			return ExecuteDataset(mercTransaction, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// The argument name reported here differs from the parameter name mercTransaction.
			if(mercTransaction == null) throw new ArgumentNullException("transaction");
			if(mercTransaction.Transaction != null && mercTransaction.Transaction.Connection == null)
				throw new ArgumentException("The transaction was rollbacked or committed, please provide an open transaction.", "mercTransaction");

			// Create the command ot be executed.
			IDbCommand command = CreateCommand(commandText, mercTransaction.Transaction.Connection, mercTransaction);
			bool mustCloseConnection = false;
			PrepareCommand(command, mercTransaction.Transaction.Connection, mercTransaction.Transaction, commandType, commandText, commandParameters, out mustCloseConnection);

			// Execute query and fill the returned data into the data adapter.
			IDbDataAdapter adapter = CreateDataAdapter(command);
			DataSet ds = new DataSet();
			// The connection is left open because it belongs to the transaction.
			adapter.Fill(ds);

			//Cleanup the parameter for the next use of the command.
			command.Parameters.Clear();

			// Cleanup the data adapter.
			if(adapter is IDisposable) ((IDisposable)adapter).Dispose();

			return ds;
		}

		/// <summary>
		/// Execute a SQL statement that returns a DataSet.
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="datasetInstance">The DataSet instance to be filled.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The DataSet containing the result.</returns>
		public static DataSet ExecuteDataset(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText, DataSet datasetInstance, params IDbDataParameter[] commandParameters)
		{
			if(mercTransaction == null) throw new ArgumentNullException("transaction");
			if(mercTransaction.Transaction != null && mercTransaction.Transaction.Connection == null)
				throw new ArgumentException("The transaction was rollbacked or committed, please provide an open transaction.", "mercTransaction");
			
			// Create the command ot be executed.
			IDbCommand command = CreateCommand(commandText, mercTransaction.Transaction.Connection, mercTransaction);
			bool mustCloseConnection = false;
			PrepareCommand(command, mercTransaction.Transaction.Connection, mercTransaction.Transaction, commandType, commandText, commandParameters, out mustCloseConnection);

			// Execute query and fill the returned data into the data adapter.
			IDbDataAdapter adapter = CreateDataAdapter(command);
			
			// Get the table mappings
			int index = 0;
			foreach(DataTable table in datasetInstance.Tables)
			{
				if(index == 0)
					((DataTableMappingCollection)adapter.TableMappings).AddRange(new DataTableMapping[]{new DataTableMapping("Table", table.TableName)});
				else
					((DataTableMappingCollection)adapter.TableMappings).AddRange(new DataTableMapping[]{new DataTableMapping("Table" + index, table.TableName)});
				index++;	
			}
			// Runs inside the transaction, so the rows read reflect its uncommitted changes.
			adapter.Fill(datasetInstance);
			
			//Cleanup the parameter for the next use of the command.
			command.Parameters.Clear();
			
			// Cleanup the data adapter.
			if(adapter is IDisposable) ((IDisposable)adapter).Dispose();
			
			return datasetInstance;
		}
		#endregion

		#region ExecuteScalar
		/// <summary>
		/// Execute a SQL statement that returns a scalar value.
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The scalar value returned from the execution of the command.</returns>
		public static object ExecuteScalar(Database database, CommandType commandType, string commandText)
		{
			return ExecuteScalar(database, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute a SQL statement that returns a scalar value.
		/// </summary>
		/// <param name="database">The database to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The scalar value returned from the execution of the command.</returns>
		public static object ExecuteScalar(Database database, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// Opens the connection before the inner overload so that overload does not close it.
			// The using block disposes it afterwards.
			using(IDbConnection connection = CreateConnection(database))
			{
				connection.Open();
				return ExecuteScalar(connection, commandType, commandText, commandParameters);
			}
		}

		/// <summary>
		/// Execute a SQL statement that returns a scalar value.
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The scalar value returned from the execution of the command.</returns>
		public static object ExecuteScalar(IDbConnection connection, CommandType commandType, string commandText)
		{
			return ExecuteScalar(connection, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute a SQL statement that returns a scalar value.
		/// </summary>
		/// <param name="connection">The connection to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The scalar value returned from the execution of the command.</returns>
		public static object ExecuteScalar(IDbConnection connection, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			if(connection == null) throw new ArgumentNullException("connection");

			// Create the command ot be executed.
			IDbCommand command = CreateCommand(commandText, connection);
			bool mustCloseConnection = false;
			// The connection is opened here only if it was closed on entry.
			PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters, out mustCloseConnection);

			// execute query and get the returned result.
			object retVal;
			try
			{
				retVal = command.ExecuteScalar();
			}
			catch
			{
				// A connection opened here is closed again when the query throws.
				if(mustCloseConnection) connection.Close();
				throw;
			}

            // If return value is null, check the command parameters for a return value
            // Executing a proc that returns using SQL SERVER type params is returning null in the
            // execute scalar for some reason.  This gets the return value from the SQL SERVER param
            if ( retVal == null )
            {
                // Used only when ExecuteScalar returned null, meaning no result set. The first
                // parameter with direction ReturnValue supplies the value instead, which lets a
                // stored procedure's RETURN value be read through this method.
                try
                {
                    // Errors while reading parameters are swallowed. In that case the null from
                    // ExecuteScalar is returned.
                    foreach ( IDbDataParameter parm in command.Parameters )
                    {
                        // Only the first ReturnValue parameter is used. Output parameters are not
                        // examined.
                        if ( parm.Direction == ParameterDirection.ReturnValue )
                        {
                            // After execution this can be DBNull.Value rather than null, so
                            // callers casting the result must handle both.
                            retVal = parm.Value;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }

			//Cleanup the parameter for the next use of the command.
			command.Parameters.Clear();

			// Cleanup the temporaer connection.
			if(mustCloseConnection) connection.Close();

			return retVal;

		}

		/// <summary>
		/// Execute a SQL statement that returns a scalar value.
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <returns>The scalar value returned from the execution of the command.</returns>
		public static object ExecuteScalar(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText)
		{
			return ExecuteScalar(mercTransaction, commandType, commandText, (IDbDataParameter[])null);
		}

		/// <summary>
		/// Execute a SQL statement that returns a scalar value.
		/// </summary>
		/// <param name="mercTransaction">The transaction to execute against for scalar value.</param>
		/// <param name="commandType">The type of the command text.</param>
		/// <param name="commandText">The command text to execute, which is an SQL statement.</param>
		/// <param name="commandParameters">The parameters that need to bind to the command text before execution.</param>
		/// <returns>The scalar value returned from the execution of the command.</returns>
		public static object ExecuteScalar(MercuryDataTransaction mercTransaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
		{
			// The connection is never closed here. It stays with the transaction.
			if(mercTransaction == null) throw new ArgumentNullException("mercTransaction");
			if(mercTransaction.Transaction != null && mercTransaction.Transaction.Connection == null)
				throw new ArgumentException("The transaction was rollbacked or committed, please provide an open transaction.", "mercTransaction");

			// Create the command ot be executed.
			IDbCommand command = CreateCommand(commandText, mercTransaction.Transaction.Connection, mercTransaction);
			bool mustCloseConnection = false;
			PrepareCommand(command, mercTransaction.Transaction.Connection, mercTransaction.Transaction, commandType, commandText, commandParameters, out mustCloseConnection);

			// execute query and get the returned result.
			object retVal = command.ExecuteScalar();

            // If return value is null, check the command parameters for a return value
            // Executing a proc that returns using SQL SERVER type params is returning null in the
            // execute scalar for some reason.  This gets the return value from the SQL SERVER param
            if ( retVal == null )
            {
                // Same fallback to the ReturnValue parameter as the connection overload.
                try
                {
                    foreach ( IDbDataParameter parm in command.Parameters )
                    {
                        if ( parm.Direction == ParameterDirection.ReturnValue )
                        {
                            retVal = parm.Value;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }

			//Cleanup the parameter for the next use of the command.
			command.Parameters.Clear();

			return retVal;
		}
		#endregion
		
		#region CreateConnection
		/// <summary>
		/// Create a data connection based on the database.
		/// </summary>
		/// <param name="database">The database</param>
		/// <returns>Data Connection</returns>
		public static IDbConnection CreateConnection(Database database)
		{ 
			// Always a SQL Server connection, whatever the database value. The connection is
			// returned unopened and the caller must open and dispose it.
			return new System.Data.SqlClient.SqlConnection(LoadConnectionString(database));
		}
		#endregion

		#region CreateDataAdapter
		/// <summary>
		/// Create a Data Adapter based on the database.
		/// </summary>
		/// <param name="selectCommandText">SQL SELECT to generate the data set.</param>
		/// <param name="database">The database.</param>
		/// <returns>Data Adapter for a specific database.</returns>
		public static IDbDataAdapter CreateDataAdapter(string selectCommandText, Database database)
		{
			// The connection created here is not opened. The adapter's Fill opens and closes a
			// closed connection itself.
			return CreateDataAdapter(selectCommandText, CreateConnection(database));
		}

		/// <summary>
		/// Create a Data Adapter based on the connection.
		/// </summary>
		/// <param name="selectCommandText">SQL SELECT to generate the data set.</param>
		/// <param name="selectConnection">Connection for the SELECT.</param>
		/// <returns>Data Adapter for a specific database and connection.</returns>
		public static IDbDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection selectConnection)
		{
			return CreateDataAdapter(CreateCommand(selectCommandText, selectConnection));
		}

		/// <summary>
		/// Create a Data Adapter based on the database.
		/// </summary>
		/// <param name="database">The database.</param>
		/// <returns>Data Adapter for a specific database.</returns>
		public static IDbDataAdapter CreateDataAdapter(Database database)
		{
			// The database argument is not used. The adapter has no select command yet.
			return new System.Data.SqlClient.SqlDataAdapter();
		}

		/// <summary>
		/// Create a Data Adapter based on the Command.
		/// </summary>
		/// <param name="selectCommand">SELECT Command which has already been setup.</param>
		/// <returns>Data Adapter for the specific databas whose connection is detected from the command.</returns>
		public static IDbDataAdapter CreateDataAdapter(IDbCommand selectCommand)
		{
			// The adapter type follows the command's provider. Any other provider throws
			// MercuryException.
			if(selectCommand == null) throw new ArgumentNullException("selectCommand");
			
			if(selectCommand is System.Data.SqlClient.SqlCommand)
				return new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)selectCommand);
			else if(selectCommand is System.Data.OleDb.OleDbCommand)
				return new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)selectCommand);
			else if(selectCommand is System.Data.Odbc.OdbcCommand)
				return new System.Data.Odbc.OdbcDataAdapter((System.Data.Odbc.OdbcCommand)selectCommand);
			else
				throw new MercuryException(ErrorMessages.UnsupportedProvider);
		}
		#endregion

		#region CreateCommand
		/// <summary>
		/// Create a command with the given connection.
		/// </summary>
		/// <param name="cmdText">SQL command text, i.e. SQL Statement or Store Procedure name.</param>
		/// <param name="connection">The connection for the command.</param>
		/// <returns>Command object.</returns>
		public static IDbCommand CreateCommand(string cmdText, IDbConnection connection)
		{
			// With no transaction the connection is required. A null connection throws
			// ArgumentNullException.
			return CreateCommand(cmdText, connection, null);
		}

		/// <summary>
		/// Create a command with the given transaction.
		/// </summary>
		/// <param name="cmdText">SQL command text, i.e. SQL Statement or Store Procedure name.</param>
		/// <param name="mercTransaction">The transaction for the command.</param>
		/// <returns>Command object.</returns>
		public static IDbCommand CreateCommand(string cmdText, MercuryDataTransaction mercTransaction)
		{
			// The connection is taken from the transaction, so none is passed.
			return CreateCommand(cmdText, null, mercTransaction);
		}

		/// <summary>
		/// Create a command with the given database.
		/// </summary>
		/// <param name="database">The database where a command will be onto.</param>
		/// <returns>Command object.</returns>
		public static IDbCommand CreateCommand(Database database)
		{
			SqlCommand retCommand = new SqlCommand(null, (SqlConnection)CreateConnection(database));
			// A constructor never returns null, so this check is always true and the timeout is
			// always applied.
			if(retCommand != null)
				retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
			return retCommand;
		}
		#endregion
		
		#region CreateParameter
		/// <summary>
		/// Create a parameter in the specified database.
		/// </summary>
		/// <param name="database">The database where the parameter is to be created for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type (DbType).</param>
		/// <param name="size">Parameter size</param>
		/// <param name="direction">Parameter direction.</param>
		/// <param name="precision">Parameter precision.</param>
		/// <param name="scale">Parameter scale.</param>
		/// <param name="sourceColumn">Source column.</param>
		/// <param name="sourceVersion">Source version</param>
		/// <param name="parameterValue">Parameter value.</param>
		/// <returns>The parameter object created.</returns>
		public static IDbDataParameter CreateParameter(Database database, string name, DbType type, Int32 size, 
			ParameterDirection direction, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object parameterValue)
		{
			// The fuller overload builds on the shorter ones. Name, DbType, size and source column
			// are set first, then direction, precision, scale, source version and value.
			IDbDataParameter parameter = CreateParameter(database, name, type, size, sourceColumn);
			parameter.Direction = direction;
			parameter.Precision = precision;
			parameter.Scale = scale;
			parameter.SourceColumn = sourceColumn;
			parameter.SourceVersion = sourceVersion;
			// A null value or an empty string is stored as DBNull.Value.
			SetParameterValue(ref parameter, parameterValue);
			
			return parameter;
		}

		/// <summary>
		/// Create a parameter in the specified database.
		/// </summary>
		/// <param name="database">The database where the parameter is to be created for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type (DbType).</param>
		/// <param name="size">Parameter size</param>
		/// <param name="sourceColumn">Source column.</param>
		/// <returns>The parameter object created.</returns>
		public static IDbDataParameter CreateParameter(Database database, string name, DbType type, Int32 size, string sourceColumn)
		{
			IDbDataParameter parameter = CreateParameter(database, name, type, size);
			parameter.SourceColumn = sourceColumn;
			
			return parameter;
		}

		/// <summary>
		/// Create a parameter in the specified database.
		/// </summary>
		/// <param name="database">The database where the parameter is to be created for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type (DbType).</param>
		/// <param name="size">Parameter size</param>
		/// <returns>The parameter object created.</returns>
		public static IDbDataParameter CreateParameter(Database database, string name, DbType type, Int32 size)
		{
			IDbDataParameter parameter = CreateParameter(database, name, type);
			// Size sets the maximum length for variable-length types and is ignored by fixed-size
			// types.
			parameter.Size = size;
						
			return parameter;
		}

		/// <summary>
		/// Create a parameter in the specified database.
		/// </summary>
		/// <param name="database">The database where the parameter is to be created for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type (DbType).</param>
		/// <returns>The parameter object created.</returns>
		public static IDbDataParameter CreateParameter(Database database, string name, DbType type)
		{
			// Passing null stores DBNull.Value first. The caller sets Value later, or
			// AttachParameters leaves it as DBNull.
			IDbDataParameter parameter = CreateParameter(database, name, null);
			// Setting DbType after creation overrides the type the provider would otherwise infer
			// from the value.
			parameter.DbType = type;
			
			return parameter;
		}

		/// <summary>
		/// Create a parameter in the specified database.
		/// </summary>
		/// <param name="database">The database where the parameter is to be created for.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="parameterValue">Parameter value.</param>
		/// <returns>The parameter object created.</returns>
		public static IDbDataParameter CreateParameter(Database database, string name, object parameterValue)
		{
			// Value-only parameters have no DbType set explicitly, so the provider infers the type
			// from the value.
			IDbDataParameter parameter = CreateParameter(database);
			parameter.ParameterName = name;
			SetParameterValue(ref parameter, parameterValue);

			return parameter;
		}

		/// <summary>
		/// Create a parameter in the specified database.
		/// </summary>
		/// <param name="database">The database where the parameter is to be created for.</param>
		/// <returns>The parameter object created.</returns>
		public static IDbDataParameter CreateParameter(Database database)
		{
			// Always a SqlParameter, whatever the database. It can only be added to SqlClient
			// commands.
			return new System.Data.SqlClient.SqlParameter();
		}
		#endregion

		#region GetCatalogName
		/// <summary>
		/// Get the catalog name for a specific database.
		/// </summary>
		/// <param name="database"></param>
		/// <returns>Catalog name of the specific database.</returns>
		public static string GetCatalogName(Database database)
		{
			string catalog = null;
			// Paired values share one catalog and differ only in the login used by
			// LoadConnectionString.
			switch(database)
			{
				case Database.Logs:
				case Database.LogsSA:
					catalog = "MERCURY_LOG";
					break;
				case Database.Store:
				case Database.StoreSA:
					catalog = "Store";
					break;
				case Database.CALBETEC:
				case Database.FTDSA:
					catalog = "CALBETEC";
					break;
				case Database.UserDataSA:
					catalog = "User_Data";
					break;
				default:
					// Any other value uses the enum member's name as the catalog name.
					catalog = database.ToString();
					break;
			}	
			
			return catalog;
		}
		#endregion
		
		#region Common Functions used in the UI
		/// <summary>
		/// Gets the next value of the named counter from the Store database's GetNextCounter
		/// procedure, returned through the procedure's RETURN value.
		/// </summary>
		public static int GetNextCounter(string counterName)
		{
			// The cast to int throws if no ReturnValue is produced, for example a null or DBNull
			// result. The @RETURN parameter must be passed so the ExecuteScalar fallback can read
			// it.
			return  (int) ExecuteScalar(
				Database.Store, CommandType.StoredProcedure, "GetNextCounter", 
				DataAccess.CreateParameter(Database.Store, "@RETURN", DbType.Int32, 4, ParameterDirection.ReturnValue, 10, 0, null, DataRowVersion.Default, null),
				DataAccess.CreateParameter(Database.Store, "@ckey", counterName));
		}
		#endregion
		#region Private Helper Methods
		/// <summary>
		/// A non-null transaction takes precedence, and the connection argument is then ignored.
		/// The command is built for the provider of whichever connection applies, with the timeout
		/// of this call.
		/// </summary>
		private static IDbCommand CreateCommand(string cmdText, IDbConnection connection, MercuryDataTransaction mercTransaction)
		{
			if(mercTransaction == null)
			{
				// With no transaction, a connection is mandatory.
				if(connection == null) throw new ArgumentNullException("connection");
				
				if(connection is System.Data.SqlClient.SqlConnection)
				{
					SqlCommand retCommand = new SqlCommand(cmdText, (SqlConnection)connection);
					if(retCommand != null)
						retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
					return retCommand;
				}
				else if(connection is System.Data.OleDb.OleDbConnection)
				{
					OleDbCommand retCommand = new OleDbCommand(cmdText, (OleDbConnection)connection);
					if(retCommand != null)
						retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
					return retCommand;
				}
				else if(connection is System.Data.Odbc.OdbcConnection)
				{
					OdbcCommand retCommand = new OdbcCommand(cmdText, (OdbcConnection)connection);
					if(retCommand != null)
						retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
					return retCommand;
				}
			}
			else
			{
				if(mercTransaction == null) throw new ArgumentNullException("mercTransaction");
				
				// The transaction's connection decides the provider. The transaction is cast to
				// that provider's transaction type.
				if(mercTransaction.Transaction.Connection is System.Data.SqlClient.SqlConnection)
				{
					SqlCommand retCommand = new SqlCommand(cmdText, (SqlConnection)mercTransaction.Transaction.Connection, (SqlTransaction)mercTransaction.Transaction);
					if(retCommand != null)
						retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
					return retCommand;
				}
				else if(mercTransaction.Transaction.Connection is System.Data.OleDb.OleDbConnection)
				{
					OleDbCommand retCommand = new OleDbCommand(cmdText, (OleDbConnection)mercTransaction.Transaction.Connection, (OleDbTransaction)mercTransaction.Transaction);
					if(retCommand != null)
						retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
					return retCommand;
				}
				else if(mercTransaction.Transaction.Connection is System.Data.Odbc.OdbcConnection)
				{
					OdbcCommand retCommand = new OdbcCommand(cmdText, (OdbcConnection)mercTransaction.Transaction.Connection, (OdbcTransaction)mercTransaction.Transaction);
					if(retCommand != null)
						retCommand.CommandTimeout = _callTimeout ?? _commandTimeout;
					return retCommand;
				}
			}
			// Reached only when the connection is none of SqlClient, OleDb or Odbc.
			throw new MercuryException(ErrorMessages.UnsupportedProvider);
		}

		/// <summary>
		/// Load connection string for the specific database.
		/// </summary>
		/// <param name="database">The database</param>
		/// <returns>Connection string for the database.</returns>
		private static string LoadConnectionString(Database database)
		{
		// Every database is on the local machine.
		string machineName = "localhost";

		string connectionString = string.Empty;
	
			// Each database value has its own catalog and login. A value not listed leaves the
			// string empty and causes the exception below.
			switch (database)
			{
				case Database.Store:
					{
						connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=CALBETEC;pwd=" + "<store_password>";
						break;
					}
				case Database.Logs:
					{
						connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=ftdlog;pwd=" + "<log_password>";
						break;
					}
				case Database.StoreSA:
					connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=" + "<sa_user>" + ";pwd=" + "<sa_password>";
					break;
				case Database.LogsSA:
					connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=" + "<sa_user>" + ";pwd=" + "<sa_password>";
					break;
				case Database.CALBETEC:
					connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=CALBETEC;pwd=" + "<store_password>";
					break;
				case Database.FTDSA:
					connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=" + "<sa_user>" + ";pwd=" + "<sa_password>";
					break;
				case Database.UserDataSA:
					connectionString = "server=" + machineName + ";database=" + GetCatalogName(database) + ";user=" + "<sa_user>" + ";pwd=" + "<sa_password>";
					break;
			}
			// An unknown Database value ends here rather than producing an unusable connection.
			if(connectionString == null || connectionString.Length <= 0)
				throw new Exception("There is no database information configured.");
			return connectionString;
		}

		/// <summary>
		/// Set the value of a parameter.
		/// </summary>
		/// <param name="parameter">The parameter to set.</param>
		/// <param name="parameterValue">The parameter value to be set to the parameter.</param>
		private static void SetParameterValue(ref IDbDataParameter parameter, object parameterValue)
		{
			// Both null and an empty string become DBNull.Value, so an empty string is never sent
			// as a value. Any other value, including whitespace, is passed through unchanged.
			if(parameterValue != null)
			{
				if(parameterValue is string && ((string)parameterValue).Length == 0)
				{
					parameter.Value = DBNull.Value;
				}
				else
				{
					parameter.Value = parameterValue;
				}
			}
			else
			{
				parameter.Value = DBNull.Value;
			}
		}

		/// <summary>
		/// Create a parameter with the specified command, parameter direction and parameter name.
		/// The parameter data type will be set as binary.  If no data needs for this parameter,
		/// pass a null value in.
		/// </summary>
		/// <param name="command">The command for associating the created parameter.</param>
		/// <param name="parameterDirection">The parameter direction.</param>
		/// <param name="parameterName">The parameter name.</param>
		/// <param name="parameterValue">The parameter value.  It will be initially set as ByteArray.</param>
		/// <returns>The parameter object created.</returns>
		private static IDbDataParameter CreateBinaryParameter(IDbCommand command, ParameterDirection parameterDirection, string parameterName, object parameterValue)
		{
			IDbDataParameter parameter = null;
			// Any command that is not a SqlCommand is cast to OleDbCommand. An Odbc command would
			// throw InvalidCastException here.
			if(command is SqlCommand)
			{
				SqlParameter sqlParameter = ((SqlCommand)command).CreateParameter();
				// For SqlClient the parameter type is Text, while the OleDb branch uses Binary.
				sqlParameter.SqlDbType = System.Data.SqlDbType.Text;
				sqlParameter.Direction = parameterDirection;
				sqlParameter.ParameterName = parameterName;
				parameter = sqlParameter;
			}
			else
			{
				OleDbParameter oleDbParameter = ((OleDbCommand)command).CreateParameter();
				oleDbParameter.OleDbType = System.Data.OleDb.OleDbType.Binary;
				oleDbParameter.Direction = parameterDirection;
				oleDbParameter.ParameterName = parameterName;
				parameter = oleDbParameter;
			}			
			// A null value becomes DBNull.Value, as the summary says for parameters with no data.
			SetParameterValue(ref parameter, parameterValue);
			return parameter;
		}

		/// <summary>
		/// Link a specific list of parameters to a command before executing against the command.
		/// </summary>
		/// <param name="command">The command to be added parameters.</param>
		/// <param name="commandParameters">The parameters to be added to the command.</param>
		private static void AttachParameters(IDbCommand command, IDbDataParameter[] commandParameters)
		{
			if(command == null) throw new ArgumentNullException("command");
			if (commandParameters != null)
			{
				// Null entries in the array are skipped rather than added.
				foreach (IDbDataParameter p in commandParameters)
				{
					if (p != null)
					{
						// Check for derived output value with no value assigned
						if ( (p.Direction == ParameterDirection.InputOutput ||
							p.Direction == ParameterDirection.Input) &&
							(p.Value == null))
						{
							p.Value = DBNull.Value;
						}
						
						// Add throws if the parameter is already in another command's collection.
						// This is why each Execute method clears parameters afterwards.
						command.Parameters.Add(p);
					}
				}
			}
		}

		/// <summary> 
		/// This method will open the connection if it is closed, initialize the command with connection,
		/// command text, command type. It will also bind specific parameters to the command if any.
		/// </summary>
		/// <param name="cmd">command object to be prepared.</param>
		/// <param name="connection">the connection to be used.</param>
		/// <param name="transaction">the transaction to be used.</param>
		/// <param name="commandType">command type, i.e. text, proc, table etc</param>
		/// <param name="commandText">command text, i.e. SQL statement.</param>
		/// <param name="commandParameters">parameters to be bound to the command.</param>
		/// <param name="mustCloseConnection">mark if the connection was openned by this method.</param>
		private static void PrepareCommand(IDbCommand command, IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] commandParameters, out bool mustCloseConnection)
		{
			if(command == null) throw new ArgumentNullException("command");
			// An empty command text is reported as ArgumentNullException as well.
			if(commandText == null || commandText.Length == 0) throw new ArgumentNullException("commandText");
					
			// If connection is closed, open it.
			if(connection.State != ConnectionState.Open)
			{
				// Only a connection opened here is reported back for closing, so the caller's open
				// connection is not closed.
				mustCloseConnection = true;
				connection.Open();
			}
			else
			{
				// if we open the connection we will be responsible for closing it, otherwise it the client's formula.
				mustCloseConnection = false;
			}
            
			// assocaite the connection with the command
			command.Connection = connection;
	
			// set the command text (stored procedure name or SQL statement).
			command.CommandText = commandText;

			// if we were provided a transaction, assign it.
			if(transaction != null)
			{
				// Rejects a transaction whose Connection is null, which is the state after commit
				// or rollback.
				if(transaction.Connection == null) 
					throw new ArgumentException("The transaction was rollbacked or committed, please provide an open transaction.", "transaction");

				// Without this assignment, SqlClient rejects commands on a connection that has a
				// pending transaction.
				command.Transaction = transaction;
			}

			// set the command type
			command.CommandType = commandType;
			
			// attach the command parameters if they are provided.
			if(commandParameters != null)
			{
				AttachParameters(command, commandParameters);
			}
	
			return;
		}

		internal class ErrorMessages
		{
			internal static readonly string UnsupportedProvider;
			static ErrorMessages()
			{
				UnsupportedProvider = "Unsupported data provider specified in the application configuration settings";
			}
		}
		#endregion

	}
}
