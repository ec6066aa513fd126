using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// The system product codes, read once at construction.
	/// </summary>
	public class SysProducts : MercuryComponentBase
	{
		private DataTable _products;

		public SysProducts()
		{
			Load();
		}

		private void Load()
		{
			Log.Write(LogLevel.Debug, "Loading system product codes");
			CommonDataAccess da = new CommonDataAccess();
			_products = da.SysProductLoad();
			Log.Write(LogLevel.Debug, "Loaded {0} system product codes", _products.Rows.Count);
		}
	}
}
