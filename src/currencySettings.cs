/*
 * Works out Canadian tax flags for a member. Each out value starts at -1, meaning unknown, and is
 * set only when the member's currency settings or the florist's state are found.
 */
namespace CALBETEC.Mercury.Common
{
	using System;
	using System.Data;
	using CALBETEC.Mercury.Common.Data;


	/// <summary>
	/// This class provides services related to the currency settings
	/// for the program.
	/// </summary>
	public class CurrencySettings:MercuryComponentBase
	{
        public CurrencySettings()
        {
        }		
		public void GetCanadaTaxInfo(string memberCode, string memberSuffix, int wireServiceID,
            out short outOfCountry, out short USCurrency, out short CanadianInd, out short QuebecInd)
		{
			outOfCountry = -1;
			USCurrency = -1;
			CanadianInd = -1;
			QuebecInd = -1;


			CommonDataAccess commonDAO = new CommonDataAccess();
			DataTable dtCurrencySettings = commonDAO.GetCurrencySettingsForMember(memberCode, memberSuffix);
			// With currency settings, the out-of-country and US currency values come from the
			// first row and only the Quebec flag is taken from the state, so CanadianInd stays -1.
			if( dtCurrencySettings != null && dtCurrencySettings.Rows.Count > 0 )
			{
				DataRow currencySettings = dtCurrencySettings.Rows[0];
				outOfCountry = Convert.ToInt16(currencySettings["OUT_OF_COUNTRY_IND"]);
				USCurrency = Convert.ToInt16(currencySettings["US_CURRENCY"]);

				// The florist lookup key is the member code followed directly by the suffix.
				dtCurrencySettings = commonDAO.GetFloristInfo(memberCode+memberSuffix, wireServiceID);
				if( dtCurrencySettings != null && dtCurrencySettings.Rows.Count > 0 )
				{
					string state = dtCurrencySettings.Rows[0]["STATE"].ToString().ToUpper();
					// A blank state leaves the flags at -1.
					if( state.Trim().Length > 0)
					{
						QuebecInd = (short)(GeneralInfo.Instance.CanadianProvinces.IsQuebec(state)?1:0);
					} // end if
				}//end if
			} // end if
			else
			{
				// Without currency settings, both the Canadian and Quebec flags come from the
				// florist's state.
				dtCurrencySettings = commonDAO.GetFloristInfo(memberCode+memberSuffix, wireServiceID);				
				if( dtCurrencySettings != null && dtCurrencySettings.Rows.Count > 0 )
				{
					string state = dtCurrencySettings.Rows[0]["STATE"].ToString().ToUpper();
					if( state.Trim().Length > 0)
					{
						CanadianProvinceCollection provinces = GeneralInfo.Instance.CanadianProvinces;
						CanadianInd = (short)(provinces.IsCanadian(state)?1:0);
						QuebecInd = (short)(provinces.IsQuebec(state)?1:0);
					} // end if
				}//end if
			} // end if
		} // end GetCanadaTaxInfo
	} // end CurrencySettings
}
