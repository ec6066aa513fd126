using System;
using System.Xml;

namespace CALBETEC.Mercury.Common
{
    public class MercuryErrorXML
    {
        /// <summary>
        /// This method will format the error message according to the Mercury XML error Schema
        /// </summary>
        /// <param name="errorMsg">Error message text</param>
        public static string FormatMercuryXMLError(string errorMsg, int errorCode)
        {
            // HRESULT is always written as this fixed value; only ERROR_CODE carries the caller's
            // code.
            const int E_FAIL = 1;

            string mercuryXML = String.Empty;

            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                XmlElement errorElement = xmlDocument.CreateElement("error", "x-schema:errorschema");

                // The element is in the error schema's namespace, so the xmlns attribute that
                // declares it agrees with the element and the record serializes as is.
                XmlAttribute attr = xmlDocument.CreateAttribute("xmlns");
                attr.Value = "x-schema:errorschema";
                errorElement.Attributes.Append(attr);

                attr = xmlDocument.CreateAttribute("HRESULT");
                attr.Value = E_FAIL.ToString();
                errorElement.Attributes.Append(attr);

                attr = xmlDocument.CreateAttribute("MSG");
                attr.Value = errorMsg;
                errorElement.Attributes.Append(attr);

                attr = xmlDocument.CreateAttribute("ERROR_CODE");
                attr.Value = errorCode.ToString();
                errorElement.Attributes.Append(attr);

                xmlDocument.AppendChild(errorElement);
                // XmlDocument escapes quotes and angle brackets in MSG here, so any message text
                // yields well formed XML.
                mercuryXML = xmlDocument.OuterXml;
                xmlDocument = null;
            }
            catch (Exception ex)
            {
                // The fallback is built by string formatting, so the caller's message is escaped
                // here and the caller's code is kept.
                mercuryXML = String.Format("<error xmlns=\"x-schema:errorschema\" HRESULT=\"{0}\" MSG=\"{1}\" ERROR_CODE=\"{2}\"/>", E_FAIL, System.Security.SecurityElement.Escape(errorMsg), errorCode);
            }

            return mercuryXML;
        }
    }
}
