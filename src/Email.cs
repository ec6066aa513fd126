using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common 
{
	/// <summary>
	/// Email encapsulates one email address.
	/// </summary>
	public class Email : MercuryDataComponentBase  
    {

        /// <summary>
        /// Marks an ID that has not been set; Clear restores these fields to it.
        /// </summary>
        private const int missingValue = -1;  

        #region Private class members
        private int _id = missingValue;
        private int _indvOrgID = missingValue;
        private string _indvOrgTypeCd = "";
        private string _emailAddress = "";
        #endregion //Private class members

        #region Constructors
        /// <summary>
        /// Every Email is bound to the Store database; all calls except the transactional Save use
        /// it.
        /// </summary>
        public Email() : base (Database.Store) {}
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Email object's ID property, the key in the database table in the <strong>Store</strong> schema.
        /// </summary>
        public int ID 
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Email object's IndvOrgID property.
        /// </summary>
        public int IndvOrgID 
        {
            get { return _indvOrgID; }
            set { _indvOrgID = value; }
        }
        /// <summary>
        /// Email object's IndvOrgType property.
        /// </summary>
        public string IndvOrgType 
        {
            get { return _indvOrgTypeCd; }
            set { _indvOrgTypeCd = value; }
        }
        /// <summary>
        /// Email object's EmailAddress property.
        /// </summary>
        public string EmailAddress
        {
            get { return _emailAddress; }
            // Unlike Phone, the address is stored as given; the shape is checked only when saving.
            set { _emailAddress = value; }
        }
        #endregion //Properties

        #region Public methods
        /// <summary>
        /// Saves the current Email object to the database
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
                            DataAccess.CreateParameter( Database, "@id", this._id ),
                            DataAccess.CreateParameter( Database, "@indvOrgID", this._indvOrgID ),
                            DataAccess.CreateParameter( Database, "@indvOrgTypCd", this._indvOrgTypeCd ),
                            DataAccess.CreateParameter( Database, "@email", this._emailAddress )
                        };

                        result = DataAccess.ExecuteScalar( Database, CommandType.StoredProcedure, "EmailAddressSave", dbParams );
                        // The cast requires the procedure to return an int; anything else surfaces
                        // as a DatabaseError.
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
            // Is -1 when the address fails ValidateMe, and the database is not called.
            return saveResult;
        } //End Save()


    	/// <summary>
    	/// Saves the current Email object to the database.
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
                            DataAccess.CreateParameter( Database, "@id", this._id ),
                            DataAccess.CreateParameter( Database, "@indvOrgID", this._indvOrgID ),
                            DataAccess.CreateParameter( Database, "@indvOrgTypCd", this._indvOrgTypeCd ),
                            DataAccess.CreateParameter( Database, "@email", this._emailAddress )
                        };

                        // Runs in the caller's transaction, which the caller commits or rolls
                        // back.
                        result = DataAccess.ExecuteScalar( transaction, CommandType.StoredProcedure, "EmailAddressSave", dbParams );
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
        /// Fills an existing Email object with information from the database identified
        /// by the given IndividualOrganizationID and type
        /// </summary>
        /// <param name="indvOrgID">int representing the unique identifier for the
        /// individual or organization being used to find the Email record</param>
        /// <param name="indvOrgType">string representing I(ndividual) or O(rganization)</param>
        public void Fill(string indvOrgType, int indvOrgID )
        {
            DataSet dataResults = null;

            try
            {
                try
                {
                    IDbDataParameter[] dbParams = null;

                    dbParams = new IDbDataParameter[] { 
                        DataAccess.CreateParameter( Database, "@orgID", indvOrgID ),
                        DataAccess.CreateParameter( Database, "@orgType", indvOrgType )
                    };

                    // Takes the first returned row. The parameter names differ from those used by
                    // EmailAddressSave, so each must match its own procedure.
                    dataResults = DataAccess.ExecuteDataset( Database, CommandType.StoredProcedure, "EmailAddressLoad", dbParams );

                    //If we got valid results, save off the data.
                    if ( dataResults != null && dataResults.Tables[0].Rows.Count > 0 )
                    {
                        _id = (int)dataResults.Tables[0].Rows[0]["ID"];
                        _indvOrgID = (int)dataResults.Tables[0].Rows[0]["INDV_ORG_ID"];
                        _indvOrgTypeCd = (string)dataResults.Tables[0].Rows[0]["INDV_ORG_TYP_CD"];
                        _emailAddress = (string)dataResults.Tables[0].Rows[0]["EMAIL_ADDRESS"]; 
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
            _indvOrgID = missingValue;
            _indvOrgTypeCd = "";
            _emailAddress = "";
        }

        /// <summary>
        /// Checks the basic shape of an address: one '@' that is neither first nor last, a dot
        /// inside the domain that is not its first or last character, and only letters, digits and
        /// . - _ + overall. A null value throws.
        /// </summary>
        public static bool ValidateMe(string email)
        {
            bool valid = true;
            string after = string.Empty;
            
            // The length is tested before trimming, so "   " passes this check and then fails at
            // the '@' test.
            if ( email.Length > 0 )
            {
                email = email.Trim();
                int atIndex = email.IndexOf( '@' );
                int anotherAtIndex = atIndex >= 0 ? email.IndexOf( '@', atIndex + 1 ) : -1;
                if ( atIndex <= 0 || atIndex == email.Length - 1 || anotherAtIndex >= 0)
                {
                    valid = false;
                }

                if ( valid )
                {
                    after = email.Substring( atIndex + 1 );
                    if (after.Length == 0)
                    {
                        valid = false;
                    }
                }

                if ( valid )
                {
                    int indexOfDot = after.IndexOf('.');
                    // indexOfDot <= 0 rules out both a domain with no dot and one starting with a
                    // dot, e.g. "a@.com" and "a@com". The domain must contain a dot somewhere
                    // after its first character.
                    if (indexOfDot <= 0 || after[0] == '.' || after[after.Length - 1] == '.')
                    {
                        valid = false;
                    }
                }

                if ( valid )
                {
                    string strippedEmail = email;
                    // Strips the allowed punctuation before the loop, so any other symbol or a
                    // space fails the check. char.IsLetter also accepts non-ASCII letters.
                    strippedEmail = strippedEmail.Replace(".", "").Replace("-", "").Replace("_", "").Replace("@", "").Replace("+", "");
                    for(int i = 0; i < strippedEmail.Length; i++)
                        if (!char.IsLetter(strippedEmail[i]) && !char.IsDigit(strippedEmail[i]))
                        {
                            valid = false;
                            break;
                        }
                }
            }
            else
            {
                valid = false;
            }

            return valid;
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
            // Saves from either Save overload are gated on this shape check alone; ID and the
            // owner fields are not checked.
            return ValidateMe(_emailAddress);
        }
        #endregion //Private methods

    } //End Class Email
}
