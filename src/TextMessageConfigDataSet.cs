using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Holds the TextMessageConfigDT table that the GetTextConfig procedure returns.
	/// </summary>
	[Serializable]
	public class TextMessageConfigDataSet : DataSet
	{
		public TextMessageConfigDataSet()
		{
			DataTable table = Tables.Add("TextMessageConfigDT");
			table.Columns.Add("STORE_ID", typeof(int));
			table.Columns.Add("SERVICE_URL", typeof(string));
			table.Columns.Add("ACCOUNT_NAME", typeof(string));
			table.Columns.Add("FROM_NUMBER", typeof(string));
		}
	}
}
