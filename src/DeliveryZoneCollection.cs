using System;
using System.Data;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Specialized collection for storing delivery zones
	/// </summary>
	public class DeliveryZoneCollection : MercuryCollectionBase
	{
		/// <summary>
		/// The parameterless constructor queries the database immediately; pass false to build an
		/// empty collection for filtering.
		/// </summary>
		internal DeliveryZoneCollection() : base()
		{
			Load();
		}		
		
		internal DeliveryZoneCollection(bool doLoad) : base()
		{
			if (doLoad) 
            { 
                Load(); 
            }
		}
		
		#region Public Properties
		/// <summary>
		/// Adds a delivery zone to the collection
		/// </summary>
		/// <param name="deliveryZone"></param>
		public void Add(DeliveryZone deliveryZone)
		{
			List.Add(deliveryZone);
		}

        public void Remove(DeliveryZone value)
		{
			List.Remove(value);
		}

        public int IndexOf(DeliveryZone value)
        {
            return (List.IndexOf(value));
        }

		public DeliveryZone this[int index] 
		{
			get { return (DeliveryZone)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Return the default zone id for wire outs
		/// </summary>
		public DeliveryZone DefaultWireOutZone
		{
			get 
			{
				//default wire out id is 2
				return FindByID((int)GeneralInfo.DELIVERY_ZONE_WIRE_OUT);
			}
		}
	
		/// <summary>
		/// Return the default zone id for pickups
		/// </summary>
		public DeliveryZone DefaultPickupZone
		{
			get 
			{
				//default zone for pickup is 3
				return FindByID(3);
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Load the collection from stored procedure
		/// </summary>
		private void Load()
		{
			Log.Write(LogLevel.Debug, "Loading delivery zones");
			CommonDataAccess das = new CommonDataAccess();
			DataTable dt = das.DeliveryZoneLoad();

			DeliveryZone deliveryZone;
			foreach (DataRow dr in dt.Rows)
			{
				deliveryZone = new DeliveryZone();
				// Every loaded zone is marked active; the zone load query does not supply that
				// flag.
				deliveryZone.IsActive = true;
				deliveryZone.ID = Convert.ToInt32(dr["ID"]);
				deliveryZone.Name = dr["NAME"].ToString();
				deliveryZone.ZoneTypeID = Convert.ToInt32(dr["DELIVERY_ZONE_TYP_ID"]);
				deliveryZone.ZoneTypeDescription = dr["DELIVERY_ZONE_TYP_DESCRIPTION"].ToString();
				// Any nonzero LOCAL_IND means local. A null LOCAL_IND fails the conversion and
				// aborts the whole load.
				deliveryZone.IsLocal = (Convert.ToInt16(dr["LOCAL_IND"]) == 0 ? false : true);
				if (dr["DELIVERY_CHARGE"] != System.DBNull.Value) deliveryZone.DeliveryCharge = Convert.ToDecimal(dr["DELIVERY_CHARGE"]);
				if (dr["DELIVERY_TYP_ID"] != System.DBNull.Value) deliveryZone.DeliveryTypeID = Convert.ToInt32(dr["DELIVERY_TYP_ID"]);
				if (dr["CODE"] != System.DBNull.Value) deliveryZone.Code = dr["CODE"].ToString();
				if (dr["TAX_CODE_ID"] != System.DBNull.Value) deliveryZone.TaxCodeID = Convert.ToInt32(dr["TAX_CODE_ID"]);
				if (dr["POSTAL_CODE"] != System.DBNull.Value) deliveryZone.PostalCode = dr["POSTAL_CODE"].ToString();

				if (GeneralInfo.Instance.TaxCodes != null)
				{
					// A tax code ID of 0 is skipped; a null column leaves -1, and the lookup is
					// still attempted for it.
					if (deliveryZone.TaxCodeID != 0) deliveryZone.TaxCode = GeneralInfo.Instance.TaxCodes.FindByID(deliveryZone.TaxCodeID);
				}

				Add(deliveryZone);
			}
		}

		/// <summary>
		/// Find delivery zone with specified id
		/// </summary>
		/// <returns></returns>
		public DeliveryZone FindByID(int id)
		{
			DeliveryZone rc = null;
			// Linear scan returning the first match, so with duplicate IDs the earliest loaded
			// zone wins. Not found returns null.
			foreach (DeliveryZone deliveryZone in this)
			{
				if (deliveryZone.ID == id) 
				{
					rc = deliveryZone;
					break;
				}
			}
			if (rc == null)
			{
				Log.Write(LogLevel.Debug, "Delivery zone " + id + " is NOT found in delivery zone list");
			}
			return rc;
		}

		/// <summary>
		/// Return a collection of deliveryzones filtered by specified zone type
		/// </summary>
		public DeliveryZoneCollection GetByZoneType(LocalOrWireout zoneType)
		{
			DeliveryZoneCollection rc =null;
			if (zoneType == LocalOrWireout.LOCAL || zoneType == LocalOrWireout.WIREOUT)
			{
				bool local = (zoneType == LocalOrWireout.LOCAL ? true : false);
				rc = new DeliveryZoneCollection(false);
				foreach (DeliveryZone deliveryZone in this) 
				{ 
					if (deliveryZone.IsLocal == local)
						rc.Add(deliveryZone);
				}
			}
			else
			{
				// Any other zone type returns this same instance, not a copy, so changes to the
				// result change this collection.
				rc = this;
			}
			return rc;

		}
		#endregion
	}
}
