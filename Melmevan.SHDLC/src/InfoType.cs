namespace Melmevan.SHDLC
{
    /// <summary>
    /// Information type
    /// </summary>
    public enum InfoType : byte
    {
        /// <summary>
        /// Product type (as a 8-digit hexadecimal string, without the 0x prefix)
        /// </summary>
        ProductType = 0,

        /// <summary>
        /// Product name (as a string of info type string data)
        /// </summary>
        ProductName = 1,

        /// <summary>
        /// Order/article number (as a string of info type string data)
        /// </summary>
        ArticleCode = 2,

        /// <summary>
        /// Serial number (as a string of info type string data)
        /// </summary>
        SerialNumber = 3
    }
}
