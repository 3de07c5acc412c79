/*
 * Contract for a flow sensor on the cable: a single measurement polled with a millisecond timeout,
 * EEPROM word writes and dumps, reset, backdoor entry, and identity values.
 */
namespace Melmevan.SHDLC.SensorCable
{
	public interface ISensorCableFlowSensor
	{
		#region Commands

		ulong ReadChipSerialNumber();
		void StartSingleMeasurement();
		ushort GetSingleMeasurementUnsigned(int millisecondsTimeout);
		void WriteEeprom(ushort eepromAdr, ushort data);
		void Reset();

		#endregion

		#region Properties

		uint SensorSerialNumber { get; }
		string SensorItemNumber { get; }

		#endregion

		void EnterSensorBackdoor();
		ushort[] ReadWholeEeprom();
	}
}
