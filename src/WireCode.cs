/*
 * Holds wire code rows and a collection that loads every row from the data layer as soon as it is
 * constructed. Each WireCode keeps only a store ID and a wire service ID. Its Store and
 * WireService properties resolve those IDs on each read through the shared GeneralInfo.Instance
 * lists, so their results follow the current state of those lists.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	public class WireCode : MercuryComponentBase
	{
		private int _id;
		private int _storeID;
        /// <summary>
        /// Starts as an empty string, so an object never filled from a row returns "" rather than
        /// null; the setter still accepts null.
        /// </summary>
        private string _memberNumber = string.Empty;
		private string _memberSuffix = string.Empty;
		/// <summary>
		/// Kept as a plain int read from an indicator column; nothing here limits it to 0 or 1.
		/// </summary>
		private int _outgoingPrimaryInd;
		private int _incomingPrimaryInd;
		private int _wireServiceID;
		private int _mainCodeInd;
		
		public WireCode()
		{
			
		}
		#region Public Properties
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public int StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }
 
        public string MemberNumber
        {
            get { return _memberNumber; }
            set { _memberNumber = value; }
        }

		public string MemberSuffix
		{
            get { return _memberSuffix; }
            set { _memberSuffix = value; }
		}

		public int OutgoingPrimaryInd
		{
			get { return _outgoingPrimaryInd; }
			set { _outgoingPrimaryInd = value; }
		}

		public int IncomingPrimaryInd
		{
			get { return _incomingPrimaryInd; }
			set { _incomingPrimaryInd = value; }
		}

		public int WireServiceID
		{
			get { return _wireServiceID; }
			set { _wireServiceID = value; }
		}

		public int MainCodeInd
		{
			get { return _mainCodeInd; }
			set { _mainCodeInd = value; }
		}

		/// <summary>
		/// Not cached: each read looks up _storeID in GeneralInfo.Instance.Stores, so it reflects
		/// that list at the moment of the read.
		/// </summary>
		public Store Store
		{
			get { return GeneralInfo.Instance.Stores.FindByID(_storeID); }		
		}
		
		/// <summary>
		/// Each read runs WireServiceCollection.FindByID, a linear scan that logs and returns null
		/// when no service has _wireServiceID.
		/// </summary>
		public WireService WireService
		{
			get { return GeneralInfo.Instance.WireServices.FindByID(_wireServiceID); }		
		}
		#endregion
	}

	public class WireCodeCollection : MercuryCollectionBase
	{
		/// <summary>
		/// Loads in the constructor, so every new instance queries the data layer and there is no
		/// way to build an empty one.
		/// </summary>
		public WireCodeCollection()
		{
			this.Load();
		}
		public void Add(WireCode wireCode)
		{
			this.List.Add(wireCode);
		}
		public void Remove(WireCode value)
		{
			this.List.Remove(value);
		}
		public int IndexOf(WireCode value)
		{
			return this.List.IndexOf(value);
		}
		public WireCode this[int index]
		{
			get { return (WireCode)this.List[index]; }
			set { this.List[index] = value; }
		}

		/// <summary>
		/// A DBNull in any integer column makes Convert.ToInt32 throw, which aborts both the load
		/// and the constructor. A DBNull in the string columns becomes "" through ToString. Items
		/// keep the row order of the table.
		/// </summary>
		private void Load()
		{
			Log.Write(LogLevel.Debug, "Loading wire code collection");
			CommonDataAccess da = new CommonDataAccess();			
			DataTable dt = da.WireCodeLoad();
			foreach (DataRow row in dt.Rows)
			{
				WireCode wireCode = new WireCode();
				wireCode.ID = Convert.ToInt32(row["ID"]);
				wireCode.StoreID = Convert.ToInt32(row["STORE_ID"]);
				wireCode.MemberNumber = row["MEMBER_NUMBER"].ToString();
				wireCode.MemberSuffix = row["MEMBER_SUFFIX"].ToString();				
				wireCode.OutgoingPrimaryInd = Convert.ToInt32(row["OUTGOING_PRIMARY_IND"]);
				wireCode.IncomingPrimaryInd = Convert.ToInt32(row["INCOMING_PRIMARY_IND"]);
				wireCode.WireServiceID = Convert.ToInt32(row["WIRE_SERVICE_ID"]);
				wireCode.MainCodeInd = Convert.ToInt32(row["MAIN_CODE_IND"]);
				this.Add(wireCode);
			}			
		}
	}
}
