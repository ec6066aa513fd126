/*
 * Loads the four quick-sale ticket items (flowers, plants, gifts, other) from the database when
 * constructed and offers lookups over them. The constructor runs Load, which creates all four
 * items before reading any rows, so the properties are never null afterwards, even when no row
 * matches. Each lookup checks the items in the order flowers, plants, gifts, other and returns the
 * first match, or null.
 */
using System;
using System.Data;
using CALBETEC.Mercury.Common;

namespace CALBETEC.Mercury.Common
{
	public class QuickSaleProducts : MercuryComponentBase
	{
		
		/// <summary>
		/// Filled in place by Load and exposed read-only through the matching QS properties.
		/// </summary>
		private TicketItem _qsFlowers;
		private TicketItem _qsPlants;
		private TicketItem _qsGifts;
		private TicketItem _qsOther;

		public QuickSaleProducts()
		{
			Load();
		}
		
		public TicketItem QSFlowers		{ get { return _qsFlowers; } }
		public TicketItem QSPlants		{ get { return _qsPlants; } }
		public TicketItem QSGifts		{ get { return _qsGifts; } }
		public TicketItem QSOther		{ get { return _qsOther; } }

		public TicketItem GetProductByName(string productName)
		{
			TicketItem returnProduct = null;
			// Comparison is ordinal and case-sensitive, and either Code or Description may match.
			TicketItemCollection productList = new TicketItemCollection() {QSFlowers, QSPlants, QSGifts, QSOther};
			foreach (TicketItem item in productList)
			{
				if (item.Code == productName || item.Description == productName)
				{
					returnProduct = item;
					break;
				}
			}
			return returnProduct;
		}

		public TicketItem GetProductByCategory(int categoryID)
		{
			TicketItem returnProduct = null;
			TicketItemCollection productList = new TicketItemCollection() {QSFlowers, QSPlants, QSGifts, QSOther};
			foreach (TicketItem item in productList)
			{
				if (item.ProductCategoryID == categoryID)
				{
					returnProduct = item;
					break;
				}
			}
			return returnProduct;
		}

		public TicketItem GetProductByCategory(string category)
		{
			TicketItem returnProduct = null;
			TicketItemCollection productList = new TicketItemCollection() { QSFlowers, QSPlants, QSGifts, QSOther };
			foreach (TicketItem item in productList)
			{
				// Suffix match ignoring case under the current culture, e.g. a Description of
				// "Quick Sale Gifts" matches "gifts" but not "gift".
				if (item.Description.EndsWith(category, StringComparison.CurrentCultureIgnoreCase))
				{
					returnProduct = item;
					break;
				}
			}
			return returnProduct;
		}

		private void Load()
		{
			Log.Write(LogLevel.Debug, "Loading system products");
			_qsFlowers = new TicketItem();
			_qsPlants = new TicketItem();
			_qsGifts = new TicketItem();
			_qsOther = new TicketItem();

			CommonDataAccess da = new CommonDataAccess();
			DataTable dt = da.QuickSaleProductLoad();
			TicketItem ticketItem = null;

			foreach (DataRow row in dt.Rows)
			{
				// TYPE picks which of the four items this row writes into; a later row with the
				// same TYPE overwrites the fields it supplies.
				switch (row["TYPE"].ToString())
				{
					case "QUICK_SALE_FLOWERS":
						ticketItem = QSFlowers;
						break;
					case "QUICK_SALE_PLANTS":
						ticketItem = QSPlants;
						break;
					case "QUICK_SALE_GIFTS":
						ticketItem = QSGifts;
						break;
					case "QUICK_SALE_OTHER":
						ticketItem = QSOther;
						break;
				}
				// Null columns are skipped, leaving that field as the item already held it;
				// numeric columns are parsed from their text form.
				if (row["PRODUCT_ID"] != DBNull.Value)
				{
					ticketItem.ID = Convert.ToInt32(row["PRODUCT_ID"].ToString());
				}
				if (row["PRODUCT_CODE"] != DBNull.Value)
				{
					ticketItem.Code = row["PRODUCT_CODE"].ToString();
				}
				if (row["PRODUCT_CATEGORY_ID"] != DBNull.Value)
				{
					ticketItem.ProductCategoryID = Convert.ToInt32(row["PRODUCT_CATEGORY_ID"].ToString());
				}
				if (row["TAX_CODE_ID"] != DBNull.Value)
				{
					ticketItem.TaxCodeID = Convert.ToInt32(row["TAX_CODE_ID"].ToString());
				}
				if (row["DESCRIPTION"] != DBNull.Value)
				{
					ticketItem.Description = row["DESCRIPTION"].ToString();
				}
			}
			// An item whose ID was never set to 1 or more is only logged as an error; Load does
			// not throw, so callers can still receive such an item.
			if (_qsFlowers.ID < 1)
			{
				Log.Write(LogLevel.Error, "Quick Sale Flowers not found");
			}
			if (_qsPlants.ID < 1)
			{
				Log.Write(LogLevel.Error, "Quick Sale Plants not found");
			}
			if (_qsGifts.ID < 1)
			{
				Log.Write(LogLevel.Error, "Quick Sale Gifts not found");
			}
			if (_qsOther.ID < 1)
			{
				Log.Write(LogLevel.Error, "Quick Sale Other not found");
			}
		}


	}
}
