namespace Melmevan.SHDLC.SensorCable
{
	/// <summary>
	/// Address range to be used for Pending Address Scan.
	/// </summary>
	public enum I2cScanMode : byte
	{
		/// <summary>
		/// The complete 7-bit address range. (0x00..0x7F)
		/// </summary>
		Range0To127 = 0,

		/// <summary>
		/// The 7-bit address range without reserved ranges. (0x08..0x77)
		/// </summary>
		Range8To119 = 1
	}
}
