/*
 * Typed DataSet with a single CONFIG_SETTING table of group ID, name and value columns. The
 * constructor builds the table and keeps it in a field, so the property returns it without a
 * lookup by name. The table's overrides make each row it creates a CONFIG_SETTINGRow with typed
 * NAME and SETTING_VALUE access.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Typed DataSet holding the CONFIG_SETTING rows of one configuration group, as the
	/// ConfigSettingLoad procedure returns them.
	/// </summary>
	[Serializable]
	public class ConfigDataSet : DataSet
	{
		private CONFIG_SETTINGDataTable _tableCONFIG_SETTING;

		public ConfigDataSet()
		{
			_tableCONFIG_SETTING = new CONFIG_SETTINGDataTable();
			Tables.Add(_tableCONFIG_SETTING);
		}

		public CONFIG_SETTINGDataTable CONFIG_SETTING
		{
			get { return _tableCONFIG_SETTING; }
		}

		public override DataSet Clone()
		{
			ConfigDataSet cln = (ConfigDataSet)base.Clone();
			// The clone must point at its own table, not at this set's, so the field is taken
			// again from the clone by name; the cast holds because CreateInstance builds copies of
			// the typed table class.
			cln._tableCONFIG_SETTING = (CONFIG_SETTINGDataTable)cln.Tables["CONFIG_SETTING"];
			return cln;
		}

		public class CONFIG_SETTINGDataTable : DataTable
		{
			public CONFIG_SETTINGDataTable() : base("CONFIG_SETTING")
			{
				Columns.Add("CONFIG_GROUP_ID", typeof(int));
				Columns.Add("NAME", typeof(string));
				Columns.Add("SETTING_VALUE", typeof(string));
			}

			protected override DataTable CreateInstance()
			{
				return new CONFIG_SETTINGDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(CONFIG_SETTINGRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new CONFIG_SETTINGRow(builder);
			}
		}

		public class CONFIG_SETTINGRow : DataRow
		{
			internal CONFIG_SETTINGRow(DataRowBuilder rb) : base(rb)
			{
			}

			public string NAME
			{
				// The string cast throws InvalidCastException when the cell holds DBNull.
				get { return (string)this["NAME"]; }
				set { this["NAME"] = value; }
			}

			public string SETTING_VALUE
			{
				get { return (string)this["SETTING_VALUE"]; }
				set { this["SETTING_VALUE"] = value; }
			}
		}
	}
}
