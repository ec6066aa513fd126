namespace CALBETEC.Mercury.Common{

	using System;

	/// <summary>
	/// Base credit card utility functions
	/// </summary>
	public class CreditCardUtil 	{


		/// <summary>
		/// Return the CreditCardType for the given cardTypeString
		/// This assumes the cardTypeString is in SC.CC.Type format
		/// Where SC is a subcode 
		/// CC is the CreditCardType code
		/// Type is CC or DC
		/// </summary>
		public static CreditCardType GetCardTypeFromString(string cardTypeString)
		{
			// The whole string is compared, so it must be only the two-letter code. Anything else,
			// including null, returns Invalid.
			CreditCardType cardValue = CreditCardType.Invalid;
			switch (cardTypeString){
				case "VI":
					cardValue = CreditCardType.Visa;
					break;
				case "MC":
					cardValue = CreditCardType.MasterCard;
					break;
				case "AX":
				case "AE":
					cardValue = CreditCardType.Amex;
					break;
				case "DC":
				case "CB":
					cardValue = CreditCardType.DinersClub;
					break;
				case "SD":
				case "DI":
					cardValue = CreditCardType.Discover;
					break;
			}

			return cardValue;

		}

		/// <summary>
		/// Given a card number, determine the type of card
		/// If the card number is not valid throws an exception
		/// </summary>
		public static CreditCardType GetCardTypeFromNumber(string cardNumber)
		{
			CreditCardType retVal = CreditCardType.Invalid;
			int cardNumberLength = cardNumber.Length;
			// no card number is shorter than the four digits read below
			if (cardNumberLength < 4)
				throw new Exception("Credit card number is invalid");

			// Subtracting 48 ('0') turns a digit character into its value. A non-digit first
			// character matches no case and ends as Invalid.
			int num1stDigit = cardNumber[0]-48;
		
			int num2ndDigit = cardNumber[1]-48;
			// Third and fourth digits as one number. For example, "3056..." gives 56.
			int next2Digits = ((cardNumber[2]-48)*10)+(cardNumber[3]-48);
		
		
			switch (num1stDigit) {
				case 0:
				case 1:
				case 2:
				case 9:
					break;

				case 3:

					switch(num2ndDigit)
					{
						case 4:					
						case 7:														
							if (cardNumberLength == 15) 
								retVal = CreditCardType.Amex;
							break;
						case 0:
							// With 14 digits, "3059..." is Diners Club but "3060..." is not.
							if (next2Digits < 60 && cardNumberLength == 14)
								retVal = CreditCardType.DinersClub;
							break;
						case 6:
						case 8:
							if (cardNumberLength == 14)
								retVal = CreditCardType.DinersClub;					
							break;
					}
					break;

				case 4:
					if (cardNumberLength == 13 || cardNumberLength == 16)
					{
						retVal = CreditCardType.Visa;	
					}
					break;
		
				case 5:
					if (cardNumberLength == 16 && num2ndDigit >= 0 && num2ndDigit <= 5)
						retVal = CreditCardType.MasterCard;					
					break;
				// Any number starting with 6 is Discover, whatever its length.
				case 6:
					retVal = CreditCardType.Discover;					
					break;
				case 7:
				case 8:
					break;
			}

			if (retVal == CreditCardType.Invalid)
			{
				// throw an exception if we do not have a valid card number
				throw new Exception("Credit card number is invalid " + XOutCardNumber(cardNumber));
			}
			return retVal;
		}

		/// <summary>
		/// Given a card number, determine the type of card
		/// If the card number is not valid throws an exception
		/// Returns a CreditCardType
		/// </summary>
		public static CreditCardType Mod10Check (string cardNumber)
		{
			int i;
			int position;
			uint total = 0;
		
			// The prefix check runs first, so an unknown prefix throws before the checksum.
			CreditCardType retVal = GetCardTypeFromNumber(cardNumber);
			string digitString, digit;

			int dataLength = cardNumber.Length;
			digitString = "";
			position = 0;
			i = dataLength;
			while (i > 0)
			{
				digit = cardNumber.Substring(i-1,1);
				// Luhn check counting from the rightmost digit: every second digit is doubled. A
				// doubled value of 10 to 18 adds 1 plus its last digit; for example, 7*2 = 14 adds
				// 5.
				if (position%2>0) 
					digitString = string.Format("{0:d2}", Convert.ToInt16(digit)*2);
				else
					digitString = string.Format("{0:d2}", Convert.ToInt16(digit));

				if (digitString[0] == '1')
					total = total+1;
				total = total+(uint)(digitString[1]-48);
				i--;
				position++;
			}
			if (total%10 > 0)
			{
				// throw an exception if we do not have a valid card number
				throw new Exception("Credit card number is invalid " + XOutCardNumber(cardNumber));
			}
			return retVal;

		}

		/// <summary>
		/// Returns a card number with all but the last 4 digits xOut
		/// </summary>
		public static string XOutCardNumber(string cardNumber)
		{
			// Input shorter than 4 characters makes Substring throw. For example,
			// "4111111111111111" gives "XXXXXXXXXXXX1111".
			int xOutLen = cardNumber.Length-4;
			string result = "";
			for (int i=0; i < xOutLen; i++)
			{
				result = result + "X";			
			}
			result = result + cardNumber.Substring(xOutLen,4);
			return result;
		}
	}
}
