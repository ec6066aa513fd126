/*
 * A TaxCode carries only its ID. TaxCodeCollection loads every row of CommonDataAccess.TaxDataLoad
 * when it is constructed. FindByID scans the list in order, returns the first match, and returns
 * null after logging when no code has that ID.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// One tax code that delivery zones and products refer to by ID.
	/// </summary>
	public class TaxCode : MercuryComponentBase
	{
		private int _id;

		public TaxCode()
		{
		}

		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}
	}

	public class TaxCodeCollection : MercuryCollectionBase
	{
		public TaxCodeCollection()
		{
			this.Load();
		}

		public void Add(TaxCode taxCode)
		{
			this.List.Add(taxCode);
		}

		public TaxCode this[int index]
		{
			get { return (TaxCode)this.List[index]; }
			set { this.List[index] = value; }
		}

		private void Load()
		{
			Log.Write(LogLevel.Debug, "Loading tax code collection");
			CommonDataAccess da = new CommonDataAccess();
			DataTable dt = da.TaxDataLoad();
			foreach (DataRow row in dt.Rows)
			{
				TaxCode taxCode = new TaxCode();
				// A DBNull ID makes Convert.ToInt32 throw, which aborts the constructor.
				taxCode.ID = Convert.ToInt32(row["ID"]);
				this.Add(taxCode);
			}
		}

		public TaxCode FindByID(int id)
		{
			TaxCode taxCode = null;
			// When IDs repeat, the earliest loaded code is the one returned.
			foreach (TaxCode thisTaxCode in this)
			{
				if (thisTaxCode.ID == id)
				{
					taxCode = thisTaxCode;
					break;
				}
			}
			if (taxCode == null)
				Log.Write(LogLevel.Debug, "Tax code " + id + " is NOT found in tax code list");
			return taxCode;
		}
	}
}
