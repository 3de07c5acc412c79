namespace Melmevan.SHDLC.SensorCable
{
	public enum ErrorCode : uint
	{
		/// <summary>
		/// No error.
		/// </summary>
		OK = 0x00000000,

		/// <summary>
		/// Measurement not yet finished.
		/// </summary>
		MeasureNotYetFinished = 0x560
	}
}
