using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace CALBETEC.Mercury.Common.CryptoLibrary
{
	/// <summary>
	/// Class to compute hash for the given input string
	/// </summary>
	public class CryptoHash
	{
		public CryptoHash()
		{}

		/// <summary>
		/// Method to generate hash for the given buffer, offset, index using given hash provider
		/// </summary>
		public static byte[] ComputeHash( HashType type, byte[] buffer, int offset, int count )
		{
			// Each call builds a new provider, so no hash state is shared between calls. An
			// unknown HashType makes hashItem null here.
			HashAlgorithm hashItem = CryptoAlgorithms.GetHashProvider( type );
			return hashItem.ComputeHash( buffer, offset, count );
		}

		/// <summary>
		/// Method to generate hash for the given buffer using given hash provider
		/// </summary>
		public static byte[] ComputeHash( HashType type, byte[] buffer )
		{
			HashAlgorithm hashItem = CryptoAlgorithms.GetHashProvider( type );
			return hashItem.ComputeHash( buffer);
		}

		/// <summary>
		/// Method to generate hash for the given string using given hash provider
		/// </summary>
		public static byte[] ComputeHash( HashType type, string textToHash )
		{
			HashAlgorithm hashItem = CryptoAlgorithms.GetHashProvider( type );
			// Text is hashed as UTF-8 bytes, so a matching hash elsewhere needs the same encoding.
			return hashItem.ComputeHash( Encoding.UTF8.GetBytes( textToHash ) );
		}

		/// <summary>
		/// Method to generate hash for the given inputStream the using given hash provider
		/// </summary>
		public static byte[] ComputeHash( HashType type, Stream inputStream )
		{
			HashAlgorithm hashItem = CryptoAlgorithms.GetHashProvider( type );
			// Reads from the stream's current position to its end.
			return hashItem.ComputeHash( inputStream );
		}
	}
}
