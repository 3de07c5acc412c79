namespace Melmevan.SHDLC.SensorCable
{
	/// <summary>
	/// Address type of the driver calls that can address several devices on the bus.
	/// </summary>
	public enum SensorCableGenAdrType : byte
	{
		/// <summary>
		/// Call to one device, with its response.
		/// </summary>
		ADR_TYPE_NORMAL = 0,

		/// <summary>
		/// Call to all devices at once, without response.
		/// </summary>
		ADR_TYPE_BROADCAST = 1,

		/// <summary>
		/// Fetches the response of one device to the preceding broadcast.
		/// </summary>
		ADR_TYPE_DIRECT = 2
	}
}
