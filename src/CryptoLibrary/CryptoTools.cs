using System;
using System.Security.Cryptography;
using System.Text;

namespace CALBETEC.Mercury.Common.CryptoLibrary
{
	/// <summary>
	/// Static conversion and salt helpers shared by the crypto classes.
	/// </summary>
	public class CryptoTools
	{
		#region Constructor(s)
		private CryptoTools()
		{}
		#endregion

		#region Public Methods
		/// <summary>
		/// Convert a byte[] back into a string
		/// Use base64 encoding, when the byte[] is expected
		/// to be converted back to byte[]. 
		/// </summary>
		public static string ByteArrayToString( byte[] byteArrayToConvert, bool base64Encode )
		{
			// Base64 round-trips any bytes. UTF-8 decoding replaces invalid sequences, so
			// ciphertext or salt turned to text this way cannot be turned back.
			if( base64Encode )
				return System.Convert.ToBase64String(byteArrayToConvert);
			else
				return System.Text.Encoding.UTF8.GetString(byteArrayToConvert);
		} // end ByteArrayToString()

		/// <summary>
		/// Generates and returns a psuedo random salt in byte format with the given size.
		/// </summary>
		public static byte[] GenerateRandomSalt( ushort saltSize )
		{
			using( RNGCryptoServiceProvider random = new RNGCryptoServiceProvider() )
			{
				byte[] outBytes = new byte[saltSize];
				// No byte is zero, so each byte takes one of 255 values. A saltSize of 0 gives an
				// empty array.
				random.GetNonZeroBytes(outBytes);
				return outBytes;
			}
		} // end GenerateRandomSalt()

		/// <summary>
		/// Generates and returns a psuedo random salt in byte format, 16 to 31 bytes long
		/// </summary>
		public static byte[] GenerateRandomSalt()
		{
			Random ranNum = new Random();
			// The upper bound of Next is exclusive, giving 16 to 31 bytes. Only the length comes
			// from Random; the content comes from the crypto generator.
			return GenerateRandomSalt( (ushort)ranNum.Next( 16, 32 ) );
		} // end GenerateRandomSalt()

		/// <summary>
		/// Convert a string into a byte[]
		/// Use base64 encoding, when the byte[] is expected
		/// to be converted back to byte[]. 
		/// </summary>
		public static byte[] StringToByteArray( string stringToConvert, bool isBase64Encoded )
		{
			if( isBase64Encoded )
				return System.Convert.FromBase64String( stringToConvert );
			else
				return System.Text.Encoding.UTF8.GetBytes( stringToConvert );			
		} // end StringToByteArray()
		#endregion
	}
}
