using System;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Firmware update callback function
    /// </summary>
    /// <param name="aProgress">Firmware update progress in percent (0..100)</param>
    /// <returns>0 for continuing the firmware update, any other value for aborting</returns>
    public delegate UInt32 FwUpdateCallback(UInt32 aProgress);
}
