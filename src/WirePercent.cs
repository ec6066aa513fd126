/*
 * Holds percentage tiers, each tied to a wire service and an upper-bound amount. The collection
 * starts empty and is filled only by an explicit Load or by Add. FindByAmount returns the first
 * tier in list order whose BaseAmount is at least the amount, optionally limited to one service.
 * WireServiceCollection.Load calls FindAllByWireServiceID to give each service its own subset.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	public class WirePercent : MercuryComponentBase
	{				
		private int _ID;
		private int _wireServiceID;
		/// <summary>
		/// Upper bound of the tier: FindByAmount matches an amount at or below this value.
		/// </summary>
		private decimal _baseAmount;
		private decimal _senderPercent;
		private decimal _wireServicePercent;
		
		public WirePercent()
		{			
		}

		#region Public Properties
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		public int WireServiceID
		{
			get { return _wireServiceID; }
			set { _wireServiceID = value; }
		}

		public decimal BaseAmount
		{
			get { return _baseAmount; }
			set { _baseAmount = value; }
		}

		public decimal  SenderPercent
		{
			get { return _senderPercent; }
			set { _senderPercent = value; }
		}

		public decimal  WireServicePercent
		{
			get { return _wireServicePercent; }
			set { _wireServicePercent = value; }
		}

		public WireService WireService
		{
			get { return GeneralInfo.Instance.WireServices.FindByID(_wireServiceID); }		
		}
		#endregion
	}

	public class WirePercentCollection : MercuryCollectionBase
	{
		/// <summary>
		/// Reads nothing; call Load to fill it from the data layer, or Add items directly as
		/// FindAllByWireServiceID does.
		/// </summary>
		public WirePercentCollection()
		{
		}
		
		public void Add(WirePercent wirePercent)
		{
			this.List.Add(wirePercent);
		}
		
		public void Remove(WirePercent value)
		{
			this.List.Remove(value);
		}
		
		public int IndexOf(WirePercent value)
		{
			return this.List.IndexOf(value);
		}
		
		public WirePercent this[int index]
		{
			get { return (WirePercent)this.List[index]; }
			set { this.List[index] = value; }
		}

		/// <summary>
		/// Appends rather than replaces, so calling it twice duplicates every row. A DBNull in any
		/// column makes Convert throw partway through, leaving the rows added so far in place.
		/// </summary>
		public void Load()
		{
			Log.Write(LogLevel.Debug, "Loading wire percent collection");
            CommonDataAccess da = new CommonDataAccess();
            DataTable dt = da.WirePercentLoad();
			foreach (DataRow row in dt.Rows)
			{
                WirePercent wirePercent = new WirePercent();
				wirePercent.ID = Convert.ToInt32(row["ID"]);
				wirePercent.WireServiceID = Convert.ToInt32(row["WIRE_SERVICE_ID"]);
				wirePercent.BaseAmount = Convert.ToDecimal(row["BASE_AMT"]);
				wirePercent.SenderPercent = Convert.ToDecimal(row["SENDER_PERCENT"]);
				wirePercent.WireServicePercent = Convert.ToDecimal(row["WIRE_SERVICE_PERCENT"]);
				this.Add(wirePercent);
			}
		}

		public WirePercent FindByAmount(decimal amount)
		{
			// Passing 0 turns off the service filter, so the first tier of any service that covers
			// the amount wins.
			return this.FindByAmount(amount, 0);
		}

		/// <summary>
		/// The match depends on list order, not on the smallest bound. For example, with tiers of
		/// 100 then 50 in that order, an amount of 40 matches the 100 tier. Any wireServiceID below
		/// 1 means no filter. The method logs and returns null when the amount exceeds every bound
		/// it checks.
		/// </summary>
		public WirePercent FindByAmount(decimal amount, int wireServiceID)
        {
			WirePercent wirePercent = null;
			foreach (WirePercent thisWirePercent in this)
			{
				if(wireServiceID < 1 || thisWirePercent.WireServiceID == wireServiceID)
				{
					if(amount <= thisWirePercent.BaseAmount)
					{
						wirePercent = thisWirePercent;
						break;
					}
				}
			}
			if(wirePercent == null)
			{
				Log.Write(LogLevel.Debug, "Wire percent NOT found by amount " + amount + " and wireServiceID " + wireServiceID);
			}
			return wirePercent;
		}
		
		public WirePercent FindByID(int id)
		{
			WirePercent wirePercent = null;
			foreach (WirePercent thisWirePercent in this)
			{
				if (thisWirePercent.ID == id)
				{
					wirePercent = thisWirePercent;
					break;
				}
			}
			if(wirePercent == null)
			{
				Log.Write(LogLevel.Debug, "Wire percent " + id + " is NOT found in wire percent list");
			}
			return wirePercent;
		}
		
		/// <summary>
		/// Returns null, not an empty collection, when no tier has the ID, so callers must check
		/// for null. The matches are the same objects held by this list, not copies made here.
		/// </summary>
		public WirePercentCollection FindAllByWireServiceID(int wireServiceID)
		{
			Log.Write(LogLevel.Debug, "Finding wirePercents associated with wireServiceID " + wireServiceID);
			WirePercentCollection wirePercents = null;
			foreach (WirePercent wirePercent in this)
			{
				if (wirePercent.WireServiceID == wireServiceID)
				{
					if(wirePercents == null)
						wirePercents = new WirePercentCollection();
					wirePercents.Add(wirePercent);
				}
			}
			
			return wirePercents;
		}
	}
}
