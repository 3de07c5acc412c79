using System;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Device list entry
    /// </summary>
    public struct DeviceListEntry
    {
        /// <summary>
        /// Device address
        /// </summary>
        public byte DeviceAddress;

        /// <summary>
        /// Product name (e.g., "SFC5xxx")
        /// </summary>
        public string ProductName;

        /// <summary>
        /// Article code (e.g., "3002236")
        /// </summary>
        public string ArticleCode;

        /// <summary>
        /// Serial number
        /// </summary>
        public string SerialNumber;

        /// <summary>
        /// Returns a string representation of this device list entry.
        /// </summary>
        /// <returns>String representation</returns>
        override public string ToString()
        {
            // Pads the address to three characters so entries line up in a list, e.g. address 7
            // gives "  7 -> ". Null strings are concatenated as empty.
            return (DeviceAddress.ToString().PadLeft(3) + " -> " + ProductName + " (Article: " + ArticleCode + ", Serial: " + SerialNumber + ")");
        }
    }
}
