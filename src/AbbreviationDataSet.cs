using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Holds the AbbreviationDT table that the GetAbbrevDetail procedure returns.
	/// </summary>
	[Serializable]
	public class AbbreviationDataSet : DataSet
	{
		public AbbreviationDataSet()
		{
			DataTable table = Tables.Add("AbbreviationDT");
			table.Columns.Add("ABBREV", typeof(string));
			table.Columns.Add("NAME", typeof(string));
			table.Columns.Add("COUNTRY_CODE", typeof(string));
		}
	}
}
