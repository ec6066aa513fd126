/*
 * Loads the settings of one ConfigGroup by running the ConfigSettingLoad stored procedure with the
 * group passed as an integer, and returns them in a ConfigDataSet.
 */
using System;
using System.Data;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Class to do data access for ConfigSetting tables
	/// </summary>
	public class ConfigSettingDataAccess : ConfigSettingComponentBase
	{
        public ConfigDataSet GetConfigSettings(ConfigGroup configGroupId)
        {                     
            IDbDataParameter[] sqlParams = null;
            ConfigDataSet results = null;
            try
            {
                sqlParams = new IDbDataParameter[1];
                sqlParams[0] = DataAccess.CreateParameter(Database, "@configGroupID", (int)configGroupId);
                results = (ConfigDataSet) DataAccess.ExecuteDataset(Data.Database.Store, CommandType.StoredProcedure, "ConfigSettingLoad", new ConfigDataSet(), sqlParams);
            }
            catch (Exception ex)
            {
                // Any failure is logged at error level and turned into a null result, so callers
                // must test for null instead of catching.
                Log.Write(LogLevel.Error, ex.Message);
                results = null;
            }
            return results;
        }
	}
}
