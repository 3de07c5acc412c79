namespace Melmevan.SHDLC
{
    /// <summary>
    /// Port type
    /// </summary>
    public enum PortType : byte
    {
        /// <summary>
        /// Serial port
        /// </summary>
        Serial = 0,

        /// <summary>
        /// ICE port
        /// </summary>
        Ice = 1
    };
}
