/*
 * Reads typed values from XML attributes, with optional defaults and lower bounds, and turns
 * DataSets into XML strings. All attribute readers end in one converter that uses
 * Convert.ChangeType, and the bounded variants then check the result with CompareTo. The DataSet
 * methods set every column's ColumnMapping in place before calling GetXml, so the caller's DataSet
 * keeps that mapping afterwards.
 */
using System;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace CALBETEC.Mercury.Common
{
	public static class ClientUtil
	{
		/// <summary>
		/// Returns object so that a missing attribute can give null even when T is a value type; a
		/// present value comes back boxed.
		/// </summary>
		public static object GetAttributeValue<T>(string attributeName,
			XmlAttributeCollection attributes) where T: IComparable
		{
			if (attributes[attributeName] == null)
			{
				return null;
			}

			return GetRequiredAttributeValue<T>(attributeName, attributes);
		}

		public static T GetAttributeValue<T>(string attributeName, T defaultValue,
			XmlAttributeCollection attributes) where T: IComparable
		{
			if (attributes[attributeName] == null)
			{
				return defaultValue;
			}

			return GetRequiredAttributeValue<T>(attributeName, attributes);
		}

		public static T GetAttributeValue<T>(string attributeName, T defaultValue,
			T minValidValue, XmlAttributeCollection attributes) where T: IComparable
		{
			// A missing attribute returns defaultValue without comparing it to minValidValue.
			if (attributes[attributeName] == null)
			{
				return defaultValue;
			}

			return GetRequiredAttributeValue<T>(attributeName, minValidValue, attributes);
		}

		public static T GetRequiredAttributeValue<T>(string attributeName, XmlAttributeCollection attributes)
		{
			string value = (attributes[attributeName] != null) ?
				attributes[attributeName].Value : null;

			if (value == null)
				throw new Exception(string.Format("Required attribute '{0}' not found.", attributeName));

			try
			{
				// Only InvalidCastException is rewrapped; a FormatException (such as "abc" for
				// int) or an OverflowException passes through unchanged.
				return (T) Convert.ChangeType(value, typeof(T));
			}
			catch (InvalidCastException)
			{
				throw new Exception(string.Format("Unable to convert attribute '{0}' value '{1}' to {2}",
					attributeName, value, typeof(T).FullName));
			}
		}

		public static T GetRequiredAttributeValue<T>(string attributeName, T minValidValue,
			XmlAttributeCollection attributes) where T: IComparable
		{
			T attributeValue = GetRequiredAttributeValue<T>(attributeName, attributes);
			// The minimum is inclusive: with minValidValue 5, a value of 5 passes, while 3 gives a
			// negative CompareTo result and throws.
			if (attributeValue.CompareTo(minValidValue) < 0)
				throw new Exception(string.Format("Attribute '{0}' value '{1}' is less than {2}.",
						attributeName, attributeValue, minValidValue));

			return attributeValue;
		}

        public static string ConvertDataSetToXml(DataSet dataSet)
        {
            foreach (DataTable dataTable in dataSet.Tables)
            {
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // Attribute mapping writes each row as one element that holds its column
                    // values as attributes.
                    dataColumn.ColumnMapping = MappingType.Attribute;
                }
            }

            return dataSet.GetXml();
        }

        public static string ConvertDataSetToXmlTree(DataSet dataSet)
        {
            foreach (DataTable dataTable in dataSet.Tables)
            {
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // Element mapping writes each column value as a child element of its row.
                    dataColumn.ColumnMapping = MappingType.Element;
                }
            }

            return dataSet.GetXml();
        }
	}
}
