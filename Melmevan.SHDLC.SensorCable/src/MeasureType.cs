namespace Melmevan.SHDLC.SensorCable
{
	/// <summary>
	/// Type of measure for continous measurement.
	/// </summary>
	public enum MeasureType : byte
	{
		/// <summary>
		/// Mass flow measurement.
		/// </summary>
		Flow = 0,

		/// <summary>
		/// Temperature measurement.
		/// </summary>
		Temperature = 1,

		/// <summary>
		/// Voltage measurement on ADC0 input.
		/// </summary>
		Voltage = 2
	}
}
