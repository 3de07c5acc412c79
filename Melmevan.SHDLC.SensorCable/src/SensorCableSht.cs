/*
 * Reads temperature and relative humidity from an Elara-type sensor and exposes them through the
 * device-driver role interfaces. Each getter starts its own single measurement and then waits up
 * to 500 ms through the base class's WaitForMeasurement. Failures are caught rather than thrown.
 * The exception is kept for GetError, and the driver state moves from Measuring to Operational or
 * Error.
 */
using System;

namespace Melmevan.SHDLC.SensorCable
{
	public class SensorCableSht : SensorCableDevice, DeviceDriverRoles.IGetTemperatureAndHumidity,
	                              DeviceDriverRoles.IGetTemperature,
	                              DeviceDriverRoles.IGetRelativeHumidity
	{
		private DeviceDriverRoles.DevDriverState _driverState = DeviceDriverRoles.DevDriverState.Initial;
		private Exception _error;

		public SensorCableSht(ShdlcConnection connection, int slaveAddr, byte resolution = 14) : base(
			connection, slaveAddr)
		{
			// Sensor type and resolution are written only when they differ from what the device
			// reports.
			if (Sensor != SensorType.Elara)
				Sensor = SensorType.Elara;
			if (Resolution != resolution)
				Resolution = resolution;
		}

		/// <summary>
		/// Handlers are accepted and discarded, so this class never raises log events.
		/// </summary>
		public event DeviceDriverRoles.DevLogEventDelegate DevLogEvent
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Returns null on any failure. Reading temperature and humidity through the two getters
		/// costs two separate measurements.
		/// </summary>
		public double? GetRelativeHumidity()
		{
			double? result = null;
			try
			{
				_driverState = DeviceDriverRoles.DevDriverState.Measuring;
				StartSingleMeasurement();
				GetSingleTemperatureAndHumidity(out var temperature, out var humidity, 500);
				result = humidity;
				_driverState = DeviceDriverRoles.DevDriverState.Operational;
			}
			catch (Exception ex)
			{
				// _error is not cleared by a later success, so GetError can return an old
				// exception while the state is Operational.
				_error = ex;
				_driverState = DeviceDriverRoles.DevDriverState.Error;
			}

			return result;
		}

		public double? GetTemperature()
		{
			double? result = null;
			try
			{
				_driverState = DeviceDriverRoles.DevDriverState.Measuring;
				StartSingleMeasurement();
				GetSingleTemperatureAndHumidity(out var temperature, out var humidity, 500);
				result = temperature;
				_driverState = DeviceDriverRoles.DevDriverState.Operational;
			}
			catch (Exception ex)
			{
				_error = ex;
				_driverState = DeviceDriverRoles.DevDriverState.Error;
			}

			return result;
		}

		public string GetDeviceID()
		{
			// With slave address 3 and Sensor reading Elara, this yields "SHDLC:3:Elara".
			return "SHDLC:" + _SlaveAddr + ":" + Sensor;
		}

		public DeviceDriverRoles.DevDriverState GetDriverState()
		{
			return _driverState;
		}

		public Exception GetError()
		{
			return _error;
		}

		public void GetSingleTemperatureAndHumidity(out float temperature, out float humidity,
		                                            int millisecondsTimeout)
		{
			// The delegate has only one out parameter, so humidity is passed through this captured
			// local and copied out after the wait returns.
			var humi = 0F;
			temperature = WaitForMeasurement((out float temp) =>
			{
				                                 return SensorCableDllAdapter.GetSingleTempAndHumi(
					                                 _Connection.PortHandle, _SlaveAddr, out temp, out humi);
			                                 },
			                                 millisecondsTimeout);
			humidity = humi;
		}
	}
}
