using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml;
using CALBETEC.Mercury.Common.Data;
using Microsoft.Win32;

namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Abstract class providing a set of methods that are inherited to subclasses and 
    /// which provide infrastructure for storing setting data locally to and loading setting data from XML configuration files.
    /// </summary>
	public abstract class LocalConfiguration : MercuryComponentBase
	{
		#region Constants
		private const string	XML_XPATH_SELECT_SECTION_ELEMENT			= "//configuration/section[@name='{0}']";
		private const string	XML_XPATH_SELECT_SETTING_ELEMENT			= "setting[@name='{0}']";
		private const string	XML_XPATH_SELECT_CONFIGURATION_ELEMENT		= "//configuration";
		private const string	XML_ATTRIBUTE_NAME_NAME						= "name";
		private const string	XML_ELEMENT_NAME_SETTING					= "setting";
		private const string	XML_ELEMENT_NAME_SECTION					= "section";
		private const string	XML_ELEMENT_NAME_CONFIGURATION				= "configuration";
        private const int       TABLE_INDEX_SECTION                          = 0;
        private const string    COLUMN_CONFIG_GROUP_ID                      = "ID";
        private const string    COLUMN_SETTING_NAME                         = "name";
	    private const string    COLUMN_SETTING_VALUE                        = "value";

	  	public const string	    REG_KEY_MERCURY							    = @"Software\CALVOLOR\Mercury";
		public const string		REG_VALUE_INSTALLATION_TYPE					= "Installation Type";
		public const string		REG_VALUE_MERCURY_VERSION					= "Version";
        public const string		REG_VALUE_DIRECTORY_VERSION					= "DirectoryVersion";
        public const string		REG_VALUE_CENTRUS_VERSION					= "Centrus Version";
        public const string		REG_VALUE_MNAPI_DEBUG_MODE					= "MnapiDebugMode";

		private const int		INSTALLATION_TYPE_CLIENT					= 1;
		private const int		INSTALLATION_TYPE_SERVER_CALBETEC				= 2;
		private const int		INSTALLATION_TYPE_SERVER_USER				= 3;
		private const int		INSTALLATION_TYPE_CLIENT_DOTNET				= 4;

		#endregion


		#region Class Member Variables
		private ConfigGroup		_currentConfigGroup;
		private static string	_mercuryPath					= string.Empty;
		private static string	_docCenterFolderName			= string.Empty;
		#endregion


		#region Constructor
        /// <summary>
        /// Constructor which will perform an initial load of configuration settings.
        /// </summary>
		public LocalConfiguration()
		{
            Load();
		}
		#endregion


		#region Public Methods
        /// <summary>
        /// Saves the settings of the more derived type to the underlying storage mechanism.
        /// </summary>
		public abstract void Save();
        /// <summary>
        /// Loads the settings for the more derived type from the underlying storage mechanism.
        /// </summary>
		protected abstract void Load();
		#endregion


        public static string GetMercuryApplicationPath()
        {
            return Environment.CurrentDirectory + Path.DirectorySeparatorChar;
        }

		public static InstallationType GetInstallationType()
		{
			InstallationType	installationType    = InstallationType.Unknown;

			try
			{
				RegistryKey			key				= Registry.LocalMachine.OpenSubKey(REG_KEY_MERCURY);

				if (key != null)
				{
					int					valueInt			= (int)key.GetValue(REG_VALUE_INSTALLATION_TYPE, 0);

					if (valueInt == INSTALLATION_TYPE_CLIENT)
					{
						installationType	= InstallationType.Client;
					}
					else if (valueInt == INSTALLATION_TYPE_CLIENT_DOTNET)
					{
						installationType	= InstallationType.DotNetClient;
					}
					else if ((valueInt == INSTALLATION_TYPE_SERVER_CALBETEC) || (valueInt == INSTALLATION_TYPE_SERVER_USER))
					{
						installationType	= InstallationType.Server;
					}
					key.Close();
				}
			}
			catch (Exception)
			{
				installationType	= InstallationType.Unknown;
			}

			return installationType;
		}

		public static string GetDocCenterFolderName()
		{
            // just hardcode it to DocCenter
            if(_mercuryPath.Length == 0)
                return @"DocCenter";
            else
			    return @"DocCenter";
		}

		public static string GetReportPath()
		{
            if(_mercuryPath.Length == 0)
                return @"\Reports";
            else
                return @"\Reports";
		}

		public static string GetXmlSchemaPath()
		{
            if(_mercuryPath.Length == 0)
                return @"\\XMLSchema\";
            else
                return @"\\XMLSchema\";
		}

		public static string GetMercurySetting(MercurySettingType type, string section, string key, string defaultValue)
		{
			Validation.ValidateStringNotEmpty(LocalConfiguration.XML_ELEMENT_NAME_SECTION, section);
			Validation.ValidateStringNotEmpty("key", key);

			if(_mercuryPath.Length == 0)
				_mercuryPath		= GetMercuryApplicationPath();

			string mercuryValue		= null;

			switch (type)
			{
                case MercurySettingType.Client:
				{
                    mercuryValue    = GetIniSetting(_mercuryPath + "client.ini", section, key, defaultValue);
					break;
				}
				case MercurySettingType.Server:
				{
                    mercuryValue    = GetIniSetting(_mercuryPath + "server.ini", section, key, defaultValue);
					break;
				}
				case MercurySettingType.CommPool:
				{
                    mercuryValue    = GetIniSetting(_mercuryPath + "commpool.ini", section, key, defaultValue);
					break;
				}
				case MercurySettingType.DocCenter:
				{
					if(_docCenterFolderName.Length == 0)
						_docCenterFolderName	= GetDocCenterFolderName();

                    mercuryValue    = GetIniSetting(_mercuryPath + _docCenterFolderName + @"\mddocgenedit.ini", section, key, defaultValue);
					break;
				}
				default:
				{
					throw new MercuryException(MercuryErrorCode.MissingConfigurationSetting);
				}
			}

			return mercuryValue;
		}

		public static void SetMercurySetting(MercurySettingType type, string section, string key, string settingValue)
		{
			Validation.ValidateStringNotEmpty(LocalConfiguration.XML_ELEMENT_NAME_SECTION, section);
			Validation.ValidateStringNotEmpty("key", key);

			if(_mercuryPath.Length == 0)
				_mercuryPath		= GetMercuryApplicationPath();

			switch(type)
			{
				case MercurySettingType.Client:
				{
					SetIniSetting(_mercuryPath + "client.ini", section, key, settingValue);
					break;
				}
				case MercurySettingType.Server:
				{
					SetIniSetting(_mercuryPath + "server.ini", section, key, settingValue);
					break;
				}
				case MercurySettingType.CommPool:
				{
					SetIniSetting(_mercuryPath + "commpool.ini", section, key, settingValue);
					break;
				}
				case MercurySettingType.DocCenter:
				{
					if(_docCenterFolderName.Length == 0)
						_docCenterFolderName	= GetDocCenterFolderName();

					SetIniSetting(_mercuryPath + _docCenterFolderName + @"\mddocgenedit.ini", section, key, settingValue);
					break;
				}
				default:
				{
					throw new MercuryException(MercuryErrorCode.MissingConfigurationSetting);
				}
			}
		}

		public static string GetMercurySetting(MercurySettingType type, string section, string key)
		{
			return GetMercurySetting(type, section, key, null);
		}

        public static string LocalNicAddress
        {
            get
            {
                System.Management.ObjectQuery query = 
                    new System.Management.ObjectQuery("select MACAddress FROM Win32_NetworkAdapterConfiguration where IPEnabled=TRUE");

                System.Management.ManagementObjectSearcher queryresults = 
                    new System.Management.ManagementObjectSearcher(query);

                foreach (System.Management.ManagementObject mo in queryresults.Get())
                {
                    return mo["MACAddress"].ToString().Replace(":","-");
                }

                return "";
            }
        }

		protected static string GetIniSetting(string filename, string section, string key, string defaultValue)
		{
			Validation.ValidateStringNotEmpty("filename", filename);
			Validation.ValidateStringNotEmpty(LocalConfiguration.XML_ELEMENT_NAME_SECTION, section);
			Validation.ValidateStringNotEmpty("key", key);

			string				outputValue			= String.Empty;

			// Build new instance of INI handler object and call ReadINI
			MercuryINIReadWriteClass iniObject		= new MercuryINIReadWriteClass(filename);
			bool						success			= iniObject.ReadINI(section, key, defaultValue, out outputValue);

			// Examine success of call and throw an exception if a problem occurred
			if (success == true)
			{
				iniObject	= null;
				return outputValue;
			}
			else
			{
				// An error occurred reading the INI file
				int		errorCode			= iniObject.LastErrorCode;
				string	errorDescription	= iniObject.LastErrorDescription;
				iniObject	= null;
				throw new MercuryException("Failed to retrieve the key '" + key + "' for section '" + section + "' in INI file '" + filename + "'.  Underlying API returned errorCode of " + errorCode.ToString() + ": " + errorDescription);
			}
		}

		protected static void SetIniSetting(string filename, string section, string key, string settingValue)
		{
			Validation.ValidateStringNotEmpty("filename", filename);
			Validation.ValidateStringNotEmpty(LocalConfiguration.XML_ELEMENT_NAME_SECTION, section);
			Validation.ValidateStringNotEmpty("key", key);

			// Build new instance of INI handler object and call WriteINI
			MercuryINIReadWriteClass iniObject		= new MercuryINIReadWriteClass(filename);
			bool						success			= iniObject.WriteINI(section, key, settingValue);

			// Examine success of call and throw an exception if a problem occurred
			if (success == true)
			{
				iniObject	= null;
				return;
			}
			else
			{
				// An error occurred updating the INI file
				int		errorCode			= iniObject.LastErrorCode;
				string	errorDescription	= iniObject.LastErrorDescription;
				iniObject	= null;
				throw new MercuryException("Failed to write the value '" + settingValue + "' for the key '" + key + "' for section '" + section + "' in INI file '" + filename + "'.  Underlying API returned errorCode of " + errorCode.ToString() + ": " + errorDescription);
			}
		}

        protected static string JoinStringCollection(string separator, StringCollection collection)
        {
            StringBuilder	valueBuilder		= new StringBuilder();

            if(collection != null)
            {
                int				count				= 0;

                if(separator == null)
                    separator	= string.Empty;

                foreach(string member in collection)
                {
                    ++count;
                    valueBuilder.Append(member);

                    if(count < collection.Count)
                        valueBuilder.Append(separator);
                }
            }

			return valueBuilder.ToString();
		}

		protected string GetXmlSetting(XmlConfigDataSet xmlSettings, string settingName, string defaultValue)
		{
			Log.Write(LogLevel.Verbose, "GetXmlSetting(xmlSettings: {0}, settingName: {1}, defaultValue: {2})",
				xmlSettings, settingName, defaultValue);

			Validation.ValidateObjectNotNull("xmlSettings", xmlSettings);
			Validation.ValidateStringNotEmpty("settingName", settingName);

			string			returnValue		= null;

			foreach(DataRow configurationRow in xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows)
			{
				// Rows a multi-valued set has deleted, not yet saved, hold no current values.
				if(configurationRow.RowState == DataRowState.Deleted)
					continue;
				if(string.Compare(settingName, (string)configurationRow[LocalConfiguration.COLUMN_SETTING_NAME], true) == 0)
				{
                    returnValue     = (string)configurationRow[LocalConfiguration.COLUMN_SETTING_VALUE];
                    break;
				}
			}

            if(returnValue == null)
                returnValue     = defaultValue;

			return returnValue;
		}


		/// <summary>
		/// This method will use the XML-based config data set provided, locate all rows with name attributes matching the settingName
		/// and then append the collection with each row's value.  If no rows match and defaultValues is not null and is a string array of Length
		/// greater than 0, the collection returned will contain all members of the defaultValues array.
		/// </summary>
		protected StringCollection GetXmlSetting(XmlConfigDataSet xmlSettings, string settingName, string[] defaultValues)
		{
			Log.Write(LogLevel.Verbose, "GetXmlSetting(xmlSettings: {0}, settingName: {1}",
				xmlSettings, settingName);

			Validation.ValidateObjectNotNull("xmlSettings", xmlSettings);
			Validation.ValidateStringNotEmpty("settingName", settingName);

			// only returns rows with matching names
			// if none are found, returns an empty collection
			StringBuilder	filterBuilder		= new StringBuilder(LocalConfiguration.COLUMN_SETTING_NAME);
			filterBuilder.Append("=");
			filterBuilder.AppendFormat("'{0}'", settingName.Replace("'", "''"));
			Log.Write(LogLevel.Verbose, "GetXmlSetting() filter: {0}.", filterBuilder.ToString());
			xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].CaseSensitive	= false;
			DataRow []		configurationRows	= xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Select(filterBuilder.ToString());
			StringCollection	valueCollection		= new StringCollection();

			// add any return values from the rows
			foreach(DataRow configurationRow in configurationRows)
			{
				valueCollection.Add((string)configurationRow[LocalConfiguration.COLUMN_SETTING_VALUE]);
			}

			// if no values were found, AND default values were provided, add those as the collection values
			if(valueCollection.Count == 0 && defaultValues != null && defaultValues.Length > 0)
			{
				valueCollection.AddRange(defaultValues);
			}

			return valueCollection;
		}
        

		protected void SetXmlSetting(XmlConfigDataSet xmlSettings, string settingName, string settingValue)
		{
			Log.Write(LogLevel.Verbose, "Setting XML setting - settingName: {0}, settingValue: {1}",
				settingName, settingValue);

			Validation.ValidateObjectNotNull("xmlSettings", xmlSettings);
			Validation.ValidateStringNotEmpty("settingName", settingName);


			bool					newRow		= true;

			foreach(DataRow configurationRow in xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows)
			{
				// Rows a multi-valued set has deleted, not yet saved, hold no current values.
				if(configurationRow.RowState == DataRowState.Deleted)
					continue;
				if(string.Compare(settingName, (string)configurationRow[LocalConfiguration.COLUMN_SETTING_NAME], true) == 0)
				{
					if(string.Compare((string)configurationRow[LocalConfiguration.COLUMN_SETTING_VALUE], settingValue, false) == 0)
					{
						Log.Write(LogLevel.Verbose, "Value unchanged for setting '{0}', exiting out...", settingName);
						return;
					}
					else
					{
						Log.Write(LogLevel.Verbose, "Updating row for setting '{0}' with value '{1}'...", 
							settingName, settingValue);
						configurationRow[LocalConfiguration.COLUMN_SETTING_VALUE]		= settingValue;
						newRow			= false;
						break;
					}
				}
			}

			if(newRow)
			{
				Log.Write(LogLevel.Verbose, "Adding row for new setting '{0}' with value '{1}'...", 
					settingName, settingValue);
				xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows.Add(new object[]{settingName, settingValue});
			}
        }

		protected void SetXmlSetting(XmlConfigDataSet xmlSettings, string settingName, StringCollection settingValues)
		{
			Log.Write(LogLevel.Verbose, "Setting XML setting - settingName: {0}, settingValues: {1}",
				settingName, LocalConfiguration.JoinStringCollection(",", settingValues));

			Validation.ValidateObjectNotNull("xmlSettings", xmlSettings);
			Validation.ValidateStringNotEmpty("settingName", settingName);
			Validation.ValidateObjectNotNull("settingValues", settingValues);

            if(settingValues.Count == 0)
            {
                Log.Write(LogLevel.Warn, "An empty string collection (Count = 0) of setting values was supplied for setting ({0}) in SetXmlSetting().  Exiting method without creating/updating multi-valued setting.", settingName);
                return;
            }


			// only returns rows with matching names
			// if none are found, returns an empty collection
			StringBuilder	filterBuilder		= new StringBuilder(LocalConfiguration.COLUMN_SETTING_NAME);
			filterBuilder.Append("=");
			filterBuilder.AppendFormat("'{0}'", settingName.Replace("'", "''"));
			Log.Write(LogLevel.Verbose, "GetXmlSetting() filter: {0}.", filterBuilder.ToString());
			xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].CaseSensitive	= false;
			DataRow []		configurationRows	= xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Select(filterBuilder.ToString());

			// delete any existing values
			Log.Write(LogLevel.Verbose, "Deleting existing setting values for setting ({0})...", settingName);
			foreach(DataRow configurationRow in configurationRows)
			{
				Log.Write(LogLevel.Verbose, "Deleting row for setting ({0}) with value ({1}).", 
					(string)configurationRow[LocalConfiguration.COLUMN_SETTING_NAME], (string)configurationRow[LocalConfiguration.COLUMN_SETTING_VALUE]);
				configurationRow.Delete();
			}

            // insert new rows
			foreach(string settingValue in settingValues)
			{
				Log.Write(LogLevel.Verbose, "Adding new row for setting ({0}) with value ({1}).", settingName, settingValue);
				xmlSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows.Add(new object[]{settingName, settingValue});
			}
        }


		protected XmlConfigDataSet LoadXmlSettings(string filename, string section)
		{
			Log.Write(LogLevel.Verbose, "Loading XML settings - filename: {0}, section: {1}", filename, section);

			Validation.ValidateStringNotEmpty("filename", filename);
			Validation.ValidateStringNotEmpty(LocalConfiguration.XML_ELEMENT_NAME_SECTION, section);

			try
			{
				Log.Write(LogLevel.Verbose, "Parsing XML file '{0}'...", filename);
				XmlDocument		xmlDoc				= new XmlDocument();
				xmlDoc.XmlResolver					= null;
				xmlDoc.Load(filename);

				Log.Write(LogLevel.Verbose, "Selecting XML section node '{0}'...", section);
				XmlNode			sectionNode			= xmlDoc.SelectSingleNode(string.Format(LocalConfiguration.XML_XPATH_SELECT_SECTION_ELEMENT, 
														  section));
				if(sectionNode == null)
				{
					Log.Write(LogLevel.Info, "Configuration section {0} does not exist.  Returning an empty configuration set for configuration file {1}.",
						section, filename);
				}
				XmlConfigDataSet		configSettings		= new XmlConfigDataSet();

				if(sectionNode != null)
				{
					Log.Write(LogLevel.Verbose, "Enumerating XML document and constructing XmlConfigDataSet to contain settings...");
					foreach(XmlNode settingNode in sectionNode.ChildNodes)
					{
						if(settingNode.NodeType == XmlNodeType.Element)
						{
							configSettings.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows.Add(new object[]{settingNode.Attributes[LocalConfiguration.XML_ATTRIBUTE_NAME_NAME].Value,
																								  settingNode.InnerText});
						}
					}
				}

				configSettings.AcceptChanges();

				Log.Write(LogLevel.Verbose, "Settings loaded successfully from XML configuration file '{0}'.", filename);
				return configSettings;
			}
			catch(Exception e)
			{
				Log.Write(LogLevel.Error, "Error loading xml settings.", e);			
				throw new MercuryException("Error loading configuration settings from XML configuration file '" + 
					filename + "' for section '" + section + "'.", e);
			}
		}

		protected void SaveXmlSettings(XmlConfigDataSet xmlSettings, string filename, string section)
		{
			Log.Write(LogLevel.Verbose, "Saving XML settings - filename: {0}, section: {1}", filename, section);

			Validation.ValidateObjectNotNull("xmlSettings", xmlSettings);
			Validation.ValidateStringNotEmpty("filename", filename);
			Validation.ValidateStringNotEmpty(LocalConfiguration.XML_ELEMENT_NAME_SECTION, section);

            FileStream      fileStream      = null;

            try
            {
                Log.Write(LogLevel.Verbose, "Determining changes in XmlConfigDataSet...");
                if(!xmlSettings.HasChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified))
                {
					Log.Write(LogLevel.Verbose, "No configuration changes to save, exiting out...");
                    return;
                }
                else
                {
                    XmlDocument     xmlDoc          = new XmlDocument();
                    xmlDoc.XmlResolver              = null;
                    Log.Write(LogLevel.Verbose, "Opening XML configuration file '{0}'...", filename);
                    fileStream      = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);

					if(fileStream == null)
						throw new MercuryException("Error opening configuration file: '" + filename + "'");

                    Log.Write(LogLevel.Verbose, "Loading XML configuration from file stream...");
                    xmlDoc.Load(fileStream);
                    Log.Write(LogLevel.Verbose, "Selecting XML section node '{0}'...)", section);
                    XmlNode         sectionNode     = xmlDoc.SelectSingleNode(string.Format(LocalConfiguration.XML_XPATH_SELECT_SECTION_ELEMENT, 
                                                          section));

					if(sectionNode == null)
					{
						Log.Write(LogLevel.Info, "The configuration section {0} did not exist in the configuration file {1}.  Creating a new section.", 
							section, filename);
						Log.Write(LogLevel.Verbose, "Selecting XML section node '{0}'...)", XML_ELEMENT_NAME_CONFIGURATION);
						XmlNode			configNode		= xmlDoc.SelectSingleNode(LocalConfiguration.XML_XPATH_SELECT_CONFIGURATION_ELEMENT);
						if(configNode == null)
						{
							throw new MercuryException("Error loading configuration settings for section '" + 
								section + "' in configuration file '" + filename + "'.  Unable to find the 'configuration' element node.");
						}

						sectionNode				= xmlDoc.CreateElement(XML_ELEMENT_NAME_SECTION);
						XmlAttribute	attribute		= xmlDoc.CreateAttribute(XML_ATTRIBUTE_NAME_NAME);

						if(attribute == null)
						{
							throw new MercuryException("Error loading configuration settings for section '" + 
								section + "' in configuration file '" + filename + "'.  Unable to create an attribute node for the section element.");
						}
						attribute.Value			= section;

						sectionNode.Attributes.Append(attribute);
						configNode.InsertAfter(sectionNode, configNode.LastChild);
					}
                                    

                    Log.Write(LogLevel.Verbose, "Enumerating XML document to determine which settings need to be created/deleted/updated...");
                    if(xmlSettings.HasChanges(DataRowState.Deleted))
                    {
                        XmlConfigDataSet    deletedRows     = (XmlConfigDataSet)xmlSettings.GetChanges(DataRowState.Deleted);                   

                        foreach(DataRow settingRow in deletedRows.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows)
                        {
                            Log.Write(LogLevel.Verbose, "Deleting setting '{0}'...", (string)settingRow[LocalConfiguration.COLUMN_SETTING_NAME, DataRowVersion.Original]);
                            sectionNode.RemoveChild(sectionNode.SelectSingleNode(
                                string.Format(LocalConfiguration.XML_XPATH_SELECT_SETTING_ELEMENT, 
                                    (string)settingRow[LocalConfiguration.COLUMN_SETTING_NAME, DataRowVersion.Original]))
                                );
                        }
                    }

                    if(xmlSettings.HasChanges(DataRowState.Added | DataRowState.Modified))
                    {
                        XmlConfigDataSet    changedRows     = (XmlConfigDataSet)xmlSettings.GetChanges(DataRowState.Added | DataRowState.Modified);                   

                        foreach(DataRow settingRow in changedRows.Tables[LocalConfiguration.TABLE_INDEX_SECTION].Rows)
                        {
							switch(settingRow.RowState)
							{
								case DataRowState.Added:
								{
                                    Log.Write(LogLevel.Verbose, "Creating setting '{0}' with value '{1}'...", (string)settingRow[COLUMN_SETTING_NAME],
                                        (string)settingRow[LocalConfiguration.COLUMN_SETTING_VALUE]);
                                    sectionNode.AppendChild(CreateConfigurationSettingNode(xmlDoc, (string)settingRow[COLUMN_SETTING_NAME],
                                        (string)settingRow[LocalConfiguration.COLUMN_SETTING_VALUE]));
									break;
								}
								case DataRowState.Modified:
								{
                                    Log.Write(LogLevel.Verbose, "Updating setting '{0}' with value '{1}'...", (string)settingRow[COLUMN_SETTING_NAME],
                                        (string)settingRow[LocalConfiguration.COLUMN_SETTING_VALUE]);
                                    XmlNode         oldNode         = sectionNode.SelectSingleNode(string.Format(LocalConfiguration.XML_XPATH_SELECT_SETTING_ELEMENT,
                                        settingRow[COLUMN_SETTING_NAME]));

									if(oldNode == null)
									{
										throw new MercuryException("Error updating setting '" + (string)settingRow[COLUMN_SETTING_NAME] + 
											"' in section '" + section + "' of configuration file '" + filename + "'.");
									}

                                    sectionNode.RemoveChild(oldNode);
                                    sectionNode.AppendChild(CreateConfigurationSettingNode(xmlDoc, (string)settingRow[COLUMN_SETTING_NAME],
                                        (string)settingRow[LocalConfiguration.COLUMN_SETTING_VALUE]));
									break;
								}
								default:
								{
									throw new MercuryException("Unexpected error: Row had rowstate of '" + 
										settingRow.RowState.ToString() + "', which should not be included during an update of configuration settings.");
								}
							}
                        }
                    }

                    Log.Write(LogLevel.Verbose, "Saving updated XML section to file stream representing filename '{0}'...", filename);
                    fileStream.Position     = 0;
                    xmlDoc.Save(fileStream);
                    fileStream.SetLength(fileStream.Position);
                                            
                    xmlSettings.AcceptChanges();
                }
            }
            catch(Exception e)
            {
                Log.Write(LogLevel.Error, "Error saving xml settings.", e);
                throw new MercuryException("Error saving configuration settings to XML configuration file '" + 
                    filename + "' for section '" + section + "'.", e);
            }
            finally
            {
                if(fileStream != null)
                    fileStream.Close();
            }
		}

		protected ConfigDataSet LoadDatabaseSettings(ConfigGroup configGroup)
		{
            Log.Write(LogLevel.Verbose, "Loading database settings for configuration group '{0}'...", configGroup.ToString());
			try
			{
				_currentConfigGroup			= configGroup;

				return (ConfigDataSet)DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "ConfigSettingLoad", new ConfigDataSet(), 
					new IDbDataParameter[]{DataAccess.CreateParameter(Database.Store, "@configGroupID", (int)configGroup)});
			}
			catch(Exception e)
			{
				Log.Write(LogLevel.Error, "Error loading database settings.", e);
				throw new MercuryException("Error loading configuration settings for configGroup: " + configGroup.ToString() + ".  Verify that the specified configGroup exists.", e);
			}
		}

		protected string GetDatabaseSetting(ConfigDataSet databaseSettings, string settingName, string defaultValue)
		{
			Log.Write(LogLevel.Verbose, "GetDatabaseSetting - settingName: {0}, defaultValue: {1}", settingName, defaultValue);

			Validation.ValidateObjectNotNull("databaseSettings", databaseSettings);
			Validation.ValidateStringNotEmpty("settingName", settingName);

			foreach(ConfigDataSet.CONFIG_SETTINGRow configurationRow in databaseSettings.CONFIG_SETTING.Rows)
			{
				if(string.Compare(settingName, configurationRow.NAME, true) == 0)
				{
					string			returnValue		= null;

					if(configurationRow.IsNull("SETTING_VALUE") || configurationRow.SETTING_VALUE.Length == 0)
					{
						returnValue	= defaultValue;
					}
					else
					{
						returnValue	= configurationRow.SETTING_VALUE;
					}

					Log.Write(LogLevel.Verbose, "Returning value '{0}' for setting '{1}'...)", returnValue, settingName);
					return returnValue;
				}
			}

			Log.Write(LogLevel.Verbose, "No value existed for setting '{0}', returning defaultValue '{1}'...)", settingName, defaultValue);
			return defaultValue;
		}

		protected void SetDatabaseSetting(ConfigDataSet databaseSettings, string settingName, string settingValue)
		{
			Log.Write(LogLevel.Verbose, "Setting database setting - settingName: {0}, settingValue: {1}", settingName, settingValue);

			Validation.ValidateObjectNotNull("databaseSettings", databaseSettings);
			Validation.ValidateStringNotEmpty("settingName", settingName);

			bool					newRow		= true;

			// Update the appropriate row in the dataset
			foreach(ConfigDataSet.CONFIG_SETTINGRow configurationRow in databaseSettings.CONFIG_SETTING.Rows)
			{
				if(string.Compare(settingName, configurationRow.NAME, true) == 0)
				{
					if(string.Compare(configurationRow.SETTING_VALUE, settingValue, false) == 0)
					{
						Log.Write(LogLevel.Verbose, "Value unchanged for setting '{0}', exiting out...", settingName);
						return;
					}
					else
					{
						Log.Write(LogLevel.Verbose, "Updating row for setting '{0}' with value '{1}'...", 
							settingName, settingValue);
						configurationRow.SETTING_VALUE		= settingValue;
						newRow			= false;
						break;
					}
				}
			}

			// if no row was found, add a new row to do the update
			if(newRow)
			{
				Log.Write(LogLevel.Verbose, "Adding new row for configuration group '{0}', setting '{1}', with value '{2}'...", 
					_currentConfigGroup.ToString(), settingName, settingValue);
				databaseSettings.CONFIG_SETTING.Rows.Add(new object[]{(int)_currentConfigGroup, settingName, settingValue});
			}
		}

		protected void SaveDatabaseSettings(ConfigDataSet databaseSettings)
		{
			Validation.ValidateObjectNotNull("databaseSettings", databaseSettings);

			// Get the deltas, in case there were NO changes
			Log.Write(LogLevel.Verbose, "Determining changes to database settings...");
			ConfigDataSet		deltaDS		= (ConfigDataSet)databaseSettings.GetChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified);

			// if there were deltas, save it
			if(deltaDS != null)
			{
				// Get a new data adapter
				IDbDataAdapter		configDataAdapter	= DataAccess.CreateDataAdapter(Database.Store);
				InitializeAdapters(ref configDataAdapter);
				try
				{
					Log.Write(LogLevel.Verbose, "Saving database settings...");
					((DbDataAdapter)configDataAdapter).Update(databaseSettings, "CONFIG_SETTING");
				}
                catch (Exception e)
                {
					Log.Write(LogLevel.Error, "Error saving database settings.", e);
					throw new MercuryException(null, MercuryErrorCode.DatabaseError, e);
                }
			}
		}

		protected DataRow LoadStealthConfigSettings()
		{
			DataRow		returnRow		= null;
			try
			{
				DataSet    stealthConfig   = DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "MercuryDirectApiInfo");
				DataTable    apiInfo   = stealthConfig.Tables[0];
				returnRow			   = apiInfo.Rows[0];
			}
			catch(Exception e)
			{
				Log.Write(LogLevel.Error, "Error loading stealth config settings.", e);
				throw new MercuryException("Error loading stealth config settings from database.", e);
			}

			return returnRow;
		}

		#region Private Methods
		private XmlNode CreateConfigurationSettingNode(XmlDocument xmlDoc, string settingName, string settingValue)
		{
			// now write it out
			XmlNode returnNode = xmlDoc.CreateNode(XmlNodeType.Element, 
				LocalConfiguration.XML_ELEMENT_NAME_SETTING, 
				String.Empty);

			returnNode.Attributes.Append(xmlDoc.CreateAttribute(LocalConfiguration.XML_ATTRIBUTE_NAME_NAME));
			returnNode.Attributes[LocalConfiguration.XML_ATTRIBUTE_NAME_NAME].Value		= settingName;
			CreateSettingNodeValue(xmlDoc, ref returnNode, settingValue);

			return returnNode;
        }
                                                                                        
        private void CreateSettingNodeValue(XmlDocument xmlDoc, ref XmlNode settingNode, string settingValue)
        {
            XmlCDataSection     cDataSection    = xmlDoc.CreateCDataSection(settingValue);
            settingNode.AppendChild(cDataSection);
        }
                                                                                        
		private void InitializeAdapters(ref IDbDataAdapter configDataAdapter)
		{
			// Create the data connection
			IDbConnection	cn					= DataAccess.CreateConnection(Database.Store);

            IDbCommand		insertCommand		= DataAccess.CreateCommand("ConfigSettingInsert", cn);
			IDbCommand		deleteCommand		= DataAccess.CreateCommand("ConfigSettingDelete", cn);
			IDbCommand		updateCommand		= DataAccess.CreateCommand("ConfigSettingUpdate", cn);

			configDataAdapter.InsertCommand		= insertCommand;

			insertCommand.CommandType			= CommandType.StoredProcedure;
            insertCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, 0, 0, "", DataRowVersion.Current, null));
			insertCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@configGroupID", DbType.Int32, 4, "CONFIG_GROUP_ID"));
			insertCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@settingName", DbType.String, 50, "NAME"));
			insertCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@settingValue", DbType.String, 4000, "SETTING_VALUE"));

			configDataAdapter.UpdateCommand		= updateCommand;

			updateCommand.CommandType			= CommandType.StoredProcedure;
            updateCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, 0, 0, "", DataRowVersion.Current, null));
			updateCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@configGroupID", DbType.Int32, 4, "CONFIG_GROUP_ID"));
			updateCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@settingName", DbType.String, 50, "NAME"));
			updateCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@settingValue", DbType.String, 4000, "SETTING_VALUE"));

			configDataAdapter.DeleteCommand		= deleteCommand;
			deleteCommand.CommandType			= CommandType.StoredProcedure;
            deleteCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, 0, 0, "", DataRowVersion.Current, null));
			deleteCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@configGroupID", DbType.Int32, 4, "CONFIG_GROUP_ID"));
			deleteCommand.Parameters.Add( DataAccess.CreateParameter(Database.Store, "@settingName", DbType.String, 50, "NAME"));
		}
		#endregion
	}
}
