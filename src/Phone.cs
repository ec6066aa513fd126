using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common 
{
	/// <summary>
	/// Phone encapsulates one phone number and can be set as primary or not.  
	/// Known phone types are an enum value in the database, so phone type is an integer
	/// in code.
	/// </summary>
    public class Phone : MercuryDataComponentBase  
    {

        #region Protected phone type constants
        /// <summary>
        /// Enumeration of the known values of the <see cref="Phone"></see> object's PhoneType property.
        /// </summary>
        public enum ProtectedPhoneTyps  
        {
            /// <summary>
            /// "Home"
            /// </summary>
            Home = 1,
            /// <summary>
            /// "Work"
            /// </summary>
            Work = 2,
            /// <summary>
            /// "School"
            /// </summary>
            School = 3,
            /// <summary>
            /// "Other"
            /// </summary>
            Other = 4,
            /// <summary>
            /// "Work2"
            /// </summary>
            Work2 = 5,
            /// <summary>
            /// "Email"
            /// </summary>
            Email = 6,
            /// <summary>
            /// "Fax"
            /// </summary>
            Fax = 7,
            /// <summary>
            /// "Cell"
            /// </summary>
            Cell = 8,
            /// <summary>
            /// "Unknown"
            /// </summary>
            Unknown = 10
        };
        #endregion //Protected phone type constants
        /// <summary>
        /// Marks an ID or type that has not been set; Clear restores these fields to it.
        /// </summary>
        private const int missingValue = -1;  

        #region Private class members
        private int _id = missingValue;
        private int _phoneType = missingValue;
        private string _description = "";
        private int _indvOrgID = missingValue;
        private string _indvOrgTypeCd = "";
        private int _primaryInd;
        /// <summary>
        /// Defaults to 0, the value Clear also restores.
        /// </summary>
        private string _phoneNumber = "";
        #endregion //Private class members

        #region Constructors
        /// <summary>
        /// Every Phone is bound to the Store database; all calls except the transactional Save use
        /// it.
        /// </summary>
        public Phone() : base (Database.Store) {}

        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Phone object's ID property, the key in the database table in the <strong>Store</strong> schema.
        /// </summary>
        public int ID 
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Phone object's PhoneType property.
        /// </summary>
        public int PhoneType 
        {
            get { return _phoneType; }
            set { _phoneType = value; }
        }
        /// <summary>
        /// Phone object's Description property.
        /// </summary>
        public string Description 
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// Phone object's IndvOrgID property.
        /// </summary>
        public int IndvOrgID 
        {
            get { return _indvOrgID; }
            set { _indvOrgID = value; }
        }
        /// <summary>
        /// Phone object's IndvOrgType property.
        /// </summary>
        public string IndvOrgType 
        {
            get { return _indvOrgTypeCd; }
            set { _indvOrgTypeCd = value; }
        }
        /// <summary>
        /// Phone object's PrimaryIndicator property.
        /// </summary>
        public int PrimaryIndicator 
        {
            get { return _primaryInd; }
            set { _primaryInd = value; }
        }
        /// <summary>
        /// Phone object's PhoneNumber property.
        /// </summary>
        public string PhoneNumber 
        {
            get { return _phoneNumber; }
            // Every assignment is reformatted, so the value read back can differ from the one
            // written; a null value throws inside FormatPhoneNumber.
            set { _phoneNumber = FormatPhoneNumber( value ); }
        }
        #endregion //Properties

        #region Public methods
        /// <summary>
        /// Deletes the current Phone object from the database
        /// </summary>
        /// <returns>Boolean for success or failure of the deletion</returns>
        public bool Delete()
        {
            this.Log.Write( LogLevel.Verbose, "Start Phone Delete" );
            bool returnVal = false;
            try
            {
                IDbDataParameter[] dbParams = new IDbDataParameter[] { 
                    DataAccess.CreateParameter( Database, "@phoneID", this._id ),
                    DataAccess.CreateParameter( Database, "@phoneTypeID", this._phoneType ),
                    DataAccess.CreateParameter( Database, "@indvOrgID", this._indvOrgID ),
                    DataAccess.CreateParameter( Database, "@indvOrgTypCode", this._indvOrgTypeCd )
                };

                //Make the function call
                returnVal = ((int)DataAccess.ExecuteScalar( Database.Store, CommandType.StoredProcedure, "PhoneNumberDelete", dbParams ) > 0 );
            }
            catch ( System.Exception e )
            {
                // Errors are logged, not rethrown; callers learn of them only through the false
                // result.
                this.Log.Write( LogLevel.Error, string.Format( "Error occurred deleting phone number with ID: {0}, PhoneTypID: {1}, IndvOrgID: {2}, IndvOrgTypCd: {3}.", this._id , this._phoneType , this._indvOrgID , this._indvOrgTypeCd ), e );
            }
            this.Log.Write( LogLevel.Verbose, "End Phone Delete" );
            return returnVal ;
        }
        /// <summary>
        /// Saves the current Phone object to the database
        /// </summary>
        /// <returns>int for primary key returned by the database, a new primary key</returns>
        public int Save()
        {
            object result = null;
            int saveResult = missingValue;
            
            //First, validate the object
            if ( ValidateMe() )
            {
                try
                {
                    try
                    {
                        IDbDataParameter[] dbParams = null;

                        //Build the parameters array
                        dbParams = new IDbDataParameter[] { 
                            DataAccess.CreateParameter( Database, "@phoneID", this._id ),
                            DataAccess.CreateParameter( Database, "@phoneTypeID", this._phoneType ),
                            DataAccess.CreateParameter( Database, "@phoneDescription", this._description ),
                            DataAccess.CreateParameter( Database, "@indvOrgID", this._indvOrgID ),
                            DataAccess.CreateParameter( Database, "@indvOrgTypCode", this._indvOrgTypeCd ),
                            DataAccess.CreateParameter( Database, "@phoneNumber", this._phoneNumber ),
                            DataAccess.CreateParameter( Database, "@primaryInd", this._primaryInd )
                        };

                        // The cast requires the procedure to return an int. A null or other type
                        // throws and is rewrapped as a DatabaseError.
                        result = DataAccess.ExecuteScalar( Database, CommandType.StoredProcedure, "PhoneNumberSave", dbParams );
                        saveResult = (int)result;
                    }
                    catch ( Exception e )
                    {
                        // The inner catch wraps every database-side failure as DatabaseError. The
                        // outer MercuryException handler then logs it and rethrows it unchanged,
                        // so the Unknown branch catches only what escapes outside this block.
                        throw new MercuryException( MercuryErrorCode.DatabaseError, e );
                    }
                }
                catch ( MercuryException me )
                {
                    this.Log.Write( LogLevel.Error, me.Message, me );
                    throw;
                }
                catch ( Exception ex )
                {
                    this.Log.Write( LogLevel.Error, MercuryException.GetErrorDescription( MercuryErrorCode.Unknown ), ex );
                    throw new MercuryException( MercuryErrorCode.Unknown, ex );
                }
            }
            // Stays -1 when validation fails, so callers must check for it; no exception is raised
            // in that case.
            return saveResult;
        } //End Save()


    	/// <summary>
    	/// Saves the current Phone object to the database
    	/// </summary>
    	/// <returns>int for primary key returned by the database, a new primary key</returns>
		public int Save(MercuryDataTransaction transaction)
		{
			object result = null;
			int saveResult = missingValue;
            
			//First, validate the object
			if ( ValidateMe() )
			{
				try
				{
					try
					{
						IDbDataParameter[] dbParams = null;

						//Build the parameters array
						dbParams = new IDbDataParameter[] { 
                                                        DataAccess.CreateParameter( Database, "@phoneID", this._id ),
                                                        DataAccess.CreateParameter( Database, "@phoneTypeID", this._phoneType ),
                                                        DataAccess.CreateParameter( Database, "@phoneDescription", this._description ),
                                                        DataAccess.CreateParameter( Database, "@indvOrgID", this._indvOrgID ),
                                                        DataAccess.CreateParameter( Database, "@indvOrgTypCode", this._indvOrgTypeCd ),
                                                        DataAccess.CreateParameter( Database, "@phoneNumber", this._phoneNumber ),
                                                        DataAccess.CreateParameter( Database, "@primaryInd", this._primaryInd )
                                                      };

						// Same as Save() but runs inside the caller's transaction, so committing
						// or rolling back is left to the caller.
						result = DataAccess.ExecuteScalar( transaction, CommandType.StoredProcedure, "PhoneNumberSave", dbParams );
						saveResult = (int)result;
					}
					catch ( Exception e )
					{
						throw new MercuryException( MercuryErrorCode.DatabaseError, e );
					}
				}
				catch ( MercuryException me )
				{
					this.Log.Write( LogLevel.Error, me.Message, me );
					throw;
				}
				catch ( Exception ex )
				{
					this.Log.Write( LogLevel.Error, MercuryException.GetErrorDescription( MercuryErrorCode.Unknown ), ex );
					throw new MercuryException( MercuryErrorCode.Unknown, ex );
				}
			}
			return saveResult;
		} //End Save()


        /// <summary>
        /// Fills an existing Phone object with information from the database identified
        /// by the given IndividualOrganizationID and type
        /// </summary>
        /// <param name="indvOrgID">int representing the unique identifier for the
        /// individual or organization being used to find the phone record</param>
        /// <param name="indvOrgType">string representing I(ndividual) or O(rganization)</param>
        public void Fill( int phoneTypeID, string indvOrgType, int indvOrgID )
        {
            DataSet dataResults = null;

            try
            {
                try
                {
                    IDbDataParameter[] dbParams = null;

                    dbParams = new IDbDataParameter[] { 
                        DataAccess.CreateParameter( Database, "@phoneTypeID", phoneTypeID ),
                        DataAccess.CreateParameter( Database, "@indvOrgTypCode", indvOrgType ),
                        DataAccess.CreateParameter( Database, "@indvOrgID", indvOrgID )
                    };
                               
                    dataResults = DataAccess.ExecuteDataset( Database, CommandType.StoredProcedure, "PhoneNumberLoad", dbParams );

                    //If the call worked and returned rows, fill this object.
                    if ( dataResults != null && dataResults.Tables[0].Rows.Count > 0 )
                    {
                        _id = (int)dataResults.Tables[0].Rows[0]["ID"];
                        _phoneType = (int)dataResults.Tables[0].Rows[0]["PHONE_TYP_ID"];
                        _indvOrgID = (int)dataResults.Tables[0].Rows[0]["INDV_ORG_ID"];
                        _indvOrgTypeCd = (string)dataResults.Tables[0].Rows[0]["INDV_ORG_TYP_CD"];
                        _phoneNumber = (string)dataResults.Tables[0].Rows[0]["PHONE_NBR"];
                        // Converted rather than cast, so any numeric column type is accepted, and a
                        // null description reads as empty. No value passes through
                        // FormatPhoneNumber here.
                        _primaryInd = Convert.ToInt16(dataResults.Tables[0].Rows[0]["PRIMARY_IND"]);
                        _description = Convert.ToString(dataResults.Tables[0].Rows[0]["DESCRIPTION"]);
                    }
                }
                catch ( Exception e )
                {
                    throw new MercuryException( MercuryErrorCode.DatabaseError, e );
                }
            }
            catch ( MercuryException me )
            {
                this.Log.Write( LogLevel.Error, me.Message, me );
                throw;
            }
            catch ( Exception ex )
            {
                this.Log.Write( LogLevel.Error, MercuryException.GetErrorDescription( MercuryErrorCode.Unknown ), ex );
                throw new MercuryException( MercuryErrorCode.Unknown, ex );
            }
        } //End Fill()

        /// <summary>
        /// Clears the current object to an empty state.
        /// </summary>
        public void Clear()
        {
            _id = missingValue;
            _phoneType = missingValue;
            _indvOrgID = missingValue;
            _indvOrgTypeCd = "";
            _description = "";
            _primaryInd = 0;
            _phoneNumber = "";
        }

        /// <summary>
        /// Strip the unnecessary chars from the user input phone number and formats the
        /// remaining digits in a preferred format based on certain default values.
        /// </summary>
        /// <param name="userInput">string representing the typed input of the user</param>
        /// <returns>string formatted if possible, original user input if not</returns>
        public string FormatPhoneNumber( string userInput )
        {
            // Trims for the length test only; the regex below runs on the untrimmed input, so
            // surrounding spaces never reach the result. A null value throws here, before the try
            // block, so the PhoneNumber setter rejects null.
            string returnString = userInput.Trim();

            try
            {
                // Only trimmed lengths of 7, 10 and 11 are reformatted; any other length comes
                // back exactly as given, spaces included. Input that already holds punctuation,
                // such as "(555)123-4567", is 13 long and passes through unchanged.
                if ( returnString.Length == 10 )
                {
                    // The length check plus this ten-digit match means every character is a digit,
                    // e.g. "5551234567" becomes "(555)123-4567".
                    Regex myPhoneRegEx = new Regex(@"\d\d\d\d\d\d\d\d\d\d");
                    MatchCollection matches = myPhoneRegEx.Matches(userInput);
                    if ( matches.Count > 0 )
                    {
                        // Splits the ten digits 3-3-4: the first three inside parentheses, then
                        // three, a hyphen and four.
                        returnString = "(" + matches[0].ToString().Substring(0, 3) + ")" + matches[0].ToString().Substring(3, 3) + "-" + matches[0].ToString().Substring(6, 4);
                    }
                    else
                    {
                        returnString = userInput;
                    }
                }
                else if ( returnString.Length == 11 )
                {
                    // An eleven-character entry is reformatted only when it holds a 1 followed by
                    // ten digits, e.g. "15551234567" becomes "1-(555)123-4567". Any other eleventh
                    // digit leaves the input untouched.
                    Regex myPhoneRegEx = new Regex(@"1\d\d\d\d\d\d\d\d\d\d");
                    MatchCollection matches = myPhoneRegEx.Matches(userInput);
                    if ( matches.Count > 0 )
                    {
                        // Offsets start at 1 to skip the leading 1, which is written back as the
                        // "1-" prefix.
                        returnString = "1-(" + matches[0].ToString().Substring( 1, 3) + ")" + matches[0].ToString().Substring( 4, 3) + "-" + matches[0].ToString().Substring( 7, 4);
                    }
                    else
                    {
                        returnString = userInput;
                    }
                }
                else if ( returnString.Length == 7 )
                {
                    // A seven-digit local number, e.g. "5551234" becomes "555-1234".
                    Regex myPhoneRegEx = new Regex(@"\d\d\d\d\d\d\d");
                    MatchCollection matches = myPhoneRegEx.Matches(userInput);
                    if ( matches.Count > 0 )
                    {
                        returnString = matches[0].ToString().Substring(0, 3) + "-" + matches[0].ToString().Substring( 3, 4);
                    }
                    else
                    {
                        returnString = userInput;
                    }
                }
                else
                {
                    returnString = userInput;
                }
            }
            catch ( Exception e )
            {
                // A formatting failure never reaches the caller; it is logged as a warning and the
                // raw input is kept.
                this.Log.Write( LogLevel.Warn, "Phone.cs, Unexpected error while attempting to format phone number:" + userInput, e );
                returnString = userInput; 
            }
            return returnString;
        }

        #endregion //Public methods

        #region Private methods

        /// <summary>
        /// Ensures that the object meets the business rules that apply to it.
        /// If it does not meet the rules, false is returned and the object is not saved.
        /// </summary>
        /// <returns></returns>
        private bool ValidateMe()
        {
            bool returnValue = true; 

            //Ensure that we have a phone record
            if ( _phoneNumber.Length == 0 ) 
            {
                // An empty number is stored as the literal "NA" rather than failing validation, so
                // a Save can write "NA" to the database. The field is set directly, not through
                // the PhoneNumber setter, so "NA" is not formatted.
                _phoneNumber = "NA"; 
            }
        
            // The individual/organization type code is the only field whose absence blocks a save.
            if ( _indvOrgTypeCd.Length == 0 )
            {
                returnValue = false; 
            }
        
            //If any validation failed, log it. 
            if ( !returnValue ) 
            {
                // A failed check makes Save return -1 without touching the database; the log entry
                // names no field.
                this.Log.Write( LogLevel.Error, "Phone.cs, " + "ValidateMe(): object failed one or more validation tests before database update.", new object[]{""} ); 
            }

            //Return the result
            return returnValue;
        }
        #endregion //Private methods

    } //End Class Phone
}
