/*
 * Holds one delivery zone's data as plain settable properties with no logic of its own. Ids start
 * at -1 and strings start empty until a loader assigns them.
 */
using CALBETEC.Mercury.Common;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// A delivery zone with its charge, tax code and local or wire-out type.
	/// </summary>
	public class DeliveryZone : MercuryComponentBase
	{
		int _ID = -1;
		string _name = string.Empty;
		int _zoneTypeID = -1;
		string _zoneTypeDescription = string.Empty;
		decimal _deliveryCharge = 0.0M;
		bool _isActive = false;
		string _code = string.Empty;
		int _taxCodeID = -1;
		int _deliveryTypeID = -1;
		/// <summary>
		/// Stays null until assigned, and setting TaxCodeID does not update it, so the id and this
		/// object can disagree unless whoever fills the zone sets both.
		/// </summary>
		TaxCode _taxCode = null;
		/// <summary>
		/// Defaults to true, so a zone whose local flag is never set counts as local rather than
		/// wire-out.
		/// </summary>
		bool _isLocal = true;
		string _postalCode = string.Empty;

		public DeliveryZone()
		{

		}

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
		public int ZoneTypeID
		{
			get {return _zoneTypeID;}
			set {_zoneTypeID = value;}
		}
		public string ZoneTypeDescription
		{
			get {return _zoneTypeDescription;}
			set {_zoneTypeDescription = value;}
		}
		public decimal DeliveryCharge
		{
			get {return _deliveryCharge;}
			set {_deliveryCharge = value;}
		}
		public bool IsActive
		{
			get {return _isActive;}
			set {_isActive = value;}
		}
		public string Code
		{
			get {return _code;}
			set {_code = value;}
		}
		public int TaxCodeID
		{
			get {return _taxCodeID;}
			set {_taxCodeID = value;}
		}
		public int DeliveryTypeID
		{
			get {return _deliveryTypeID;}
			set {_deliveryTypeID = value;}
		}
		public TaxCode TaxCode
		{
			get {return _taxCode;}
			set {_taxCode = value;}
		}
		public bool IsLocal
		{
			get {return _isLocal;}
			set {_isLocal = value;}
		}
		public string PostalCode
		{
			get {return _postalCode;}
			set {_postalCode = value;}
		}
	}
}
