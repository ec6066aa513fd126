using System;
using System.Xml.Serialization;
using System.Web;
using System.Xml;
using System.Text;
using System.IO;
using CALBETEC.Mercury.Common;
using System.Web.Services.Protocols;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Serializable details of a MercuryException for SOAP faults.
	/// </summary>
	[Serializable]
	public class MercurySoapExceptionDetails
	{
		#region fields

		/// <summary>
        /// Error code for the current exception.
		/// </summary>
		[XmlAttribute("error-code")]
		public int ErrorCode;

		/// <summary>
        /// Description of the error condition.
		/// </summary>
		[XmlElement("errorMessage")]
		public string ErrorMessage;

		#endregion

		/* constructors */

        /// <summary>
        /// Basic constructor.
        /// </summary>
		public MercurySoapExceptionDetails()
		{
		}

        /// <summary>
        /// Constructor overload that accepts a <see cref="MercuryException"/> and initializes
        /// the object accordingly.
        /// </summary>
        /// <param name="mercException"><see cref="MercuryException"/> object to be transformed into
        /// a custom SoapException object.</param>
        public MercurySoapExceptionDetails(MercuryException mercException)
        {
            // A null exception leaves ErrorCode 0 and ErrorMessage null.
            if (mercException != null)
            {
                ErrorCode = mercException.ErrorID;
                ErrorMessage = mercException.Message;
            }
        }
	}

	/// <summary>
	/// Summary description for MercurySoapException
	/// </summary>
	[Serializable]
	public class MercurySoapException : System.Web.Services.Protocols.SoapException
	{
		/// <summary>
		/// Field used to hold the MercuryException specific to this exception.
		/// </summary>
		private MercuryException _mercException;

		/// <summary>
		/// Holds the request URL, reported as the fault actor.
		/// </summary>
		private string _actor;

		private string _message;
		
		/// <summary>
		///  Overrgrid constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="context"></param>
		/// <param name="inner"></param>
		public MercurySoapException(string message, HttpContext context, Exception inner): base(message, SoapException.ClientFaultCode, inner)
		{
			// ErrorID is 0 here; the cause is carried as the inner exception.
			_mercException = new MercuryException(message, inner);

			//Set the actor for this object 
			_actor = context.Request.Url.AbsoluteUri;

			_message = message;

			// ThrowSoapFault always throws, so this constructor never completes and callers
			// receive a plain SoapException.
			ThrowSoapFault();

		}

		/// <summary>
        ///  Overrgrid constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="context"></param>
		public MercurySoapException(string message, HttpContext context): base(message, SoapException.ClientFaultCode)
		{
			_mercException = new MercuryException(message);

			//Set the message for this object
			_message = message;

			//Set the actor for this object
			_actor = context.Request.Url.AbsoluteUri;

			ThrowSoapFault();
		}

		/// <summary>
		/// Overrgrid constructore
		/// </summary>
		/// <param name="message"></param>
		/// <param name="context"></param>
		/// <param name="inner"></param>
		public MercurySoapException(string message, HttpContext context, MercuryException inner): base(message, SoapException.ClientFaultCode)
		{
			// The given exception's ErrorID and message go into the fault detail; a null one gives
			// code 0 and no message.
			_mercException = inner;

			//Set the message for this object
			_message = message;

			//Set the actor for this object 
			_actor = context.Request.Url.AbsoluteUri;

			ThrowSoapFault();
		}

        private void ThrowSoapFault()
        {
            /* we need to transform our MercuryException into XML as follows:
             * <detail>
             *  <exceptionDetails error-code="{ID}">
             *   <errorMessage><![CDATA[{ERROR_MSG}]]></errorMessage>
             *  </exceptionDetails>
             * </detail>
             */

            // put MercuryException object into a serializable exception
            MercurySoapExceptionDetails soapException = new MercurySoapExceptionDetails(_mercException);

            // serialize the exception object to XML
            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(soapException.GetType());
            MemoryStream ms = new MemoryStream();
            // The UTF-16 writer writes a byte order mark first, which is removed after decoding.
            StreamWriter sw = new StreamWriter(ms, new UnicodeEncoding());
            serializer.Serialize(sw, soapException);
            sw.Flush();

            // pull the XML from the stream, and trim off the unicode byte order mark
            string xmlDetail = System.Text.Encoding.Unicode.GetString(ms.ToArray());
            sw.Close();
            ms.Close();
            // The mark decodes to one leading character; LoadXml would reject it.
            xmlDetail = xmlDetail.Substring(1);

            // load the serialized exception into an XML document
            XmlDocument xmlDetailDoc = new XmlDocument();
            xmlDetailDoc.LoadXml(xmlDetail);
            // The wrapper uses the SOAP detail element name and namespace, so clients find it as
            // the fault detail.
            XmlNode detailNode = xmlDetailDoc.CreateNode(XmlNodeType.Element,
                SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            // The serialized root is moved under the detail node, leaving the document with no
            // element for a moment.
            detailNode.AppendChild(xmlDetailDoc.DocumentElement.SelectSingleNode("."));
            // The detail node becomes the new root and is passed as the fault detail; Code is the
            // client fault code set in the base constructor.
            xmlDetailDoc.AppendChild(detailNode);

            // throw the SoapException
            throw new SoapException(_message, Code, _actor, xmlDetailDoc.DocumentElement.SelectSingleNode("."));
        }
	}
}
