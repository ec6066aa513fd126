using System;

namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Common utilities for performing math operations with an CALBETEC specific focus.
    /// </summary>
    public class CALBETECMath
    {
        /// <summary>
        /// Rounds the amount specified.
        /// </summary>
        /// <param name="type">Rounding type enumeration</param>
        /// <param name="amt">Amount</param>
        public static decimal Round(RoundingType type, decimal amt)
        {
            decimal offset = (0.01M / 2);
            switch (type)
            {
                case RoundingType.FourFiveSplit:
                    // Decimal.Truncate cuts toward zero, so negative amounts take a negative
                    // offset to round away from zero the same way.
                    offset = amt < 0 ? -0.005M : 0.005M;
                    break;
                case RoundingType.Up:
                    offset = amt < 0 ? -0.009M : 0.009M;
                    break;
                case RoundingType.FiveSixSplit:
                    // 2.345 plus 0.004 is 2.349, which gives 2.34. 2.346 gives 2.35.
                    offset = amt < 0 ? -0.004M : 0.004M;
                    break;
                case RoundingType.Truncate:
                    offset = 0;
                    break;
                default:
                    offset = 0.01M / 2;
                    break;
            }

            // Offset is added before truncating, so each rule only picks how far past a half cent
            // to push. For FourFiveSplit, 2.345 becomes 2.350, which gives 2.35, while 2.344 gives
            // 2.34.
            amt += offset;
            amt *= 100;
            amt = Decimal.Truncate(amt);
            amt /= 100;
            
           
            
            return amt; 

        }

        public static decimal ConvertCurrencyAmount(decimal amount, bool toUSCurrency, decimal exchangeRate)
        {
            decimal converted;

            if (toUSCurrency)  //convert from Foreign currency to US dollars
            {
                // A zero rate returns 0 instead of throwing DivideByZeroException.
                converted = (exchangeRate == 0) ? 0 : amount / exchangeRate; //to avoid divide by zero
            }
            else   //Convert from US Dollars to Foreign Currency
            {
                converted = amount * exchangeRate;
            }

            // Both directions return an amount rounded to cents.
            return CALBETECMath.Round(RoundingType.FourFiveSplit, converted);
        }


        public static decimal ConvertCurrencyAmount(decimal amount, bool toUSCurrency, Store store)
        {
            
            return CALBETECMath.ConvertCurrencyAmount(amount, toUSCurrency, store.WireService.ExchangeRate);

            
        }

    }
}
