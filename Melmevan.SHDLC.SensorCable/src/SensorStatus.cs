/*
 * Bit flags of the sensor status byte, which can be combined.
 */
using System;

namespace Melmevan.SHDLC.SensorCable
{
	[Flags]
	public enum SensorStatus : byte
	{
		SensorBusy = 1,
		ContinuousMeasurement = 2,
		AutoMeasurementEnabled = 4,
		AutoMeasurementComplete = 8
	}
}
