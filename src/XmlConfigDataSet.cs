using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// The settings of one section of an XML configuration file: one table of name and value pairs.
	/// </summary>
	[Serializable]
	public class XmlConfigDataSet : DataSet
	{
		public XmlConfigDataSet()
		{
			DataTable settings = Tables.Add("setting");
			settings.Columns.Add("name", typeof(string));
			settings.Columns.Add("value", typeof(string));
		}
	}
}
