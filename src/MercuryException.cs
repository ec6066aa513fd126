/*
 * Wraps application errors in an exception that carries a numeric error ID alongside the message.
 * Constructors given a code but no message (or a null message) take their text from
 * GetErrorDescription, which maps each listed MercuryErrorCode to a string from the CommonStrings
 * resources. Message-only constructors set the ID to 0. The ID survives binary serialization
 * because GetObjectData writes it under "ErrorID" and the protected deserialization constructor
 * reads the same key back.
 */
using System;
using System.Runtime.Serialization;
using CALBETEC.Mercury.Common;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Summary description for MercuryException.
	/// </summary>
	[Serializable]
	public class MercuryException : System.ApplicationException
	{
        /* fields */
        public int ErrorID;

		/* private constructor */
		private MercuryException()
		{
		}

        /* constructors */

        /// <summary>
        /// Constructor overload that accepts an error code integer and
        /// sends the message to the base class uing <see cref="GetErrorDescription(int)"/>.
        /// </summary>
        /// <param name="errorCode"></param>
        public MercuryException(int errorCode) : base(GetErrorDescription(errorCode))
        {
            // The int overload stores the code as given, even when it is not a defined
            // MercuryErrorCode; such a code then gets an empty message from GetErrorDescription.
            ErrorID = errorCode;
        }

        public MercuryException(MercuryErrorCode errorCode) : base(GetErrorDescription(errorCode))
        {
            ErrorID = (int)errorCode;
        }

		public MercuryException(string message) : base(message)
		{
            // No code is supplied, so exceptions built this way all share ErrorID 0 and differ
            // only by message.
            ErrorID = 0;
		}

        public MercuryException(string message, Exception inner)
            : base(message, inner)
        {
            ErrorID = 0;
        }

        /// <summary>
        /// A null message falls back to the resource text for the code, while an empty string is
        /// not null and is kept. For example, (null, (int)MercuryErrorCode.LoginFailed, ex) takes
        /// its message from IDLS_LOGIN_FAILED and wraps ex.
        /// </summary>
        public MercuryException(string message, int errorCode, Exception inner)
            : base((message != null) ? message : GetErrorDescription(errorCode), inner)
        {
            ErrorID = errorCode;
        }

		public MercuryException(string message, int errorCode) : 
            base((message != null) ? message : GetErrorDescription(errorCode))
		{
            ErrorID = errorCode;
		}

        public MercuryException(int errorCode, Exception inner)
            : base(GetErrorDescription(errorCode), inner)
        {
            ErrorID = errorCode;
        }

        public MercuryException(string message, MercuryErrorCode errorCode, Exception inner)
            : base((message != null) ? message : GetErrorDescription(errorCode), inner)
        {
            ErrorID = (int)errorCode;
        }

        public MercuryException(string message, MercuryErrorCode errorCode)
            : base((message != null) ? message : GetErrorDescription(errorCode))
        {
            ErrorID = (int)errorCode;
        }

        public MercuryException(MercuryErrorCode errorCode, Exception inner)
            : base(GetErrorDescription(errorCode), inner)
        {
            ErrorID = (int)errorCode;
        }

		/// <summary>
		/// Reads back the value GetObjectData stored; the key must match "ErrorID" there, or
		/// GetInt32 throws because the entry is missing.
		/// </summary>
		protected MercuryException( SerializationInfo info, StreamingContext context ) : base( info, context )
		{
            ErrorID = info.GetInt32("ErrorID");
		}

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call stores the standard exception state, and ErrorID is added beside it so
            // deserialization can restore both.
            base.GetObjectData(info, context);
            info.AddValue("ErrorID", ErrorID);
        }

        /// <summary>
        /// Called from constructor initializers, so it has to stay static. Each call builds a new
        /// ResourceManager over the CommonStrings resources in the executing assembly and reads one
        /// key per known code.
        /// </summary>
        public static string GetErrorDescription(int errorID)
        {
            string desc = "";
            System.Resources.ResourceManager stringMgr;

            stringMgr = new System.Resources.ResourceManager("CALBETEC.Mercury.Common.CommonStrings", System.Reflection.Assembly.GetExecutingAssembly());

            switch ((MercuryErrorCode)errorID)
            {
                case MercuryErrorCode.MissingUserName:
                    desc = stringMgr.GetString("IDLS_ENTER_NAME");
                    break;
                case MercuryErrorCode.MissingPassword:
                    desc = stringMgr.GetString("IDLS_ENTER_PASSWORD");
                    break;
                case MercuryErrorCode.LoginFailed:
                    desc = stringMgr.GetString("IDLS_LOGIN_FAILED");
                    break;
                case MercuryErrorCode.Unknown:
                    desc = stringMgr.GetString("IDLS_UNKNOWN_ERROR");
                    break;
                case MercuryErrorCode.AccessDenied:
                    desc = stringMgr.GetString("IDLS_ACCESS_DENIED");
                    break;
                case MercuryErrorCode.DatabaseError:
                    desc = stringMgr.GetString("IDLS_DATABASE_ERROR");
                    break;
                case MercuryErrorCode.FileNotFound:
                    desc = stringMgr.GetString("IDLS_FILE_NOT_FOUND");
                    break;
                case MercuryErrorCode.MissingConfigurationSetting:
                    desc = stringMgr.GetString("IDLS_MISSING_CONFIGURATION_SETTING");
                    break;
                case MercuryErrorCode.CustomerIDInUse:
                    desc = stringMgr.GetString("IDLS_CUST_ID_IN_USE");
                    break;
                case MercuryErrorCode.OrderAlreadyAddedToRoute:
                    desc = stringMgr.GetString("IDLS_OrderAlreadyAddedToRoute");
                    break;
                // Any code not matched above, including an int that is not a defined
                // MercuryErrorCode, yields an empty string rather than throwing.
                default:
                    desc = "";
                    break;
            }

            return desc;

        }

        /// <summary>
        /// Casts to int so both overloads share one lookup.
        /// </summary>
        public static string GetErrorDescription(MercuryErrorCode errorCode)
        {
            return GetErrorDescription((int)errorCode);
        }
	}
}
