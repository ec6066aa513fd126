namespace CALBETEC.Mercury.Common {
	using System;
	using System.Collections;
	using System.ServiceProcess;
	using System.Data;
	using System.Data.SqlClient;

    using CALBETEC.Mercury.Common.Data;

    /// <summary>
	/// This component provides common data access methods for other MERCURY components.
	/// </summary>
	public class CommonDataAccess : MercuryDataComponentBase {

        /// <summary>
        /// Constructor. Uses the store database.
        /// </summary>
        public CommonDataAccess() : base(Database.Store) {}

        /// <summary>
        /// Used to load all store data.
        /// Uses the CP2StoreDataLoad stored procedure.
        /// </summary>
        public DataTable StoreDataLoad() {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "CP2StoreDataLoad");
            // A null result or a result with no tables is an error; a table with zero rows is
            // returned as is.
            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No stores loaded"); }
            return ds.Tables[0];
        }

        /// <summary>
        /// Used to load all tax data.
        /// Uses the CP2TaxDataLoad stored procedure.
        /// </summary>
        public DataTable TaxDataLoad() {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "CP2TaxDataLoad");
            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No tax codes loaded"); }
            return ds.Tables[0];
        }

        /// <summary>
        /// Used to load the delivery zones.
        /// Uses the SP AOPGetDeliveryZones.
        /// </summary>
        public DataTable DeliveryZoneLoad() 
        {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "AOPGetDeliveryZones",
                new IDbDataParameter[]{DataAccess.CreateParameter(Database.Store, "@zoneTypes", (int)LocalOrWireout.BOTH)});

            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No delivery zones loaded"); }
            return ds.Tables[0];
        }

        /// <summary>
        /// Used to load all wire codes.
        /// Uses the WireCodeDataLoad stored procedure.
        /// </summary>
        public DataTable WireCodeLoad() {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "WireCodeDataLoad");
            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No wire codes loaded"); }
            return ds.Tables[0];
        }

        /// <summary>
        /// Used to load all system product codes.
        /// Uses the AOPProductGetSys stored procedure.
        /// </summary>
        public DataTable SysProductLoad() {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "AOPProductGetSys");
            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No system products loaded"); }
            return ds.Tables[0];
        }

		/// <summary>
		/// Used to load all Quick Sale products codes.
		/// Uses the QuickSaleGetProducts stored procedure.
		/// </summary>
		public DataTable QuickSaleProductLoad()
		{
			DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "QuickSaleGetProducts");
			if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No Quick Sale products loaded"); }
			return ds.Tables[0];
		}


        /// <summary>
        /// Used to load the wire services.
        /// Uses the WireServiceDataLoad stored procedure.
        /// </summary>
        public DataTable WireServiceLoad() 
        {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "WireServiceDataLoad");
            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No wire services loaded"); }
            return ds.Tables[0];
        }

        /// <summary>
        /// Used to load the table that defines the amount the receiving florist will pay the creating florist
        /// Uses the WirePercentDataLoad stored procedure.
        /// </summary>
        public DataTable WirePercentLoad()
        {
            DataSet ds;
			ds = Data.DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "WirePercentDataLoad");
            if ((ds == null) || (ds.Tables.Count == 0)) { throw new Exception("No wire percentages loaded"); }
            return ds.Tables[0];
        }

        /// <summary>
        /// Calls a stored procedure to get the Currency Settings for the passed in Member Information
        /// </summary>
        /// <param name="memberCode">Member Code to look up</param>
        /// <param name="memberSuffix">Member Suffix to look up</param>
        /// <returns>DataTable containing results or null if failed</returns>
        public DataTable GetCurrencySettingsForMember(string memberCode, string memberSuffix)
        {
            DataTable returnedDataTable = null;

            ArrayList inputParams = new ArrayList();
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@memberCode", memberCode));
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@memberSuffix", memberSuffix));

            DataSet returnedDataSet = DataAccess.ExecuteDataset(Database.Store, 
                CommandType.StoredProcedure, 
                "GetCurrencySettingsForMember", 
                (IDbDataParameter[])inputParams.ToArray(typeof(IDbDataParameter)));

            // Unlike the Load methods, this does not throw when no table comes back and returns
            // null instead. A null DataSet here would throw.
            if(returnedDataSet.Tables.Count > 0)
            {
                returnedDataTable = returnedDataSet.Tables[0];
            }

            return returnedDataTable;
        }

        public DataTable GetFloristInfo(string memberCode, int wireServiceID)
        {
            DataTable returnedDataTable = null;

            ArrayList inputParams = new ArrayList();
            // The member code is sent under the @iid parameter name, which the procedure expects.
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@iid", memberCode));
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@wireServiceID", wireServiceID));

            DataSet returnedDataSet = DataAccess.ExecuteDataset(Database.Store, 
                CommandType.StoredProcedure, 
                "FloristGetAddressPhone", 
                (IDbDataParameter[])inputParams.ToArray(typeof(IDbDataParameter)));

            if (returnedDataSet.Tables.Count > 0)
            {
                returnedDataTable = returnedDataSet.Tables[0];
            }

            return returnedDataTable;
        }


        /// <summary>
        /// Used to update a database setting.
        /// Uses the ConfigSettingUpdate stored procedure.
        /// </summary>
        /// <param name="configGroup"></param>
        /// <param name="settingName"></param>
        /// <param name="settingValue"></param>
        public void UpdateDatabaseSetting(ConfigGroup configGroup, string settingName, string settingValue) {
            ArrayList inputParams = new ArrayList();
            // The enum is sent as its integer value, so reordering ConfigGroup members changes the
            // stored group ID.
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@configGroupID", Convert.ToInt32(configGroup)));  
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@settingName", settingName));  
            inputParams.Add(DataAccess.CreateParameter(Database.Store, "@settingValue", settingValue));  

            // Uses the component's Database, which the constructor fixes to the store database.
            DataAccess.ExecuteNonQuery(Database, System.Data.CommandType.StoredProcedure, "ConfigSettingUpdate",
                inputParams.ToArray(typeof(IDbDataParameter)) as IDbDataParameter[]);
        }

		/// <summary>
		/// Retrieves the states
		/// </summary>
		/// <param name="floristSearch">Filter. 1- only show states where florists exist, 0- show all states</param>
		/// <returns>StatesDataSet object containing the StateDT data table</returns>
		public StatesDataSet GetStates(int floristSearch) 
		{
			StatesDataSet statesDS = null;

			ArrayList inputParams = new ArrayList();
			inputParams.Add(DataAccess.CreateParameter(Database.Store, "@floristSearch", floristSearch));  

			statesDS = (StatesDataSet) Data.DataAccess.ExecuteDataset(Database.Store,
				CommandType.StoredProcedure, "GetStates", new StatesDataSet(),
				inputParams.ToArray(typeof(IDbDataParameter)) as IDbDataParameter[]);
		
			return statesDS;
		}

        /// <summary>
        /// Gets the details of the company/department that the state belonged to
        /// </summary>
        /// <param name="abbrev">The abbreviation to look up</param>
        /// <returns>dataset with detials</returns>
        public AbbreviationDataSet GetAbbrevDetail(string abbrev)
        {
            try
            {
                string logInfo = string.Format("abbreviation: {0}", abbrev);
                Log.Write(LogLevel.Verbose, logInfo);

                // Empty and null abbreviations are rejected before any database call and surface
                // as a DatabaseError.
                if (abbrev == null || abbrev.Length.Equals(0))
                {
                    throw new Exception("Invalid Parameters. (No abbreviation provided)");
                }

                IDbDataParameter[] params_ = null;

                params_ = new IDbDataParameter[]
                {
                    DataAccess.CreateParameter(this.Database, "@abbrev", abbrev)
                };

                String proc = "GetAbbrevDetail";

                AbbreviationDataSet abbrevDS = (AbbreviationDataSet)Data.DataAccess.ExecuteDataset(
                    this.Database,
                    CommandType.StoredProcedure,
                    proc,
                    new AbbreviationDataSet(),
                    params_);

                return abbrevDS;
            }
            catch (MercuryException me)
            {
                Log.Write(LogLevel.Error, string.Format("Error occurred attempting to load Abbreviation Detail"), me);
                // The error code is carried over into a new wrapping exception.
                throw new MercuryException((MercuryErrorCode)me.ErrorID, me);
            }
            catch (Exception e)
            {
                Log.Write(LogLevel.Error, string.Format("Error occurred attempting to load Abbreviation Detail"), e);
                throw new MercuryException(MercuryErrorCode.DatabaseError, e);
            }
        }


        /// <summary>
        /// Creates a new entry into the database with the corresponding batch
        /// information provided.
        /// </summary>
        /// <param name="batchID">The batch ID associated with the batch values.</param>
        /// <param name="values">An array of intergers containing the batch values.</param>
        /// <returns>BatchID.</returns>

        public int AddBatchGroup(int batchID, int[] values)
        {

            Log.Write(LogLevel.Verbose, "Start SaveBatch.");
            string procName = "AddBatchGroup";
            // All values go into one transaction, so either every row of the group is added or
            // none is.
            MercuryDataTransaction dataTransaction = new MercuryDataTransaction(Database);
            try
            {
                //Check if BatchID is provided; otherwise create new BatchID.
                if (batchID <= 0)
                {
                    batchID = CALBETEC.Mercury.Common.Data.DataAccess.GetNextCounter("BATCH");
                }

                IDbDataParameter[] parameters;

                // An empty array commits an empty transaction and returns the ID; a null array
                // throws like any other failure below.
                foreach (int value in values)
                {
                    parameters = new IDbDataParameter[]{
			                CALBETEC.Mercury.Common.Data.DataAccess.CreateParameter(Database,"@batchID",batchID),
			                CALBETEC.Mercury.Common.Data.DataAccess.CreateParameter(Database,"@value",value)
									                            };

                    // Each call returns the batch ID, which replaces the current one and is passed
                    // to the next value; the result must be castable to int.
                    batchID = (int)CALBETEC.Mercury.Common.Data.DataAccess.ExecuteScalar(dataTransaction,
                                        CommandType.StoredProcedure,
                                        procName, parameters);
                }

                dataTransaction.Commit();
            }
            catch (MercuryException me)
            {
                // Errors are logged and passed on after the rollback, so the caller gets no batch
                // ID for rows that were never saved.
                dataTransaction.Rollback();
                Log.Write(LogLevel.Error, string.Format("Error executing storedprocedure {0}.", procName), me);
                throw;
            }
            catch (Exception ex)
            {
                dataTransaction.Rollback();
                Log.Write(LogLevel.Error, string.Format("Error executing storedprocedure {0}.", procName), ex);
                throw new MercuryException(MercuryErrorCode.DatabaseError, ex);
            }

            Log.Write(LogLevel.Verbose, "End SaveBatch.");

            // On success this is the ID from the last procedure call, or the new counter value
            // when values is empty.
            return batchID;
        }

        /// <summary>
        /// Retrieves the Text Message Service configuration from the database
        /// </summary>
        /// <param name="storeID">The store whose configuration is loaded</param>
        /// <returns>TextMessageConfigDataSet object, or null if loading failed</returns>
        public TextMessageConfigDataSet GetTextMessageConfig(int storeID)
        {
            Log.Write(LogLevel.Verbose, "Starting GetTextMessageConfig");

            TextMessageConfigDataSet ds = null;

            try
            {
                IDbDataParameter[] parms = new IDbDataParameter[] { 
                    Data.DataAccess.CreateParameter(Database, "@storeID", storeID)
                };

                // Parameters are built for the component Database but run against Database.Store;
                // the constructor makes these the same.
                ds = (TextMessageConfigDataSet)Data.DataAccess.ExecuteDataset(
                    Data.Database.Store,
                    CommandType.StoredProcedure, 
                    "GetTextConfig",
                    new TextMessageConfigDataSet(),
                    parms);
            }
            catch (Exception e)
            {
                // All failures are swallowed and null is returned, so callers must check for null.
                Log.Write(LogLevel.Error, "Error occurred getting text message config: {0}.", e, storeID);
            }

            Log.Write(LogLevel.Verbose, "End GetTextMessageConfig");

            return ds;
        }
	}
}
