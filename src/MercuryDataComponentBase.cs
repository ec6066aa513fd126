namespace CALBETEC.Mercury.Common {
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlClient;
	using CALBETEC.Mercury.Common.Data;

	/// <summary>
	/// Provides a base class for all mercury components that interact with the database.
	/// </summary>
	public abstract class MercuryDataComponentBase : MercuryComponentBase {
		private Database _database;
		private bool _alwaysUseTransactions;

		private bool _continueUpdateOnError;

		private string _insertCommandText = string.Empty;
		private string _updateCommandText = string.Empty;
		private string _deleteCommandText = string.Empty;
		private string _dataSetTableName = string.Empty;
		private DataRowState _dataRowStateForValidation = DataRowState.Added | DataRowState.Modified;

		private CommandType _defaultCommandType = CommandType.StoredProcedure;

		/// <summary>
		/// Constructor accepting a database on which to save dataSets.
		/// </summary>
		/// <param name="database">The database on which to save dataSets.</param>
		public MercuryDataComponentBase(Database database) {
			_database = database;
		}

		protected bool ContinueUpdateOnError {
			get { return _continueUpdateOnError; }
			set { _continueUpdateOnError = value; }
		}

		protected string UpdateCommandText {
			get { return _updateCommandText; }
			set { _updateCommandText = value; }
		}

		protected string InsertCommandText {
			get { return _insertCommandText; }
			set { _insertCommandText = value; }
		}

		protected string DeleteCommandText {
			get { return _deleteCommandText; }
			set { _deleteCommandText = value; }
		}

		protected string DataSetTableName {
			get { return _dataSetTableName; }
			set { _dataSetTableName = value; }
		}

		/// <summary>
		/// The database that the component's dataSets will be saved to.
		/// </summary>
		protected Database Database {
			get { return _database; }
		}

		/// <summary>
		/// The default row validation state which will be checked when
		/// performing a dataSet validation.
		/// </summary>
		protected DataRowState DataRowStateForValidation {
			get { return _dataRowStateForValidation; }
			set { _dataRowStateForValidation = value; }
		}

		/// <summary>
		/// The default command type which will be used when creating insert/
		/// update/delete commands. This may be overridden by the derived class
		/// by setting the command in an overridden PrepareCommand method.
		/// </summary>
		protected CommandType DefaultCommandType {
			get { return _defaultCommandType; }
			set { _defaultCommandType = value; }
		}

		protected bool AlwaysUseTransactions {
			get { return (_alwaysUseTransactions); }
			set { _alwaysUseTransactions = value; }
		}


		/// <summary>
		/// Clears all DataTable data errors that are contained in the provided DataTable.
		/// </summary>
		/// <param name="dataTable">A DataTable.</param>
		public static void ClearDataRowErrors(DataTable dataTable) {
			// A null table is ignored so callers need not check first.
			if (dataTable == null) {
				return;
			}

			foreach (DataRow dataRow in dataTable.Rows) {
				dataRow.ClearErrors();
			}
		}

		/// <summary>
		/// Reads all DataTable data errors from the provided DataTable.
		/// </summary>
		public static string RetrieveColumnErrors(DataTable dataTable) {
			string errorString = null;
            // Returns null, not an empty string, when the table has no row errors; each column
            // error ends with CRLF.
            foreach (DataRow dataRow in dataTable.GetErrors())
            {
                foreach (DataColumn dataColumn in dataRow.GetColumnsInError())
                {
                    errorString = errorString + dataRow.GetColumnError(dataColumn) + "\r\n";
                }
            }

			return errorString;
		}
        
		/// <summary>
		/// Implements the base Save behavior.
		/// </summary>
		/// <param name="dataSet">The DataSet containing the information that will be saved.</param>
		public virtual bool Save(DataSet dataSet) {
			return(Save(dataSet, null));
		}


		/// <summary>
		/// Implements the base Save behavior.
		/// </summary>
		/// <param name="dataSet">The DataSet containing the information that will be saved.</param>
		/// <param name="mercuryDataTransaction">a MercuryDataTransaction object to use while saving the dataSet</param>
		public virtual bool Save(DataSet dataSet, MercuryDataTransaction mercuryDataTransaction) 
		{
			// Timing is only stopped on the success path; a thrown error leaves this timing
			// unrecorded.
			int timeQuery = TimingStart();

			//Validate the component call.
			Validation.ValidateObjectNotNull("dataSet",dataSet);

			try 
			{
				Log.Write(LogLevel.Verbose, "Determining changes to dataSet...");
				if(dataSet.HasChanges()) 
				{
					// Errors from an earlier failed Save are cleared first, so a retry doesn't
					// fail on stale row errors.
					ClearDataRowErrors(GetMainDataTable(dataSet));

					// This returns a dataSet containing added, modified, deleted
					// and unchanged data ... so we need to clear its errors as well.
                  
					// This will return null unless there are changes...

					DataSet dataSetChanges = dataSet.GetChanges(_dataRowStateForValidation);
                  
					if(dataSetChanges != null) 
					{
						Log.Write(LogLevel.Debug, "Data has changed, performing row validation...");
						// Only rows in the DataRowStateForValidation states are checked; with the
						// default, deleted rows are never validated.
						ValidateDataSet(dataSetChanges);

						// This is going to copy all of the newly added or modified rows into
						// the original dataset, so that we may maintain errors on any rows...

						dataSet.Merge(dataSetChanges);

						// If there were any errors, then bail out of the update, but return
						// the original dataSet which has the row errors set on it...

						if(dataSetChanges.HasErrors) 
						{
							Log.Write(LogLevel.Debug, "Data is not valid, no data will be saved.");
							// Returning false rather than throwing tells the caller the data was
							// rejected by validation, with the row errors left on the caller's
							// DataSet for display.
							return false;
						}
					}

                    // If the data could potentially take more than one round trip
					// to the database, set a flag to use transactions regardless of any
					// assigned configuration...

					Log.Write(LogLevel.Debug, "Data is valid, determining if transactions should be used...");
					// More than one pending added, modified or deleted row in the main table means
					// several round trips, so transactions are forced on for this Save only; the
					// AlwaysUseTransactions setting stays as configured. If GetChanges returns null
					// here, GetMainDataTable throws and Save reports a database error.
					bool useTransactions = _alwaysUseTransactions;
					if(GetMainDataTable(dataSet.GetChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified)).Rows.Count > 1) 
					{
						useTransactions = true;
					}
			  
					// If transactions are to be used, but one has not been supplied, then
					// create one here, and make sure that it is committed when needed...
			  
					bool wasMercuryDataTransactionProvided = (mercuryDataTransaction != null);
					// A caller-supplied transaction is never committed, rolled back or disposed
					// here; the caller owns its outcome.
					if(!wasMercuryDataTransactionProvided) 
					{
						if(useTransactions) 
						{
							Log.Write(LogLevel.Verbose, "No external transaction was provided and useTransactions is true, creating one...");
							mercuryDataTransaction = new MercuryDataTransaction(_database);
						}
						else 
						{
							Log.Write(LogLevel.Verbose, "No external transaction was provided and useTransactions is false, so not creating one...");
						}
					}
					else 
					{
						Log.Write(LogLevel.Verbose, "Using provided external transaction...");
					}


					try 
					{
						// This will actually initialize the data adapter and the commands required to perform a
						// data update...
						Log.Write(LogLevel.Verbose, "Initializing data adapter...");

						IDbDataAdapter dataAdapter = DataAccess.CreateDataAdapter(_database);

						// Commands must be built before BeforeUpdate runs, so a derived class can
						// still adjust them there.
						PrepareAdapter(dataAdapter, mercuryDataTransaction);

						// Call a user method to allow them to perform any last minute, Before Update,
						// logic that is required...

						BeforeUpdate(dataSet, mercuryDataTransaction);
						Log.Write(LogLevel.Debug, "Updating dataSet in database...");

						((DbDataAdapter)dataAdapter).ContinueUpdateOnError = ContinueUpdateOnError;


						((DbDataAdapter)dataAdapter).Update(dataSet,GetMainDataTable(dataSet).TableName);

						// Call a user method to allow them to perform any After Update logic that
						// is required...

						AfterUpdate(dataSet, mercuryDataTransaction);

						// If this function did not receive a Transaction objects, then we will assume
						// that it also controls the commit or rollback of the Transaction that it
						// created locally...
					  
						if(!wasMercuryDataTransactionProvided && (mercuryDataTransaction != null)) 
						{
							Log.Write(LogLevel.Debug, "Committing transaction since I created it...");
							mercuryDataTransaction.Commit();
						}
					}
					catch(MercuryException secondExc) 
					{
						// Rollback precedes the rethrow so a locally created transaction never
						// outlives a failed update.
						if(!wasMercuryDataTransactionProvided && (mercuryDataTransaction != null)) 
						{
							Log.Write(LogLevel.Debug, "Rollback transaction since I created it...");
							mercuryDataTransaction.Rollback();
						}
						Log.Write(LogLevel.Info, "Caught an error while attempting to save dataset through adapter.", secondExc);
						// Rethrowing the caught variable resets its stack trace; the outer handler
						// logs it again at error level.
						throw secondExc;
					}
					catch(Exception exc) 
					{
						if(!wasMercuryDataTransactionProvided && (mercuryDataTransaction != null)) 
						{
							Log.Write(LogLevel.Debug, "Rollback transaction since I created it...");
							mercuryDataTransaction.Rollback();
						}
						Log.Write(LogLevel.Info, "Caught an error while attempting to save dataset through adapter.", exc);
						throw exc;
					}
					finally
					{
						// Call Dispose only if we created the mercuryDataTransaction variable.  Otherwise we don't need
						// to worry about it because the originator of the data transaction should be responsible for
						// disposition it.
						if(!wasMercuryDataTransactionProvided && (mercuryDataTransaction != null))
						{
							mercuryDataTransaction.Dispose();
						}
					}

					Log.Write(LogLevel.Debug, "Save dataSet completed successfully.");
				} // End if(dataSet.HasChanges())... do nothing if no changes ...
				else 
				{
					Log.Write(LogLevel.Debug, "Data in the dataset has not changed, no changes to be saved.");
				}

				// Log the timing info.
				TimingStop(timeQuery, "Save");

				// There were no exceptions and we're still here, so report success.
				return true;
			}
			catch (MercuryException mercuryComponentException) 
			{
				//Send the error to the log.
				Log.Write(LogLevel.Error, "Unable to save dataSet.", mercuryComponentException);

				// Mercury exceptions pass through unwrapped to keep their original error code.
				throw mercuryComponentException;
			}
			catch (Exception unknownExc) 
			{
				Log.Write(LogLevel.Error, "Unable to save dataSet.", unknownExc);

				// Any non-Mercury exception is wrapped as a DatabaseError, so callers only need to
				// catch MercuryException.
				throw new MercuryException(MercuryErrorCode.DatabaseError, unknownExc);
			}
		}


		/// <summary>
		/// Allows derived classes to validate the changed rows of the dataSet
		/// before it is saved.
		/// </summary>
		/// <param name="dataSet">The changed rows of the DataSet being saved.</param>
		protected virtual void ValidateDataSet(DataSet dataSet) 
		{
			// A derived class can override this method to
			// verify any dataset validity before the adapter
			// does anything with it...
		}

		/// <summary>
		/// Allows derived classes to add data to the stored procedure parameters collection
		/// for an insert operation.
		/// </summary>
		/// <param name="command">SqlCommand</param>
		protected virtual void PrepareInsertCommand(IDbCommand command) 
		{
		}
		
		/// <summary>
		/// Allows derived classes to add data to the stored procedure parameters collection
		/// for an update operation.
		/// </summary>
		/// <param name="command">SqlCommand</param>
		protected virtual void PrepareUpdateCommand(IDbCommand command) 
		{
		}

		/// <summary>
		/// Allows derived classes to add data to the stored procedure parameters collection
		/// for a delete operation.
		/// </summary>
		/// <param name="command">SqlCommand</param>
		protected virtual void PrepareDeleteCommand(IDbCommand command) 
		{
		}

		/// <summary>
		/// Gives an inheriting class a chance to do something before the dataAdapter.Update()
		/// is called.  The default behavior is to do nothing.  If there is a MercuryDataTransaction
		/// supplied by the caller, it will be provided at this stage.
		/// </summary>
		/// <param name="dataSet"></param>
		protected virtual void BeforeUpdate(DataSet dataSet, MercuryDataTransaction mercuryDataTransaction) 
		{
			// Do nothing by default...
		}
		
		/// <summary>
		/// Gives an inheriting class a chance to do something after the dataAdapter.Update()
		/// is called.  The default behavior is to do nothing.   If there is a MercuryDataTransaction
		/// supplied by the caller, it will be provided at this stage.
		/// </summary>
		/// <param name="dataSet"></param>
		protected virtual void AfterUpdate(DataSet dataSet, MercuryDataTransaction mercuryDataTransaction) 
		{
			// Do nothing by default...
		}

		/// <summary>
		/// Uses DataSetTableName when set, otherwise the first table. A missing name returns null
		/// from the indexer rather than throwing; an empty DataSet throws and is reported as a
		/// DatabaseError.
		/// </summary>
		protected DataTable GetMainDataTable(DataSet dataSet) 
		{
			try 
			{
				if((_dataSetTableName != null) && (_dataSetTableName.Length > 0)) 
				{
					return dataSet.Tables[_dataSetTableName];
				}
				else 
				{
					return dataSet.Tables[0];
				}
			}
			catch(Exception exc) 
			{
				Log.Write(LogLevel.Error, "No valid DataTables found in DataSet.");
				throw new MercuryException(MercuryErrorCode.DatabaseError, exc);
			}
		}

		/// <summary>
		/// Implements the behavior that initializes the SQLCommand object used by the SQLDataAdapter.
		/// </summary>
		/// <param name="dataAdapter">The SQLDataAdapter that will persist changes to the underlying database.</param>
		private void PrepareAdapter(IDbDataAdapter dataAdapter, MercuryDataTransaction mercuryDataTransaction) 
		{
			// This will prepare the CommandText and the Parameters collection prior to persisting
			// any data...
		  
			if(mercuryDataTransaction == null) 
			{
				// Without a transaction, all three commands share one new connection; opening and
				// closing it is left to the adapter.
				IDbConnection connection = DataAccess.CreateConnection(_database);

				// Prepare the insert command...

				if((_insertCommandText != null) && (_insertCommandText.Length > 0)) 
				{
					IDbCommand insertCommand = DataAccess.CreateCommand(_insertCommandText, connection);
					insertCommand.CommandType = _defaultCommandType;
					// The derived class sees each command after its type is set, so it may
					// override CommandType or add parameters.
					PrepareInsertCommand(insertCommand);
					dataAdapter.InsertCommand = insertCommand;
				}

                // Prepare the update command...

				if((_updateCommandText != null) && (_updateCommandText.Length > 0)) 
				{
					IDbCommand updateCommand = DataAccess.CreateCommand(_updateCommandText, connection);
					updateCommand.CommandType = _defaultCommandType;
					PrepareUpdateCommand(updateCommand);
					dataAdapter.UpdateCommand = updateCommand;
				}

				// Prepare the delete command...

				if((_deleteCommandText != null) && (_deleteCommandText.Length > 0)) 
				{
					IDbCommand deleteCommand = DataAccess.CreateCommand(_deleteCommandText, connection);
					deleteCommand.CommandType = _defaultCommandType;
					PrepareDeleteCommand(deleteCommand);
					dataAdapter.DeleteCommand = deleteCommand;
				}
			}
			else 
			{
				// Prepare the insert command...

				if((_insertCommandText != null) && (_insertCommandText.Length > 0)) 
				{
					IDbCommand insertCommand = DataAccess.CreateCommand(_insertCommandText, mercuryDataTransaction);
					insertCommand.CommandType = _defaultCommandType;
					PrepareInsertCommand(insertCommand);
					dataAdapter.InsertCommand = insertCommand;
				}

				// Prepare the update command...

				if((_updateCommandText != null) && (_updateCommandText.Length > 0)) 
				{
					IDbCommand updateCommand = DataAccess.CreateCommand(_updateCommandText, mercuryDataTransaction);
					updateCommand.CommandType = _defaultCommandType;
					PrepareUpdateCommand(updateCommand);
					dataAdapter.UpdateCommand = updateCommand;
				}

				// Prepare the delete command...

				if((_deleteCommandText != null) && (_deleteCommandText.Length > 0)) 
				{
					IDbCommand deleteCommand = DataAccess.CreateCommand(_deleteCommandText, mercuryDataTransaction);
					deleteCommand.CommandType = _defaultCommandType;
					PrepareDeleteCommand(deleteCommand);
					dataAdapter.DeleteCommand = deleteCommand;
				}
			}
		}

	}
}
