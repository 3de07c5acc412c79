using System;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Device version
    /// </summary>
    public struct DeviceVersion
    {
        /// <summary>
        /// Firmware major revision
        /// </summary>
        public int FwMajor;

        /// <summary>
        /// Firmware minor revision
        /// </summary>
        public int FwMinor;

        /// <summary>
        /// Firmware debug state flag
        /// </summary>
        public bool FwDebugState;

        /// <summary>
        /// Hardware major revision
        /// </summary>
        public int HwMajor;

        /// <summary>
        /// Hardware minor revision
        /// </summary>
        public int HwMinor;

        /// <summary>
        /// SHDLC protocol major revision
        /// </summary>
        public int ShdlcMajor;

        /// <summary>
        /// SHDLC protocol minor revision
        /// </summary>
        public int ShdlcMinor;

        /// <summary>
        /// Returns a string representation of this device version.
        /// </summary>
        /// <returns>String representation</returns>
        override public string ToString()
        {
            // Minor revisions are zero-padded to two digits, so 1 and 5 print as "V1.05"; a minor
            // of 10 or more prints unpadded. The debug suffix appears only for firmware.
            return ("Firmware: V" + FwMajor + "." + FwMinor.ToString().PadLeft(2, '0') + (FwDebugState ? " (Debug State)" : String.Empty) +
                ", Hardware: V" + HwMajor + "." + HwMinor.ToString().PadLeft(2, '0') +
                ", SHDLC: V" + ShdlcMajor + "." + ShdlcMinor.ToString().PadLeft(2, '0'));
        }
    }
}
