/*
 * Holds wire service rows and a collection that loads itself in its constructor and attaches to
 * each service the percentage tiers carrying its ID. Lookups by abbreviation and by ID scan in
 * load order, log and return null when nothing matches. FindByStoreID does not search this list;
 * it returns the WireService of a store found through GeneralInfo.Instance.Stores.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	public class WireService : MercuryComponentBase 
	{				
		private int _ID;
		private string _name = string.Empty;
		private string _abbreviation = string.Empty;
		/// <summary>
		/// Stays 0 when the column is DBNull, because Load skips the assignment.
		/// </summary>
		private decimal _exchangeRate;
		private decimal _chartMultiplier;
		/// <summary>
		/// Null for a service with no tiers, since FindAllByWireServiceID returns null rather than
		/// an empty collection.
		/// </summary>
		private WirePercentCollection _wirePercentCollection;

		public WireService()
		{
		}

		#region Public Properties
		public int ID
		{
			get {return _ID;}
			set {_ID = value;}
		}
		
		public string Name
		{
			get {return _name;}
			set {_name = value;}
		}
		
		public string Abbreviation
		{
			get {return _abbreviation;}
			set {_abbreviation = value;}
		}

		public decimal ExchangeRate
		{
			get {return _exchangeRate;}
			set {_exchangeRate = value;}
		}

		public decimal ChartMultiplier
		{
			get {return _chartMultiplier;}
			set {_chartMultiplier = value;}
		}

		public WirePercentCollection WirePercentCollection
		{
			get {return _wirePercentCollection;}
			set {_wirePercentCollection = value;}
		}
		#endregion
	}

	public class WireServiceCollection : MercuryCollectionBase
	{
		/// <summary>
		/// Each construction runs two queries: one for the services and one for all percentage
		/// tiers.
		/// </summary>
		public WireServiceCollection()
		{
			this.Load();
		}
		
		public void Add(WireService wireService)
		{
			this.List.Add(wireService);
		}
		
		public void Remove(WireService value)
		{
			this.List.Remove(value);
		}
		
		public int IndexOf(WireService value)
		{
			return this.List.IndexOf(value);
		}
		
		public WireService this[int index]
		{
			get { return (WireService)this.List[index]; }
			set { this.List[index] = value; }
		}
		
		private void Load()
		{
			CommonDataAccess da = new CommonDataAccess();			
			DataTable dt = da.WireServiceLoad();
			
			// All tiers are loaded once and then split by service ID inside the loop, so there is
			// no query per service.
			WirePercentCollection wirePercentCollection = new WirePercentCollection();
			wirePercentCollection.Load();

			foreach (DataRow row in dt.Rows)
			{
				WireService wireService = new WireService();
				wireService.ID = Convert.ToInt32(row["ID"]);
				wireService.Name = row["NAME"].ToString();
				wireService.Abbreviation = row["ABBR"].ToString();
				// Checked against DBNull because Convert.ToDecimal would throw on it; a null
				// column leaves the default 0.
				if(row["WIRE_EXCHANGE_RATE"] != DBNull.Value)
				{
					wireService.ExchangeRate = Convert.ToDecimal(row["WIRE_EXCHANGE_RATE"]);
				}

				if(row["CHART_MULTIPLIER"] != DBNull.Value)
				{
					wireService.ChartMultiplier = Convert.ToDecimal(row["CHART_MULTIPLIER"]);
				}

				wireService.WirePercentCollection = wirePercentCollection.FindAllByWireServiceID(wireService.ID);
				this.Add(wireService);
			}			
		}
		
		/// <summary>
		/// Matching ignores case by upper-casing both sides; a null argument throws
		/// NullReferenceException. If two services share an abbreviation, the first one loaded
		/// wins.
		/// </summary>
		public WireService FindByCode(string abbreviation)
		{
			WireService wireService = null;
			foreach (WireService thisWireService in this)
			{
				if (thisWireService.Abbreviation.ToUpper() == abbreviation.ToUpper())
				{
					wireService = thisWireService;
					break;
				}
			}
			if(wireService == null)
				Log.Write(LogLevel.Debug, "Wire Service " + abbreviation + " is NOT found in wire service list");
			return wireService;
		}
		
		/// <summary>
		/// If IDs repeat, the first one in load order wins; a miss is logged and returns null.
		/// </summary>
		public WireService FindByID(int id)
		{
			WireService wireService = null;
			foreach (WireService thisWireService in this)
			{
				if (thisWireService.ID == id)
				{
					wireService = thisWireService;
					break;
				}
			}
			if(wireService == null)
				Log.Write(LogLevel.Debug, "Wire Service " + id + " is NOT found in wire service list");
			return wireService;
		}

		/// <summary>
		/// Returns the Wire Service associated with the default wire service code.
		/// </summary>
		/// <param name="storeID">Originating store ID</param>
		/// <returns>WireService object that contains services such as CALBETEC</returns>
		public WireService FindByStoreID(int storeID)
		{
			// Returns null when the store lookup gives null. When the store is found but has no
			// service, the method logs this and returns that null.
			WireService wireService = null;
			Store thisStore = GeneralInfo.Instance.Stores.FindByID(storeID);
			if(thisStore != null)
			{
			    if (thisStore.WireService == null) 
			    {
			        Log.Write(LogLevel.Debug, "WireService is null for store " + thisStore.ID);
			    }
			    wireService = thisStore.WireService;
			}
			return wireService;
		}
	}
}
