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
		Range8To119 = 1,

		/// <summary>
		/// Other spelling of <see cref="Range8To119"/>.
		/// </summary>
		Range08to119 = Range8To119,

		/// <summary>
		/// The 7-bit address range without reserved ranges, stopping at the first address found.
		/// </summary>
		StopAfterFirstAddress = 2
	}
}
