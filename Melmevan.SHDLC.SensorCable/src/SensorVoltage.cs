namespace Melmevan.SHDLC.SensorCable
{
	/// <summary>
	/// Predefined values for supply voltage.
	/// </summary>
	public enum SensorVoltage : byte
	{
		/// <summary>
		/// Supply voltage: 3.5 Volt.
		/// </summary>
		Voltage3_5 = 0,

		/// <summary>
		/// Supply voltage: 5 Volt.
		/// </summary>
		Voltage5 = 1,

		/// <summary>
		/// Other names of the low supply voltage setting.
		/// </summary>
		V3_3 = Voltage3_5,
		Voltage33V = Voltage3_5
	}
}
