namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// The various picture types
    /// </summary>
    public enum PictureType
    {
        /// <summary>
        /// Values start at 1, so zero matches no picture type.
        /// </summary>
        Recipient = 1,
        Design = 2,
        Product = 3
    };
}
