/*
 * Reads and writes one system-wide setting, the data access command timeout, in the GeneralSystem
 * section of MercuryConfiguration.xml. Load reads the section into a settings dataset and takes
 * the timeout from it, falling back to DataAccess.DEFAULT_COMMAND_TIMEOUT when the name is absent.
 * Save writes the field back into that same dataset and stores the section, so Load must have run
 * before Save.
 */
using System;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// System-wide settings kept in the XML settings file of the application directory.
	/// </summary>
	public class GeneralSystemConfiguration : LocalConfiguration
	{
		#region Constants
		public const string CONFIGURATION_FILENAME = "MercuryConfiguration.xml";
		public const string CONFIGURATION_SECTION = "GeneralSystem";
		private const string SETTING_DATA_ACCESS_COMMAND_TIMEOUT = "DataAccessCommandTimeout";
		#endregion

		#region Class Member Variables
		private XmlConfigDataSet _xmlSettings;
		private int _dataAccessCommandTimeout;
		#endregion

		public GeneralSystemConfiguration()
		{
		}

		#region Public Properties
		/// <summary>
		/// Command timeout in seconds that DataAccess applies to every command.
		/// </summary>
		public int DataAccessCommandTimeout
		{
			get { return _dataAccessCommandTimeout; }
			set { _dataAccessCommandTimeout = value; }
		}
		#endregion

		private static string ConfigurationFilename
		{
			// The file name is appended directly to the application path, with no separator added
			// in between.
			get { return GetMercuryApplicationPath() + CONFIGURATION_FILENAME; }
		}

		protected override void Load()
		{
			_xmlSettings = LoadXmlSettings(ConfigurationFilename, CONFIGURATION_SECTION);
			// Convert.ToInt32 throws FormatException when the stored value is not a whole number.
			_dataAccessCommandTimeout = Convert.ToInt32(GetXmlSetting(_xmlSettings, SETTING_DATA_ACCESS_COMMAND_TIMEOUT,
				DataAccess.DEFAULT_COMMAND_TIMEOUT.ToString()));
		}

		public override void Save()
		{
			SetXmlSetting(_xmlSettings, SETTING_DATA_ACCESS_COMMAND_TIMEOUT, _dataAccessCommandTimeout.ToString());
			SaveXmlSettings(_xmlSettings, ConfigurationFilename, CONFIGURATION_SECTION);
		}
	}
}
