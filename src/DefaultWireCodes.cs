/*
 * Reads four default wire code strings once, at construction, from the first row of the first
 * table that the AOPGetDefaultWireCodes stored procedure returns on the store database, and
 * exposes them as settable properties. If loading fails, the error is only logged and the object
 * is still built, with every property left null.
 */
using System;
using System.Data;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	public class DefaultWireCodes : MercuryComponentBase
	{
		#region Private Members
		private string _defaultFAH;
		private string _defaultFOL;
		private string _defaultWebOrder;
		private string _defaultEFlorist;
		#endregion

		public DefaultWireCodes()
		{

			Load();

		}

		#region Public Props

		public string DefaultFAH
		{
			get {return _defaultFAH;}
			set {_defaultFAH = value;}
		}
		public string DefaultFOL
		{
			get {return _defaultFOL;}
			set {_defaultFOL = value;}
		}
		public string DefaultWebOrder
		{
			get {return _defaultWebOrder;}
			set {_defaultWebOrder = value;}
		}
		public string DefaultEFlorist
		{
			get {return _defaultEFlorist;}
			set {_defaultEFlorist = value;}
		}
		#endregion

		#region Private
		private void Load()
		{
			try
			{
				DataSet ds = DataAccess.ExecuteDataset(CALBETEC.Mercury.Common.Data.Database.Store, CommandType.StoredProcedure,"AOPGetDefaultWireCodes");
				
				DataTable dt = ds.Tables[0];
				// ToString turns a DBNull column into an empty string, while an empty result set
				// throws here and falls into the catch below.
				_defaultFAH = dt.Rows[0]["DEFAULT_FAH_CODE"].ToString();
				_defaultFOL = dt.Rows[0]["DEFAULT_FOL_CODE"].ToString();
				_defaultWebOrder = dt.Rows[0]["DEFAULT_WEBORDER_CODE"].ToString();
				_defaultEFlorist = dt.Rows[0]["DEFAULT_EFLORIST_CODE"].ToString();
				
			}
			catch(Exception ex)
			{
				Log.Write(LogLevel.Error, "Error loading default wire codes: " + ex.Message);
			}
		}
		#endregion

	}
}
