/*
 * Creates the hash and symmetric cipher objects that CryptoHash and CryptoSymmetric use, chosen by
 * an enum value. Every symmetric cipher is put in CBC mode, and CreateLegalSize cuts or pads its
 * key and IV to the length that cipher needs. An enum value with no matching case makes either
 * factory return null.
 */
using System;
using System.Security.Cryptography;

namespace CALBETEC.Mercury.Common.CryptoLibrary
{
	/// <summary>
	/// This class used to Symmetric/Assymetric Crypto Objects
	/// </summary>
	public class CryptoAlgorithms
	{
		private const char PADCHAR = '*';

		private CryptoAlgorithms()
		{ }

		public static HashAlgorithm GetHashProvider( HashType algorithm )
		{
			HashAlgorithm provider = null;
			switch( algorithm )
			{
				case HashType.MD5:
					provider = new MD5CryptoServiceProvider();
					break;

				case HashType.SHA1:
					provider = new SHA1Managed();
					break;

				case HashType.SHA256:
					provider = new SHA256Managed();
					break;

				case HashType.SHA384:
					provider = new SHA384Managed();
					break;

				case HashType.SHA512:
					provider = new SHA512Managed();
					break;

			}
			return provider;
		}

		public static SymmetricAlgorithm GetSymmetricProvider( SymmetricType algorithm, byte[] key, byte[] iv )
		{
			SymmetricAlgorithm provider = null;

			switch( algorithm )
			{

				case SymmetricType.DES:
					provider = new DESCryptoServiceProvider();
					provider.Mode			= CipherMode.CBC;
					// The key length is the top of the provider's first legal key-size range,
					// turned from bits to bytes.
					provider.Key			= CreateLegalSize( provider.LegalKeySizes[0].MaxSize/8, key );
					provider.IV			= CreateLegalSize( 8, iv );
					break;

				case SymmetricType.RC2:
					provider = new RC2CryptoServiceProvider();
					provider.Mode			= CipherMode.CBC;
					provider.Key			= CreateLegalSize( provider.LegalKeySizes[0].MaxSize/8, key );
					provider.IV			= CreateLegalSize( 8, iv );
					break;

				case SymmetricType.Rijndael:
					provider = new RijndaelManaged();
					provider.Mode			= CipherMode.CBC;
					provider.Key			= CreateLegalSize( provider.LegalKeySizes[0].MaxSize/8, key );
					provider.IV			= CreateLegalSize( 16, iv );
					break;

				case SymmetricType.TripleDES:
					byte[] tempKey = null;

					provider = new TripleDESCryptoServiceProvider();
					tempKey = CreateLegalSize( provider.LegalKeySizes[0].MaxSize/8, key );
					// If the sized key is weak for TripleDES, single DES is used instead and the
					// key is sized again for DES; the 8-byte IV suits both.
					if( TripleDES.IsWeakKey( tempKey ) )
					{
						// TripleDES with the given key is considered Weak
						provider = new DESCryptoServiceProvider();
						tempKey = CreateLegalSize( provider.LegalKeySizes[0].MaxSize/8, key );
					}//end if
					provider.Mode			= CipherMode.CBC;
					provider.Key			= tempKey;
					provider.IV			= CreateLegalSize( 8, iv );
					break;

			}//end switch

			return provider;
		}

		/// <summary>
		/// Returns a key or IV of exactly size bytes: shorter input is padded with '*' bytes,
		/// longer input is cut to its first size bytes, and input of equal length is returned as
		/// the same array. Example: size 8 and the 5 bytes "abcde" give "abcde***".
		/// </summary>
		public static byte[] CreateLegalSize( int size, byte[] keyItem )
		{
			byte[] tempKey = null;
			int currentSize = keyItem.Length;

			if( currentSize < size )
			{
				tempKey = new byte[size];
				Array.Copy( keyItem, tempKey, keyItem.Length );
				byte b = Convert.ToByte( PADCHAR );
				for( int c = currentSize; c < size; c++ )
				{
					tempKey[c] = b;
				}
				
			}
			else if( currentSize > size )
			{
				tempKey = new byte[size];
				Array.Copy( keyItem, tempKey, size );
			}
			else
			{
				tempKey = keyItem;
			}

			return tempKey;
		}
	}
}
