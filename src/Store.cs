/*
 * A Store holds its own ID and a wire service ID, and it looks up the WireService object from
 * GeneralInfo.Instance each time that property is read. StoreCollection fills itself from
 * CommonDataAccess.StoreDataLoad as soon as it is constructed, one Store per row. FindByID scans
 * the collection in order and returns the first store with the matching ID, or null after writing
 * a debug entry.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// One shop of the business. Its WireService is resolved from GeneralInfo on every read.
	/// </summary>
	public class Store : MercuryComponentBase
	{
		private int _id;
		private int _wireServiceID;

		public Store()
		{
		}

		#region Public Properties
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public int WireServiceID
		{
			get { return _wireServiceID; }
			set { _wireServiceID = value; }
		}

		public WireService WireService
		{
			// Because the lookup runs on every read, a change to WireServiceID takes effect on the
			// next read without any reload.
			get { return GeneralInfo.Instance.WireServices.FindByID(_wireServiceID); }
		}
		#endregion
	}

	public class StoreCollection : MercuryCollectionBase
	{
		public StoreCollection()
		{
			this.Load();
		}

		public void Add(Store store)
		{
			this.List.Add(store);
		}

		public Store this[int index]
		{
			get { return (Store)this.List[index]; }
			set { this.List[index] = value; }
		}

		private void Load()
		{
			Log.Write(LogLevel.Debug, "Loading store collection");
			CommonDataAccess da = new CommonDataAccess();
			DataTable dt = da.StoreDataLoad();
			foreach (DataRow row in dt.Rows)
			{
				Store store = new Store();
				// Convert.ToInt32 throws InvalidCastException when the column is DBNull, which
				// stops the load.
				store.ID = Convert.ToInt32(row["ID"]);
				store.WireServiceID = Convert.ToInt32(row["WIRE_SERVICE_ID"]);
				this.Add(store);
			}
		}

		public Store FindByID(int id)
		{
			Store store = null;
			// This is a linear scan; when two stores share an ID, the one loaded first is
			// returned.
			foreach (Store thisStore in this)
			{
				if (thisStore.ID == id)
				{
					store = thisStore;
					break;
				}
			}
			if (store == null)
				Log.Write(LogLevel.Debug, "Store " + id + " is NOT found in store list");
			return store;
		}
	}
}
