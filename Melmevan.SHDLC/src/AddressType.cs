namespace Melmevan.SHDLC
{
    /// <summary>
    /// Address type
    /// </summary>
    public enum AddressType
    {
        /// <summary>
        /// Driver address
        /// </summary>
        Driver,

        /// <summary>
        /// Device address
        /// </summary>
        Device,

        /// <summary>
        /// Driver and device address
        /// </summary>
        DriverAndDevice
    };
}
