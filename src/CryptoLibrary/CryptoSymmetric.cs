using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CALBETEC.Mercury.Common.CryptoLibrary
{
	/// <summary>
	/// This class is used to Symmetric Crypto Objects
	/// </summary>
	public class CryptoSymmetric
	{
		#region Constructor(s)
		private CryptoSymmetric() {}
		#endregion

		#region File Encrypt Methods
		/// <summary>
		/// Encrypt a file
		/// </summary>
		public static bool Encrypt( string fileToEncrypt, string resultsToFile, SymmetricType type, byte[] key, byte[] iv )
		{
			// A missing input file returns false and creates no output file. Otherwise the output
			// file is created or overwritten, and both streams are closed by _streamCrypting.
			if( File.Exists( fileToEncrypt ) )
			{
				FileStream inStream = new FileStream( fileToEncrypt, FileMode.Open, FileAccess.Read );
				FileStream outStream = new FileStream( resultsToFile, FileMode.Create, FileAccess.Write );

				_streamCrypting( type, CryptoMethod.Encrypt, inStream, outStream, key, iv );
				return true;
			}
			else
				return false;
		}//end Encrypt()

		/// <summary>
		/// Encrypt a file
		/// </summary>
		public static bool Encrypt( string fileToEncrypt, string resultsToFile, SymmetricType type, string key, string iv )
		{
			if( File.Exists( fileToEncrypt ) )
			{
				FileStream inStream = new FileStream( fileToEncrypt, FileMode.Open, FileAccess.Read );
				FileStream outStream = new FileStream( resultsToFile, FileMode.Create, FileAccess.Write );

				// String key and IV are taken as UTF-8 bytes. This gives the same result as the
				// byte overload called with those bytes.
				_streamCrypting( type, CryptoMethod.Encrypt, inStream, outStream, Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
				return true;
			}
			else
				return false;
		}//end Encrypt()
		#endregion

		#region Stream Encrypt Methods
		/// <summary>
		/// Both streams are closed when this returns. A MemoryStream output can still give its
		/// bytes through ToArray.
		/// </summary>
		public static void Encrypt( Stream streamToEncrypt, Stream resultsToStream, SymmetricType type, byte[] key, byte[] iv )
		{
			_streamCrypting( type, CryptoMethod.Encrypt, streamToEncrypt, resultsToStream, key, iv );
		}//end Encrypt()

		public static void Encrypt( Stream streamToEncrypt, Stream resultsToStream, SymmetricType type, string key, string iv )
		{
			_streamCrypting( type, CryptoMethod.Encrypt, streamToEncrypt, resultsToStream, Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
		}//end Encrypt()
		#endregion

		#region Text Encrypt Methods
		/// <summary>
		/// Returns raw ciphertext. To keep it as text, convert it with base64 and pass
		/// isBase64Encoded true to Decrypt.
		/// </summary>
		public static byte[] Encrypt( string stringToEncrypt, SymmetricType type , byte[] key, byte[] iv )
		{
			return _textCrypting( type, CryptoMethod.Encrypt, Encoding.UTF8.GetBytes( stringToEncrypt ), key, iv );
		}

		public static byte[] Encrypt( string stringToEncrypt, SymmetricType type , string key, string iv )
		{
			return _textCrypting( type, CryptoMethod.Encrypt, Encoding.UTF8.GetBytes( stringToEncrypt ), Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
		}
		#endregion

		#region File Decrypt Methods
		public static bool Decrypt( string fileToDecrypt, string resultsToFile, SymmetricType type, byte[] key, byte[] iv )
		{
			if( File.Exists( fileToDecrypt ) )
			{
				FileStream inStream = new FileStream( fileToDecrypt, FileMode.Open, FileAccess.Read );
				FileStream outStream = new FileStream( resultsToFile, FileMode.Create, FileAccess.Write );

				_streamCrypting( type, CryptoMethod.Decrypt, inStream, outStream, key, iv );
				return true;
			}
			else
				return false;
		}

		public static bool Decrypt( string fileToDecrypt, string resultsToFile, SymmetricType type, string key, string iv )
		{
			if( File.Exists( fileToDecrypt ) )
			{
				FileStream inStream = new FileStream( fileToDecrypt, FileMode.Open, FileAccess.Read );
				FileStream outStream = new FileStream( resultsToFile, FileMode.Create, FileAccess.Write );

				_streamCrypting( type, CryptoMethod.Decrypt, inStream, outStream, Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
				return true;
			}
			else
				return false;
		}
		#endregion

		#region Stream Decrypt Methods
		public static void Decrypt( Stream streamToDecrypt, Stream resultsToStream, SymmetricType type, byte[] key, byte[] iv )
		{
			_streamCrypting( type, CryptoMethod.Decrypt, streamToDecrypt, resultsToStream, key, iv );
		}

		public static void Decrypt( Stream streamToDecrypt, Stream resultsToStream, SymmetricType type, string key, string iv )
		{
			_streamCrypting( type, CryptoMethod.Decrypt, streamToDecrypt, resultsToStream, Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
		}
		#endregion

		#region Text Decrypt Methods
		/// <summary>
		/// isBase64Encoded chooses how the text becomes ciphertext bytes. False takes the string's
		/// UTF-8 bytes as they are.
		/// </summary>
		public static byte[] Decrypt( string stringToDecrypt, bool isBase64Encoded, SymmetricType type , byte[] key, byte[] iv )
		{
			if( isBase64Encoded )
				return _textCrypting( type, CryptoMethod.Decrypt, Convert.FromBase64String( stringToDecrypt ), key, iv );
			else
				return _textCrypting( type, CryptoMethod.Decrypt, Encoding.UTF8.GetBytes( stringToDecrypt ), key, iv );
		}

		public static byte[] Decrypt( string stringToDecrypt, bool isBase64Encoded, SymmetricType type , string key, string iv )
		{
			if( isBase64Encoded )
				return _textCrypting( type, CryptoMethod.Decrypt, Convert.FromBase64String( stringToDecrypt ), Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
			else
				return _textCrypting( type, CryptoMethod.Decrypt, Encoding.UTF8.GetBytes( stringToDecrypt ), Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
		}

		public static byte[] Decrypt( byte[] bytesToDecrypt, SymmetricType type , byte[] key, byte[] iv )
		{
			return _textCrypting( type, CryptoMethod.Decrypt, bytesToDecrypt, key, iv );
		}

		public static byte[] Decrypt( byte[] bytesToDecrypt, SymmetricType type , string key, string iv )
		{
			return _textCrypting( type, CryptoMethod.Decrypt, bytesToDecrypt, Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( iv ) );
		}
		#endregion

		#region Stream Crypting
		/// <summary>
		/// Decrypt reads plaintext out of a CryptoStream over inStream. Encrypt writes through a
		/// CryptoStream into outStream. Bytes move one at a time.
		/// </summary>
		private static void _streamCrypting( SymmetricType type, CryptoMethod method
			, Stream inStream, Stream outStream
			, byte[] key, byte[] iv )
		{
			SymmetricAlgorithm algorithm	= CryptoAlgorithms.GetSymmetricProvider( type, key, iv );
			CryptoStream cryptoStream		= null;
			try
			{
				// translate
				if( method == CryptoMethod.Decrypt )
				{
					// Create a Stream that decrypts data read from given inStream and writes data to the given output Stream via 
					// the TransformFinalBlock method.
					cryptoStream = new CryptoStream( inStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read );					
				
					// write each byte from the crypto stream to the output stream.
					int nextByte;				
					// ReadByte returns -1 at the end of the stream.
					while( ( nextByte = cryptoStream.ReadByte() ) != -1 )
						outStream.WriteByte(( byte )nextByte ) ;								
				}
				else
				{
					// create a Stream that encrypts data written to the given outStream and writes data to the output Stream via 
					// the TransformFinalBlock method.
					cryptoStream = new CryptoStream( outStream, algorithm.CreateEncryptor(), CryptoStreamMode.Write );

					// write each byte from the in stream to the crypto stream.
					int nextByte;
					while( ( nextByte = inStream.ReadByte() ) != -1 )
						cryptoStream.WriteByte( ( byte )nextByte ) ;								
				}

				// On encrypt, closing writes the final padded block; without it the output lacks
				// its last block. This also closes the wrapped stream, and the Close calls below
				// may run on it again.
				cryptoStream.Close();
			}
			finally
			{
				// close the streams, also when the crypting throws (such as a wrong key on decrypt)
				inStream.Close();
				outStream.Close();
			}
		}//end _streamCrypting()
		#endregion

		#region Text Crypting
		/// <summary>
		/// Works on the whole input in memory, with the same key and IV handling as the stream
		/// methods.
		/// </summary>
		private static byte[] _textCrypting( SymmetricType type , CryptoMethod method
			, byte[] data , byte[] key, byte[] iv )
		{
			byte[] outData = null;

			// Get the algorithm
			SymmetricAlgorithm algorithm = CryptoAlgorithms.GetSymmetricProvider( type, key, iv );

			// Translate
			if( method == CryptoMethod.Decrypt )
			{
				// Buffer stream to read bytes from
				MemoryStream buffer = new MemoryStream( data );

				// Create the decrypting stream
				CryptoStream crypto = new CryptoStream( buffer, algorithm.CreateDecryptor(), CryptoStreamMode.Read );

				// Build the initial buffer with the encrypted length
				// then read from the CryptoStream and build an array with the required length.
				byte[] outBuffer = new byte[data.Length];
				// Padding makes ciphertext at least as long as the plaintext, so data.Length bytes
				// holds the result. For example, 16 bytes of Rijndael ciphertext holding 5 bytes
				// of text reads back 5.
				int readLength = crypto.Read( outBuffer, 0, data.Length );
				outData = new byte[readLength];
				Array.Copy( outBuffer, outData, readLength );

				// Clean up
				buffer.Close();
				crypto.Close();
			}//end if
			else
			{
				// Buffer stream to write bytes to
				MemoryStream buffer = new MemoryStream();
				// Create the encrypting stream
				CryptoStream crypto = new CryptoStream( buffer, algorithm.CreateEncryptor(), CryptoStreamMode.Write );

				// Write the data and make it do its thing. Including the final padded block
				crypto.Write( data, 0, data.Length );
				// Adds the padded last block. With the default PKCS7 padding and 8-byte blocks, 5
				// bytes encrypt to 8, and 8 bytes encrypt to 16.
				crypto.FlushFinalBlock();
				outData = buffer.ToArray();

				// Clean up
				buffer.Close();
				crypto.Close();
			}//end else

			return outData;
		}//end _textCrypting()
		#endregion
	}
}
