/*
 * TicketItem is a plain holder of one product line's fields. TicketItemCollection does not load
 * from the database itself; callers fill it with Add and read it back through the typed indexer.
 */
namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// One product line that can go on a ticket.
	/// </summary>
	public class TicketItem
	{
		private int _id;
		/// <summary>
		/// The string fields start empty, so they read as empty until set, although the setters
		/// also accept null.
		/// </summary>
		private string _code = string.Empty;
		private int _productCategoryID;
		private int _taxCodeID;
		private string _description = string.Empty;

		public TicketItem()
		{
		}

		#region Public Properties
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Code
		{
			get { return _code; }
			set { _code = value; }
		}

		public int ProductCategoryID
		{
			get { return _productCategoryID; }
			set { _productCategoryID = value; }
		}

		public int TaxCodeID
		{
			get { return _taxCodeID; }
			set { _taxCodeID = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
		#endregion
	}

	public class TicketItemCollection : MercuryCollectionBase
	{
		public void Add(TicketItem ticketItem)
		{
			this.List.Add(ticketItem);
		}

		public TicketItem this[int index]
		{
			get { return (TicketItem)this.List[index]; }
			set { this.List[index] = value; }
		}
	}
}
