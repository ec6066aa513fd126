namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Lists delivery methods numbered 1 to 5, and zero, the default, has no name.
    /// </summary>
    public enum DeliveryType : int
    {
        CARRY_OUT = 1,
        LOCAL,
        PICKUP,
        WIRE_OUT,
        POOL
    }
}
