using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Holds the StateDT table that the GetStates procedure returns.
	/// </summary>
	[Serializable]
	public class StatesDataSet : DataSet
	{
		public StatesDataSet()
		{
			DataTable table = Tables.Add("StateDT");
			table.Columns.Add("STATE_CODE", typeof(string));
			table.Columns.Add("STATE_NAME", typeof(string));
			table.Columns.Add("COUNTRY_CODE", typeof(string));
		}
	}
}
