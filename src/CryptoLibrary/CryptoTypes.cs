namespace CALBETEC.Mercury.Common.CryptoLibrary
{
    /// <summary>
    /// The different asymmetric crypto algorithm types
    /// </summary>
    public enum AsymmetricType
    {
        /// <summary>
        /// Values start at 1, so zero matches no algorithm.
        /// </summary>
        DSA = 1,
        RSA = 2
    }

    /// <summary>
    /// The encryption methods
    /// </summary>
    public enum CryptoMethod
    {
        Decrypt = 1,
        Encrypt = 2
    }

    /// <summary>
    /// The various types of hash algorithms
    /// </summary>
    public enum HashType
    {
        /// <summary>
        /// Values rise with digest size from MD5 to SHA512.
        /// </summary>
        MD5 = 1,
        SHA1 = 2,
        SHA256 = 3,
        SHA384 = 4,
        SHA512 = 5
    }

    /// <summary>
    /// Symmetric encryption type
    /// </summary>
    public enum SymmetricType
    {
        DES = 1,
        Rijndael = 2,
        RC2 = 3,
        TripleDES = 4
    }
}
