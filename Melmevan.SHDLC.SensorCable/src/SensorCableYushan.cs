/*
 * Reads temperature and pressure from a Yushan-type sensor. Each getter starts a single
 * measurement, waits up to 150 ms through WaitForMeasurement, and returns null on failure, keeping
 * the exception for GetError.
 */
using System;

namespace Melmevan.SHDLC.SensorCable
{
	public class SensorCableYushan : SensorCableDevice
	{
		private Exception _error;

		public SensorCableYushan(ShdlcConnection connection, int slaveAddr)
			: base(connection, slaveAddr)
		{
			if (Sensor != SensorType.Yushan)
				Sensor = SensorType.Yushan;
		}

		public double? GetPressure()
		{
			double? result = null;
			try
			{
				StartSingleMeasurement();
				GetSingleTemperatureAndPressure(out var temperature, out var pressure, 150);
				result = pressure;
			}
			catch (Exception ex)
			{
				// _error is never cleared, so GetError keeps reporting the last failure even after
				// later successful reads.
				_error = ex;
			}
			return result;
		}

		public double? GetTemperature()
		{
			double? result = null;
			try
			{
				StartSingleMeasurement();
				GetSingleTemperatureAndPressure(out var temperature, out var pressure, 150);
				result = temperature;
			}
			catch (Exception ex)
			{
				_error = ex;
			}
			return result;
		}

		public string GetDeviceID()
		{
			return "SHDLC:" + _SlaveAddr + ":" + Sensor;
		}

		public Exception GetError()
		{
			return _error;
		}

		public void GetSingleTemperatureAndPressure(out float temperature, out float pressure, int millisecondsTimeout)
		{
			var xPressure = 0f;
			// This uses the same driver call as the humidity sensor, and the second float it
			// returns is taken as pressure. That float goes through a captured local because the
			// delegate has only one out parameter.
			temperature = WaitForMeasurement((out float temp) =>
			{
				                                 return SensorCableDllAdapter.GetSingleTempAndHumi(
					                                 _Connection.PortHandle, _SlaveAddr, out temp,
					                                 out xPressure);
			                                 },
			                                 millisecondsTimeout);
			pressure = xPressure;
		}
	}
}
