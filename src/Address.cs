using System;
using System.Data;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// A class that represents an address in the MERCURY system.
	/// </summary>
	public class Address : MercuryDataComponentBase
	{
		#region Private Members

		/// <summary>
		/// Sentinel for an identifier that has not been set or loaded; Clear resets every
		/// identifier to it, including the address type.
		/// </summary>
		private const int missingValue = -1;
		private const int usCountryID = 219;
		private const int canCountryID = 39;
        short _primaryInd = 0;
		short _verifiedInd = 0;
        int _id = Address.missingValue;
        int _cityID = Address.missingValue;
        int _stateProvinceID = Address.missingValue;
        int _countryID = Address.missingValue;
        int _addressTypeID = 1;
        int _indvOrgID = Address.missingValue;
        /// <summary>
        /// String fields start as a single space, not empty, so a new address sends a space for
        /// each unset text column rather than an empty string.
        /// </summary>
        string _indvOrgTypeCd = " ";
        string _postalCode = " ";
        string _address = " ";
        string _latitude = " ";
        string _longitude = " ";
		private string _firmName = " ";
        string _cityName = " ";
        string _stateName = " ";
        string _countryName = "US";
        string _uparsedCityStateZip = " ";
		private string _description = "";

		#region Protected Address Types
		/// <summary>
		/// Protected Address Types
		/// </summary>
		/// <remarks>Added to get Business HomeDelivery Addresses for Support</remarks>
		public enum ProtectedAddressTyps : int {Home = 1, Work = 2, School = 3, Other = 4, Recipient = 5}
		#endregion

		#endregion


		#region Constructor

		/// <summary>
		/// Instantiates an address.
		/// </summary>
		public Address():base(CALBETEC.Mercury.Common.Data.Database.Store)
		{}
		#endregion

		#region Public Methods

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		public int ID 
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets or sets the city identifier.
		/// </summary>
		public int CityID 
		{
			get { return _cityID; }
			set { _cityID = value; }
		}

		/// <summary>
		/// Gets or sets the state province identifier.
		/// </summary>
		public int StateProvinceID 
		{
			get { return _stateProvinceID; }
			set { _stateProvinceID = value; }
		}

		/// <summary>
		/// Gets or sets the country identifier.
		/// </summary>
		public int CountryID 
		{
			get { return _countryID; }
			set { _countryID = value; }
		}

		/// <summary>
		/// Gets or sets the identifier that identifies the address type. 
		/// </summary>
		public int AddressType 
		{
			get { return _addressTypeID; }
			set { _addressTypeID = value; }
		}

		/// <summary>
		/// Gets or sets the identifier to the table that the address address belongs to.
		/// </summary>
		public int IndvOrgID 
		{
			get { return _indvOrgID; }
			set { _indvOrgID = value; }
		}

		/// <summary>
		/// Gets or sets that value that identifies the table that the address belongs to.
		/// </summary>
		public string IndvOrgTypeCode 
		{
			get { return _indvOrgTypeCd; }
			set { _indvOrgTypeCd = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the value is primary.
		/// </summary>
		public short PrimaryInd 
		{
			get { return _primaryInd; }
			set { _primaryInd = value; }
		}

		/// <summary>
		/// Gets or sets the postal code.
		/// </summary>
		public string PostalCode 
		{
			get { return _postalCode; }
			set { _postalCode = value; }
		}

		/// <summary>
		/// Gets or sets the street address.
		/// </summary>
		public string StreetAddress 
		{
			get { return _address; }
			set { _address = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the value has been verified.
		/// </summary>
		public short VerifiedInd 
		{
			get { return _verifiedInd; }
			set	{ _verifiedInd = value; }
		}

		/// <summary>
		/// Gets or sets the latitude.
		/// </summary>
		public string Latitude 
		{
			get { return _latitude; }
			set { _latitude = value; }
		}

		/// <summary>
		/// Gets or sets the longitude.
		/// </summary>
		public string Longitude
		{
			get { return _longitude; }
			set { _longitude = value; }
	    }
	
		/// <summary>
		/// Gets or sets the firm name.
		/// </summary>
		public string FirmName
		{
			get { return _firmName; }
			set { _firmName = value; }
		}

		/// <summary>
		/// Gets the city name of the address.
		/// </summary>
		public string CityName 
		{
			get { return _cityName; }
			set { _cityName = value; }
		}

		/// <summary>
		/// Gets the state name of the address.
		/// </summary>
		public string StateProvinceName 
		{
			get { return _stateName; }
			set { _stateName = value; }
		}

		/// <summary>
		/// Gets the country name of the address.
		/// </summary>
		public string CountryName 
		{
			get { return _countryName; }
			set { _countryName = value; }
		}

		/// <summary>
		/// Set the city, state, and zip informaion for the record. The value will be parsed and sent to the respective properties.
		/// </summary>
		public string CityStateZipUnparsed 
		{
			// Setting this overwrites city, state and postal code together; parsing also sets
			// country name and ID when a postal code is recognised.
			get { return _uparsedCityStateZip; }
			set 
			{
				//let's store a clean copy
				_uparsedCityStateZip = value;
				// The parser clears any part it cannot find, so a value with no recognisable state
				// empties the previously set city and state.
				ParseCityStateZip(_uparsedCityStateZip, ref _cityName, ref _stateName, ref _postalCode);
			}
		}


		/// <summary>
		/// Gets or sets the description line for the value.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}


		/// <summary>
		/// Save the address object.
		/// </summary>
		/// <returns>The identifier of the saved address.</returns>
		public int Save()
		{
			object objID = null;
			int tempAddressID = missingValue;

			// ValidateMe always returns true; its only effect is turning a null or empty postal
			// code into a single space before the save.
			if (ValidateMe())
			{
				try
				{
					try
					{
						// An empty city or state name forces its ID to 0, so a stale ID is not
						// saved against a blank name. A single space is not empty and keeps its
						// ID.
						if(_cityName == string.Empty || _cityName == "")
						{
							_cityID = 0;
						}

						if(_stateName == string.Empty || _stateName == "")
						{
							_stateProvinceID = 0;
						}	

						IDbDataParameter[] inParams =null;
						inParams = new IDbDataParameter[]{
															 DataAccess.CreateParameter(Database, "@addrID", _id), 
															 DataAccess.CreateParameter(Database, "@cityID", _cityID),
															 DataAccess.CreateParameter(Database, "@stateProvinceID",_stateProvinceID),
															 DataAccess.CreateParameter(Database, "@countryID", _countryID), 
															 DataAccess.CreateParameter(Database, "@addressTypeID",_addressTypeID),
															 DataAccess.CreateParameter(Database, "@indvOrgID", _indvOrgID), 
															 DataAccess.CreateParameter(Database, "@indvOrgTypCode", _indvOrgTypeCd),
															 DataAccess.CreateParameter(Database, "@primaryInd", _primaryInd), 
															 DataAccess.CreateParameter(Database, "@postalCode", _postalCode),
															 DataAccess.CreateParameter(Database, "@address", _address), 
															 DataAccess.CreateParameter(Database, "@verifiedInd", _verifiedInd),
															 DataAccess.CreateParameter(Database, "@latitude", _latitude), 
															 DataAccess.CreateParameter(Database, "@longitude", _longitude),
															 DataAccess.CreateParameter(Database, "@cityName", _cityName), 
															 DataAccess.CreateParameter(Database, "@stateName", _stateName),
															 DataAccess.CreateParameter(Database, "@countryName", _countryName),
															 DataAccess.CreateParameter(Database, "@firmName", _firmName),
															 DataAccess.CreateParameter(Database, "@description", _description),
														 };
						// The stored procedure must return an int; a null or differently typed
						// scalar fails the cast and surfaces as a DatabaseError.
						objID =  DataAccess.ExecuteScalar(Database, CommandType.StoredProcedure, "AddressSave", inParams);
						tempAddressID = (int)objID;
					}//end try
					catch (Exception ex)
					{	
						throw new MercuryException(MercuryErrorCode.DatabaseError, ex);
					}
				}
				catch (MercuryException mex)
				{
					Log.Write(LogLevel.Error,mex.Message, mex);
					throw;
				}
				catch (Exception ex)
				{
					Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
					throw new MercuryException(MercuryErrorCode.Unknown, ex);
				}
			}
			return tempAddressID;
		}//eof Save

		/// <summary>
		/// Save the address object.
		/// </summary>
		/// <returns>The identifier of the saved address.</returns>
		public int Save(CALBETEC.Mercury.Common.Data.MercuryDataTransaction transaction)
		{
			object objID = null;
			int tempAddressID = missingValue;

			if (ValidateMe())
			{
				try
				{
					try
					{
						if(_cityName == string.Empty || _cityName == "")
						{
							_cityID = 0;
						}

						if(_stateName == string.Empty || _stateName == "")
						{
							_stateProvinceID = 0;
						}	

						IDbDataParameter[] inParams =null;
						inParams = new IDbDataParameter[]{
															 DataAccess.CreateParameter(Database, "@addrID", _id), 
															 DataAccess.CreateParameter(Database, "@cityID", _cityID),
															 DataAccess.CreateParameter(Database, "@stateProvinceID",_stateProvinceID),
															 DataAccess.CreateParameter(Database, "@countryID", _countryID), 
															 DataAccess.CreateParameter(Database, "@addressTypeID",_addressTypeID),
															 DataAccess.CreateParameter(Database, "@indvOrgID", _indvOrgID), 
															 DataAccess.CreateParameter(Database, "@indvOrgTypCode", _indvOrgTypeCd),
															 DataAccess.CreateParameter(Database, "@primaryInd", _primaryInd), 
															 DataAccess.CreateParameter(Database, "@postalCode", _postalCode),
															 DataAccess.CreateParameter(Database, "@address", _address), 
															 DataAccess.CreateParameter(Database, "@verifiedInd", _verifiedInd),
															 DataAccess.CreateParameter(Database, "@latitude", _latitude), 
															 DataAccess.CreateParameter(Database, "@longitude", _longitude),
															 DataAccess.CreateParameter(Database, "@cityName", _cityName), 
															 DataAccess.CreateParameter(Database, "@stateName", _stateName),
															 DataAccess.CreateParameter(Database, "@countryName", _countryName),
															 DataAccess.CreateParameter(Database, "@firmName", _firmName),
															 DataAccess.CreateParameter(Database, "@description", _description),
														 };
						// Same as the other Save, but runs inside the caller's transaction so the
						// address commits or rolls back with it.
						objID =  DataAccess.ExecuteScalar(transaction, CommandType.StoredProcedure, "AddressSave", inParams);
						tempAddressID = (int)objID;
					}//end try
					catch (Exception ex)
					{	
						throw new MercuryException(MercuryErrorCode.DatabaseError, ex);
					}
				}
				catch (MercuryException mex)
				{
					Log.Write(LogLevel.Error,mex.Message, mex);
					throw;
				}
				catch (Exception ex)
				{
					Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
					throw new MercuryException(MercuryErrorCode.Unknown, ex);
				}
			}
			return tempAddressID;
		}//eof Save

		/// <summary>
		/// Fill the Address object with the column data from table: ADDRESS with the primary key passed into the function.
		/// </summary>
        /// <param name="addressTypeID">The integer that defines the address type..</param>
        /// <param name="indvOrgType">The type of table from which to get the data.</param>
		/// <param name="indvOrgID">An integer referencing the Individual Organization identifier.</param>
		public void Fill(int addressTypeID, string indvOrgType, int indvOrgID)
		{
			DataSet result = null;
			try 
			{
				IDbDataParameter[] inParams =null;
				inParams  = new IDbDataParameter[]{
													  DataAccess.CreateParameter(Database, "@addrTypeID", addressTypeID), 
													  DataAccess.CreateParameter(Database, "@indvOrgTypCode", indvOrgType),
													  DataAccess.CreateParameter(Database, "@indvOrgID",indvOrgID)};
				// Throws, wrapped as Unknown, when no row comes back, and any DBNull column fails
				// its cast the same way. Only the first row is read.
				result = DataAccess.ExecuteDataset(Database, CommandType.StoredProcedure,"AddressLoad",inParams);
				
				//we are really only expecting one record to return
				_id = (int)result.Tables[0].Rows[0]["ID"];
				_cityID = (int)result.Tables[0].Rows[0]["CITY_ID"];
				_stateProvinceID = (int)result.Tables[0].Rows[0]["STATE_PROV_ID"];
				_countryID = (int)result.Tables[0].Rows[0]["COUNTRY_ID"];
				_addressTypeID = (int)result.Tables[0].Rows[0]["ADDR_TYP_ID"];
				_indvOrgID = (int)result.Tables[0].Rows[0]["INDV_ORG_ID"];
				_indvOrgTypeCd = (string)result.Tables[0].Rows[0]["INDV_ORG_TYP_CD"];
				_primaryInd = (short)result.Tables[0].Rows[0]["PRIMARY_IND"];
				_postalCode = (string)result.Tables[0].Rows[0]["POSTAL_CODE"];
				_address = (string)result.Tables[0].Rows[0]["ADDRESS"];
				_verifiedInd = (short)result.Tables[0].Rows[0]["VERIFIED_IND"];						
				_latitude  = (string)result.Tables[0].Rows[0]["LATITUDE"];
				_longitude = (string)result.Tables[0].Rows[0]["LONGITUDE"];
				_cityName = (string)result.Tables[0].Rows[0]["CITY_NAME"];
				_stateName = (string)result.Tables[0].Rows[0]["STATE_NAME"];
				_countryName = (string)result.Tables[0].Rows[0]["COUNTRY_NAME"];
				_firmName = (string)result.Tables[0].Rows[0]["FIRM_NAME"];
				_description = (string)result.Tables[0].Rows[0]["DESCRIPTION"];
			} //eof try
			catch (MercuryException mex)
			{
				Log.Write(LogLevel.Error,mex.Message, mex);
				throw;
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
				throw new MercuryException(MercuryErrorCode.Unknown, ex);
			}
		}//eof Fill

		/// <summary>
		/// Fill the Address object with the column data from table: ADDRESS with the primary key passed into the function.
		/// </summary>
		/// <param name="indvOrgType">The type of table from which to get the data.</param>
		/// <param name="indvOrgID">An integer referencing the Individual Organization identifier.</param>
		public void Fill(string indvOrgType, int indvOrgID)
		{
			try 
			{
				DataSet dsResults = null;
				IDbDataParameter[] inParams=null;
					
				inParams = new IDbDataParameter[]{
													 DataAccess.CreateParameter(Database, "@indvOrgTypCode", indvOrgType),
													 DataAccess.CreateParameter(Database, "@indvOrgID",indvOrgID)};
				
				dsResults = DataAccess.ExecuteDataset(Database, CommandType.StoredProcedure,"AddressLoadPrimary",inParams);
				// Unlike the other Fill, no row leaves every field as it was, so callers cannot
				// tell "no primary address" from a prior load.
				if(dsResults.Tables[0].Rows.Count > 0)
				{
					//we are really only expecting one record to return
					_id = (int)dsResults.Tables[0].Rows[0]["ID"];
					_cityID = (int)dsResults.Tables[0].Rows[0]["CITY_ID"];
					_stateProvinceID = (int)dsResults.Tables[0].Rows[0]["STATE_PROV_ID"];
					_countryID = (int)dsResults.Tables[0].Rows[0]["COUNTRY_ID"];
					_addressTypeID = (int)dsResults.Tables[0].Rows[0]["ADDR_TYP_ID"];
					_indvOrgID = (int)dsResults.Tables[0].Rows[0]["INDV_ORG_ID"];
					_indvOrgTypeCd = (string)dsResults.Tables[0].Rows[0]["INDV_ORG_TYP_CD"];
					_primaryInd = (short)dsResults.Tables[0].Rows[0]["PRIMARY_IND"];
					_postalCode = (string)dsResults.Tables[0].Rows[0]["POSTAL_CODE"];
					_address = (string)dsResults.Tables[0].Rows[0]["ADDRESS"];
					_verifiedInd = (short)dsResults.Tables[0].Rows[0]["VERIFIED_IND"];						
					_latitude  = (string)dsResults.Tables[0].Rows[0]["LATITUDE"];
					_longitude = (string)dsResults.Tables[0].Rows[0]["LONGITUDE"];
					_cityName = (string)dsResults.Tables[0].Rows[0]["CITY_NAME"];
					_stateName = (string)dsResults.Tables[0].Rows[0]["STATE_NAME"];
					_countryName = (string)dsResults.Tables[0].Rows[0]["COUNTRY_NAME"];
					_firmName = (string)dsResults.Tables[0].Rows[0]["FIRM_NAME"];
					_description = (string)dsResults.Tables[0].Rows[0]["DESCRIPTION"];
				}
			} //eof try
			catch (MercuryException mex)
			{
				Log.Write(LogLevel.Error,mex.Message, mex);
				throw;
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
				throw new MercuryException(MercuryErrorCode.Unknown, ex);
			}
		}//eof Fill

		/// <summary>
		/// Clears the property value.
		/// </summary>
		public void Clear()
		{
			_id = Address.missingValue;
			_cityID = Address.missingValue ;
			_stateProvinceID = Address.missingValue ;
			_countryID = Address.missingValue ;
			// Address type is reset to -1 here, although a new object starts at 1.
			_addressTypeID = Address.missingValue ;
			_indvOrgID = Address.missingValue ;
			_indvOrgTypeCd = "" ;
			_primaryInd = 0;
			_postalCode = "" ;
			_address = "" ;
			_verifiedInd = 0;					
			_latitude  =  "";
			_longitude = "" ;
			_uparsedCityStateZip = "";
			_cityName = "";
			_stateName = "";
			_countryName = "US";
			_firmName = "";
			_description = "";
		}//eof

		/// <summary>
		/// Parses the cityStateZip unparsed string into the city, state and zip parts, setting the supplied output variables.
		/// </summary>
		/// <param name="unparsedValue">An unparsed value in the form of:  City, ST 12345.</param>
		/// <param name="cityName">A city name will be returned to the caller.</param>
		/// <param name="stateName">A state name will be returned to the caller.</param>
		/// <param name="zipCode">The zip will be returned to the caller.</param>
		public void ParseCityStateZip(string unparsedValue, ref string cityName, ref string stateName, ref string zipCode)
		{
			string newString = unparsedValue.Trim();
			string newZipCode = "";
			string newStateName = "";
			string newCityName = "";
			int charPosition = 0;
			int statePosition = 0;

			try {
				// The split point is the last comma or space. "Springfield, IL 62704" splits at
				// index 15 and yields "62704".
				charPosition = newString.LastIndexOfAny(new char[] {',', ' '});

				// A string with no comma or space, including an empty one, yields no parts at all.
				if (charPosition >= 0) {
					// Looks as if we have a city of more than one word.

					// Assume that the last section of the string is the zip, and test that theory.
					newZipCode = newString.Substring(charPosition, newString.Length - charPosition).Trim();

					// Chance that the City, ST 12345 makes our algorithm think it needs to split off the zip code as [City, ST] 12345
					if (newZipCode.Length == 3 && charPosition > 3) {
						charPosition -= 3;
						// Between some of these instances, no comma is present, and a lack of a space makes it use the incorrect charPosition
						if (newString.Substring(charPosition, 3).IndexOf(",") == -1 && newString.Substring(charPosition, 3).IndexOf(" ") == -1)  {
							newZipCode = newString.Substring(charPosition, newString.Length - charPosition).Trim();
						} else {
							charPosition += 3;
						}
					}

					// We should know if the extracted zip value is valid.
					bool validZipCode = VerifyPostalCode(newZipCode);

					//Get a count of the number of commas in the string
					int CommaPosition = 0;
					int commaCount = 0;
					int commaIndex = 0;
					while(commaIndex > -1)
					{
						commaIndex = newString.IndexOf(',',CommaPosition);
						if(commaIndex != -1)
						{
							CommaPosition = commaIndex + 1;
							commaCount++;
						}
					}

					// With two or more commas the last part is dropped even when it is not a valid
					// code, so "City, ST, junk" still splits into city and state.
					if (validZipCode || commaCount >= 2) {
						// The zip appears to be valid, so the rest must be the city, and possibly the state.
						newString = newString.Substring(0, charPosition);
						// The results of Trim and TrimEnd here are discarded; trimming actually
						// happens when state and city are extracted below.
						newString.Trim();
					}

					// Drop a trailing comma
					if (newString.Length > 0 && newString[newString.Length-1] == ',') {
						newString = newString.Substring(0, newString.Length-1);
						newString.TrimEnd();
					}

					// Nuke the zip variable
					if (!validZipCode) {
						// The zip couldn't be verified.
						newZipCode = string.Empty;
					}

					// See if there's a comma
					statePosition = newString.LastIndexOf(",");
					// With a comma, everything after the last comma is the state and everything
					// before it is the city, whatever their length.
					if (statePosition >= 0) {
						newStateName = newString.Substring(statePosition + 1, newString.Length - statePosition - 1).Trim();
						newString = newString.Substring(0, statePosition);
						newCityName = newString.Trim();
					} else {
						// If there's no comma, then the state will be the last two characters in the string.
						// ... but we need to make sure there's a word before it.
						newString = newString.Trim();
						statePosition = newString.LastIndexOf(" ");
						Console.WriteLine(newString.Length);
						// Without a comma the state must be exactly the last two characters after
						// a space. "Dallas TX" gives "TX" and "Dallas"; any other shape, such as a
						// state with no city before it, clears both.
						if (statePosition >= 0 && statePosition + 2 == newString.Length-1) {
							newStateName = newString.Substring(statePosition + 1, 2).Trim();
							newCityName = newString.Substring(0, statePosition).Trim();
						} else {
							newStateName = "";
							newCityName = "";
						}
					}
				} else {
					// Nothing in the string
					newZipCode = "";
					newStateName = "";
					newCityName = "";
				} // End if (charPosition >= 0)

			} catch (Exception ex) {
				Log.Write(LogLevel.Warn,"Address.cs, Unexpected error while attempting to parse city, state, zip:" + unparsedValue,ex);
				newZipCode = "";
				newStateName = "";
				newCityName = "";
			}

			cityName = newCityName;
			stateName = newStateName;
			zipCode = newZipCode;
		}

		private bool ValidateMe()
		{			
			bool isValid = true;
			// postal code can be empty string
			if ( _postalCode == null || _postalCode == string.Empty )
			{
				_postalCode = " ";
			}
 
			if (!isValid) 
			{
                Log.Write(LogLevel.Error, "Address.cs, ValidateMe(): object failed one or more validation tests before database update.", "");
			}
			return isValid;
		}//eof

		// Canadian postal codes are 6 chars in the form of 1 letter,#,1 letter,#,1 letter,#
		// US postal codes are #####-#### or ##### : zip+4 is 5 digits plus 4 optional digits
		private bool VerifyPostalCode(string postalCode)
		{
			bool isValid = true;

			if( (postalCode.Length == 3)
				&& (Char.IsLetter(postalCode[0]))
				&& (Char.IsDigit(postalCode[1]))
				&& (Char.IsLetter(postalCode[2])))
			{
				//CA. "ZIP" Code.
				_countryName = "CA";
				_countryID = Address.canCountryID;
			}
			else if( (postalCode.Length == 6)
				&& (Char.IsLetter(postalCode[0]))
				&& (Char.IsDigit(postalCode[1]))
				&& (Char.IsLetter(postalCode[2]))
				&& (Char.IsDigit(postalCode[3]))
				&& (Char.IsLetter(postalCode[4]))
				&& (Char.IsDigit(postalCode[5])))
			{
				//looks like CA
				_countryName = "CA";
				_countryID = Address.canCountryID;
			}
			else
			{				
				if(	(postalCode.Length == 7)
					&& (Char.IsLetter(postalCode[0]))
					&& (Char.IsDigit(postalCode[1]))
					&& (Char.IsLetter(postalCode[2]))
					&& ((postalCode[3] == '-') || (postalCode[3] == ' '))
					&& (Char.IsDigit(postalCode[4]))
					&& (Char.IsLetter(postalCode[5]))
					&& (Char.IsDigit(postalCode[6])))
				{
					//looks like CA
					_countryName = "CA";
					_countryID = Address.canCountryID;
				}
				else if(postalCode.Length <= 10) // longest US zip is ##### - #### = 5 digits and 4 digits = 10
				{
				
					for(short i = 0; ((i < postalCode.Length) && (isValid != false) ); i++)
					{
						if( Char.IsDigit(postalCode[i]) )
						{
							//made it this far. Keep going until we find one that is not verified
						}
						else if( postalCode[i] == '-')
						{
							//allowable: met valid requirement
						}
						else//not valid and kicks us out of the FOR loop
						{				
							isValid = false;	
						}
					}//eof walk the postalCode string
				
				}
				else
				{
					isValid = false;
				}
				
				if(isValid)
				{
					_countryName = "US";
					_countryID = Address.usCountryID;
				}			
			}
			return isValid;
		}//eof verifyPostalCode		
		#endregion
	}
}
