/*
 * Wraps one flow sensor on a sensor cable, reached over an SHDLC connection at a slave address, by
 * forwarding each property and method to a SensorCableDllAdapter call and turning nonzero status
 * codes into SensorCableException through ThrowIfError. Waiting readers pass private delegates
 * that return raw status codes to WaitForMeasurement. Static broadcast helpers send one broadcast
 * command, then collect each listed device's result by direct addressing. The role methods near
 * the end keep a driver state and last error instead of throwing. InitializeFlowReference must run
 * first, since it sets the timeout, signedness, scale factor and offset that GetFlow relies on.
 */
using System;
using Melmevan.SHDLC;
using Melmevan.SHDLC.SensorCable;
using Melmevan.Calc;
using System.Collections.Generic;
using DeviceDriverRoles;

namespace Melmevan.SHDLC.SensorCable
{
	/// <summary>
	/// Subclasses supply LUT selection, chip serial reading and whole-EEPROM dumps and may override
	/// Offset and the EEPROM helpers; every other member reaches the device through
	/// _Connection.PortHandle and _SlaveAddr from the base class.
	/// </summary>
	public abstract class SensorCableFlowSensor : SensorCableDevice, IGetFlow, ISetLutIndex, IGetTemperature,IGetSerialNumber,IGetDifferentialPressure,ISensorCableFlowSensor
	{
		/// <summary>
		/// Set to Busy on entry to each role method, then to Ready on success or to Error when an
		/// exception was caught; GetDriverState reports it.
		/// </summary>
		DevDriverState _driverState = DevDriverState.None;
		/// <summary>
		/// Last exception caught by a role method; it is never cleared on a later success, so it
		/// can be stale while the state is Ready.
		/// </summary>
		Exception _error;
		/// <summary>
		/// Set only in InitializeFlowReference; until then it is false and GetFlow reads unsigned
		/// values.
		/// </summary>
		bool _signed;
		
		/// <summary>
		/// Multiplier applied by GetFlow after subtracting _offset; it stays 0 until
		/// InitializeFlowReference runs, so GetFlow yields 0 for any reading before then.
		/// </summary>
		protected double _scaleFactor;
		/// <summary>
		/// Raw value subtracted before scaling in GetFlow, copied from Offset once during
		/// InitializeFlowReference.
		/// </summary>
		protected double _offset;
		
		#region definition of sensor abstract methods
		public abstract void SetLutIndex(byte lutIndex);
		/// <summary>
		/// GetSerialNumber calls this between stopping and restarting continuous measurement.
		/// </summary>
		public abstract ulong ReadChipSerialNumber();
		public abstract ushort[] ReadWholeEeprom();
		#endregion
		#region definition of sensor abstract properties
		/// <summary>
		/// Wait limit for the role methods; it is TimeSpan.Zero until InitializeFlowReference sets
		/// 500 ms, and GetFlow and GetDifferentialPressure cast its total milliseconds to int.
		/// </summary>
		public System.TimeSpan Timeout { get; set; }

		public string FlowUnit
		{
			get
			{
				// The builder capacity and the length passed to the adapter are both 256, so the
				// unit text is written into this preallocated buffer.
				System.Text.StringBuilder unit = new System.Text.StringBuilder(256);
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetFlowUnitString(_Connection.PortHandle, _SlaveAddr, unit, 256));
				return unit.ToString();
			}
		}

		public ushort ScaleFactor
		{
			get
			{
				ushort scaleFactor;
				// Queried from the device on every access; InitializeFlowReference reads it once,
				// GetDifferentialPressure on each call.
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetScaleFactor(_Connection.PortHandle, _SlaveAddr, out scaleFactor));
				return scaleFactor;
			}
		}

		public ushort GetScaleFactorAndUnit(ushort aCommand, out ushort aFlowUnit, out ushort aCrcResult)
		{
			ushort scaleFactor;
			// aCommand is passed through to the device; the scale factor comes back as the return
			// value, the unit and CRC result through out parameters.
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetScaleFactorAndUnit(_Connection.PortHandle, _SlaveAddr, aCommand, out scaleFactor, out aFlowUnit, out aCrcResult));
			return scaleFactor;
		}

		public ushort FlowUnitCode
		{
			get
			{
				ushort flowUnit;
				// Numeric unit code, which InitializeFlowReference hands to FlowUnit.Parse.
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetFlowUnit(_Connection.PortHandle, _SlaveAddr, out flowUnit));
				return flowUnit;
			}
		}

		public MeasureType MeasurementType
		{
			get
			{
				byte measurementType;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetMeasurementType(_Connection.PortHandle, _SlaveAddr, out measurementType));
				// The raw byte is cast to MeasureType without a range check, so an unknown code
				// yields an unnamed enum value.
				return (MeasureType)measurementType;
			}
			set
			{
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetMeasurementType(_Connection.PortHandle, _SlaveAddr, (byte)value));
			}
		}

		public bool Linearization
		{
			get
			{
				byte val;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetLinearization(_Connection.PortHandle, _SlaveAddr, out val));
				// Any nonzero byte counts as enabled; the setter writes exactly 1 or 0.
				return (val != 0);
			}
			set
			{
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetLinearization(_Connection.PortHandle, _SlaveAddr, (byte)(value ? 1 : 0)));
			}
		}

		public bool TotalizatorEnabled
		{
			get
			{
				byte val;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetTotalizatorStatus(_Connection.PortHandle, _SlaveAddr, out val));
				return (val != 0);
			}
			set
			{
				// Passes 0 in the address-type position that the broadcast helpers fill with a
				// SensorCableGenAdrType value; the getter's adapter call has no such argument.
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetTotalizatorStatus(_Connection.PortHandle, 0, _SlaveAddr, (byte)(value ? 1 : 0)));
			}
		}

		public long TotalizatorValue
		{
			get
			{
				long val;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetTotalizatorValue(_Connection.PortHandle, 0, _SlaveAddr, out val));
				return val;
			}
		}

		public uint ExtendedBufferSize
		{
			get
			{
				uint size;
				// Read with address type 0, like the other per-device continuous-measurement
				// calls.
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetExtendedBufferSize(_Connection.PortHandle, 0, _SlaveAddr, out size));
				return size;
			}
		}

		/// <summary>
		/// Same 256-character buffer pattern as FlowUnit.
		/// </summary>
		public string SensorItemNumber
		{
			get
			{
				System.Text.StringBuilder itemnumber = new System.Text.StringBuilder(256);
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorItemNumber(_Connection.PortHandle, _SlaveAddr, itemnumber, 256));
				return itemnumber.ToString();
			}
		}

		public uint SensorSerialNumber
		{
			get
			{
				uint sernum;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorSerialNumber(_Connection.PortHandle, _SlaveAddr, out sernum));
				return sernum;
			}
		}

		public bool IsMeasurementDataUnsigned
		{
			get
			{
				byte val;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetMeasurementDataType(_Connection.PortHandle, _SlaveAddr, out val));
				// Nonzero means the device reports unsigned data; InitializeFlowReference combines
				// this with Linearization to choose signed or unsigned reads.
				return (val != 0);
			}
		}
		
		/// <summary>
		/// The base value is 0; subclasses may override it, and GetDifferentialPressure reads it on
		/// every call while GetFlow uses the copy captured in _offset.
		/// </summary>
		public virtual ushort Offset
		{
			get
			{
				return 0;
			}
		}
		
		#endregion

		#region additional protected methods to read and write a sensor register
		/// <summary>
		/// Raw register access for subclasses; a failing status becomes a SensorCableException.
		/// </summary>
		protected ushort ReadRegister(byte register)
		{
			ushort res;
			SensorCableException.ThrowIfError(SensorCableDllAdapter.ReadSensorRegister(_Connection.PortHandle, _SlaveAddr, register, out res));
			return res;
		}

		protected void WriteRegister(byte register, ushort data)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.WriteSensorRegister(_Connection.PortHandle, _SlaveAddr, register, data));
		} 
		#endregion

		/// <summary>
		/// Only forwards to the base; the scaling fields keep their defaults until
		/// InitializeFlowReference runs.
		/// </summary>
		protected SensorCableFlowSensor(ShdlcConnection aConnection, int aSlaveAddr)
			: base(aConnection, aSlaveAddr)
		{
		}

		#region additional public continuous measurement methods

		public short GetSingleMeasurementSigned(int millisecondsTimeout)
		{
			// Hands the private single-measurement reader and the timeout to WaitForMeasurement;
			// GetDifferentialPressure and GetTemperature call StartSingleMeasurement before this.
			return WaitForMeasurement<short>(ReadSingleMeasurementSigned, millisecondsTimeout);
		}

		public ushort GetSingleMeasurementUnsigned(int millisecondsTimeout)
		{
			return WaitForMeasurement<ushort>(ReadSingleMeasurementUnsigned, millisecondsTimeout);
		}

		/// <summary>
		/// Uses address type 0 and the caller's interval; the role methods restart with interval 0.
		/// </summary>
		public void StartContinuousMeasurement(ushort interval)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StartContinuousMeasurement(_Connection.PortHandle, 0, _SlaveAddr, interval));
		}

		public void StartContinuousMeasurement(ushort interval, byte resolution)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StartContMeasurementWithResolution(_Connection.PortHandle, 0, _SlaveAddr, interval, resolution));
		}

		/// <summary>
		/// The command word goes to the device unchanged; the Adv variants add a parameter word.
		/// </summary>
		public void StartContMeasurementWithCommand(ushort interval, ushort command)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StartContMeasurementWithCommand(_Connection.PortHandle, 0, _SlaveAddr, interval, command));
		}

		public void StartContMeasurementWithCommandAdv(ushort interval, ushort command, ushort paramterWord)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StartContMeasurementWithCommandAdv(_Connection.PortHandle, 0, _SlaveAddr, interval, command, paramterWord));
		}

		public void StartContMeasurementWithParameter(ushort interval, ushort command, byte[] parameter)
		{
			// A null parameter array throws before the device is contacted, and the length is cast
			// to byte, so in an unchecked context 300 bytes would be reported as 44.
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StartContMeasurementWithParameter(_Connection.PortHandle, 0, _SlaveAddr, interval, command, parameter, (byte)parameter.Length));
		}

		public void StartContMeasurementWithParameterAdv(ushort interval, ushort command, byte[] parameter, ushort paramterWord)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StartContMeasurementWithParameterAdv(_Connection.PortHandle, 0, _SlaveAddr, interval, command, parameter, (byte)parameter.Length, paramterWord));
		}

		/// <summary>
		/// This overload sends the trigger command rather than an interval; InitializeFlowReference
		/// and the role methods use the interval-0 overload instead.
		/// </summary>
		public void StartContinuousMeasurement()
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.TriggerContinuousMeasurement(_Connection.PortHandle, 0, _SlaveAddr));
		}

		public bool IsContinuousMeasurementEnabled(out ushort interval)
		{
			byte status;
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetContinuousMeasurementStatus(_Connection.PortHandle, _SlaveAddr, out status, out interval));
			// Any nonzero status means running; the current interval comes back through the out
			// parameter.
			return (status != 0);
		}

		public void StopContinuousMeasurement()
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StopContinuousMeasurement(_Connection.PortHandle, 0, _SlaveAddr));
		}

		public void StopContinuousMeasurementWithCommand(ushort command)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.StopContinuousMeasurementWithCommand(_Connection.PortHandle, 0, _SlaveAddr, command));
		}

		public short GetContinuousMeasurementSigned(int millisecondsTimeout)
		{
			// Reads the latest continuous value through ReadLastMeasurementSigned; GetFlow uses
			// this or the unsigned variant depending on _signed.
			return WaitForMeasurement<short>(ReadLastMeasurementSigned, millisecondsTimeout);
		}

		public short[] GetContinuousMeasurementSignedAllChannels(int millisecondsTimeout)
		{
			// Three slots are reserved for the channel values, and the same array is returned once
			// the read succeeds.
			short[] measurementResult = new short[3];
			// The deadline is computed once, so the timeout covers the whole wait rather than each
			// retry; despite its name the variable holds the end time.
			DateTime startWaiting = DateTime.Now.AddMilliseconds(millisecondsTimeout);

			while (true)
			{
				// The fourth argument is passed as 1, and measurementResult is filled by the
				// adapter.
				var ret = SensorCableDllAdapter.GetLastMeasurementAllChannels(_Connection.PortHandle, 0, _SlaveAddr, 1, measurementResult);
				if (ret == 0)
					return measurementResult;
				// Only return code 1376 keeps the loop polling; every other nonzero code throws at
				// once as a SensorCableException.
				if (ret == 1376)
				{
					// -1 waits forever; any other value, including 0, throws TimeoutException at
					// the first 1376 after the deadline, e.g. 200 ms ends the wait on the first
					// 1376 seen after 200 ms.
					if (millisecondsTimeout != -1)
						if (DateTime.Now > startWaiting)
							throw new TimeoutException("Timeout waiting for measurement");
					// Sleep(0) only yields the rest of the time slice, so the loop polls as fast
					// as the adapter returns.
					System.Threading.Thread.Sleep(0);
				}
				else
					throw new SensorCableException(ret);
			}
		}

		public ushort GetContinuousMeasurementUnsigned(int millisecondsTimeout)
		{
			return WaitForMeasurement<ushort>(ReadLastMeasurementUnsigned, millisecondsTimeout);
		}

		public short GetContinuousMeasurementWithoutClearSigned(int millisecondsTimeout)
		{
			// The without-clear readers call separate adapter functions from the clearing ones;
			// the caller picks which by choosing the method.
			return WaitForMeasurement<short>(ReadLastMeasurementWithoutClearSigned, millisecondsTimeout);
		}

		public ushort GetContinuousMeasurementWithoutClearUnsigned(int millisecondsTimeout)
		{
			return WaitForMeasurement<ushort>(ReadLastMeasurementWithoutClearUnsigned, millisecondsTimeout);
		}

		#endregion

		/// <summary>
		/// Single-word read; the multi-word overload calls this once per word.
		/// </summary>
		public ushort ReadEeprom(ushort eepromAddr)
		{
			ushort data;
			SensorCableException.ThrowIfError(SensorCableDllAdapter.ReadSensorEeprom(_Connection.PortHandle, _SlaveAddr, eepromAddr, out data));
			return data;
		}

		/// <summary>
		/// Virtual so subclasses can change how single words are written; the array overload calls
		/// this one per word.
		/// </summary>
		public virtual void WriteEeprom(ushort eepromAdr, ushort data)
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.WriteSensorEeprom(_Connection.PortHandle, _SlaveAddr, eepromAdr, data));
		}
		
		public virtual void WriteEeprom(ushort startAddress, ushort[] data)
		{
			// Words are written one at a time with no rollback, so a failure midway leaves earlier
			// words written; the ushort cast wraps the address, e.g. start 65535 with i = 1 gives
			// 0.
			for (int i = 0; i < data.Length; ++i)
			{
				WriteEeprom((ushort)(startAddress+i), data[i]);
			}
		}

		public short[] GetContinuousMeasurementsSigned()
		{
			// The adapter writes into at most these 127 slots and reports how many it filled; only
			// that many are copied into the returned array, so an empty buffer yields a
			// zero-length array.
			short[] resultBuffer = new short[127];
			byte bufferLenght;
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetMeasurementBufferSigned(_Connection.PortHandle, 0, _SlaveAddr, resultBuffer, out bufferLenght));
			short[] returnArray = new short[bufferLenght];
			Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);
			return returnArray;
		}

		public ushort[] GetContinuousMeasurementsUnsigned()
		{
			ushort[] resultBuffer = new ushort[127];
			byte bufferLenght;
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetMeasurementBufferUnsigned(_Connection.PortHandle, 0, _SlaveAddr, resultBuffer, out bufferLenght));
			ushort[] returnArray = new ushort[bufferLenght];
			Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);
			return returnArray;
		}

		public short[] GetExtendedBufferSigned()
		{
			short[] resultBuffer = new short[127];
			byte bufferLenght;
			// Same 127-slot pattern as GetContinuousMeasurementsSigned, against the extended
			// buffer whose size ExtendedBufferSize reports.
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetExtendedBufferSigned(_Connection.PortHandle, 0, _SlaveAddr, resultBuffer, out bufferLenght));
			short[] returnArray = new short[bufferLenght];
			Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);
			return returnArray;
		}

		public ushort[] GetExtendedBufferUnsigned()
		{
			ushort[] resultBuffer = new ushort[127];
			byte bufferLenght;
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetExtendedBufferUnsigned(_Connection.PortHandle, 0, _SlaveAddr, resultBuffer, out bufferLenght));
			ushort[] returnArray = new ushort[bufferLenght];
			Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);
			return returnArray;
		}

		/// <summary>
		/// Uses address type 0; ClearBufferBroadcast does the same for several devices.
		/// </summary>
		public void ClearBuffer()
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.ClearBuffer(_Connection.PortHandle, 0, _SlaveAddr));
		}

		public short[] GetInterlacedBufferSigned(out uint NbrOfLostData, out ushort NbrOfRemainingData, out ushort NbrOfInterlacedData)
		{
			short[] resultBuffer = new short[127];
			byte bufferLenght;
			// Besides the values, the adapter reports counts of lost, remaining and interlaced
			// data through the out parameters, which pass straight to the caller.
			SensorCableException.ThrowIfError(SensorCableDllAdapter.GetInterlacedBufferSigned(_Connection.PortHandle, 0, _SlaveAddr, resultBuffer, out bufferLenght, out NbrOfLostData, out NbrOfRemainingData, out NbrOfInterlacedData));
			short[] returnArray = new short[bufferLenght];
			Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);
			return returnArray;
		}

		public void ResetTotalizator()
		{
			SensorCableException.ThrowIfError(SensorCableDllAdapter.ResetTotalizator(_Connection.PortHandle, 0, _SlaveAddr));
		}
		#region definition of common broadcast static methods
		/// <summary>
		/// Sends the start command once with the broadcast address type and slave 0; if that fails
		/// the method returns false with an empty response dictionary. Otherwise each listed
		/// address gets a direct call with interval 0, its status code is stored per address, and
		/// the result is true only when every code was 0.
		/// </summary>
		public static bool StartContinuousMeasurementBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, ushort aInterval)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// Start broadcast
			if (SensorCableDllAdapter.StartContinuousMeasurement(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, aInterval) != 0)
				return false;


			foreach (int addr in aDevicesToGetResponse)
			{
				// Addresses outside 0 to 254 throw a plain Exception and stop the loop, so later
				// addresses get no call.
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.StartContinuousMeasurementBroadcast: one of the device addresses is out of range [0...254].");

				int result_local = Convert.ToInt32(SensorCableDllAdapter.StartContinuousMeasurement(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), 0));

				if (result_local != 0)
					result = false;
				
				// Dictionary.Add throws ArgumentException on a repeated address, so each address
				// may appear only once in aDevicesToGetResponse.
				aDeviceResponse.Add(addr, result_local);
			}
			
			return result;
		}

		public static bool StartContinuousMeasurementBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, ushort aInterval, byte aResolution)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// Start broadcast
			if (SensorCableDllAdapter.StartContMeasurementWithResolution(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, aInterval, aResolution) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.StartContinuousMeasurementBroadcast: one of the device addresses is out of range [0...254].");

				// The direct calls pass 0 for both interval and resolution, not the broadcast
				// values.
				int result_local = Convert.ToInt32(SensorCableDllAdapter.StartContMeasurementWithResolution(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), 0, 0));

				if (result_local != 0)
					result = false;
				
				aDeviceResponse.Add(addr, result_local);
			}
			
			return result;
		}
		
		public static bool StartContinuousMeasurementBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// Start broadcast
			if (SensorCableDllAdapter.TriggerContinuousMeasurement(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0) != 0)
				return false;
			
			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.StartContinuousMeasurementBroadcast: one of the device addresses is out of range [0...254].");
				
				// The per-device call repeats the trigger command with the direct address type.
				int result_local = Convert.ToInt32(SensorCableDllAdapter.TriggerContinuousMeasurement(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr)));

				if (result_local != 0)
					result = false;
				
				aDeviceResponse.Add(addr, result_local);
			}
			
			return result;
		}	
		
		/// <summary>
		/// Counterpart of the start broadcast: one broadcast stop, then a direct stop per listed
		/// address with status codes collected.
		/// </summary>
		public static bool StopContinuousMeasurementBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// Stop broadcast
			if (SensorCableDllAdapter.StopContinuousMeasurement(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.StopContinuousMeasurementBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.StopContinuousMeasurement(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr)));

				if (result_local != 0)
					result = false;
				
				aDeviceResponse.Add(addr, result_local);
			}

			return result;
		}		
		
		public static bool GetContinuousMeasurementSignedBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, short> aMeasurement)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aMeasurement = new Dictionary<int, short>();
			short resultBuffer;

			// The broadcast read's value is discarded; only its status decides whether the
			// per-device loop runs.
			if (SensorCableDllAdapter.GetLastMeasurementSigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, out resultBuffer) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetContinuousMeasurementSignedBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetLastMeasurementSigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), out resultBuffer));

				if (result_local != 0)
					result = false;
				
				aDeviceResponse.Add(addr, result_local);
				// A failed device still gets an entry, with measurement 0, so the code in
				// aDeviceResponse tells a real 0 from a failure.
				aMeasurement.Add(addr, (result_local == 0) ? resultBuffer : (short)0);
			}

			return result;
		}			
		
		public static bool GetContinuousMeasurementUnsignedBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, ushort> aMeasurement)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aMeasurement = new Dictionary<int, ushort>();
			ushort resultBuffer;

			if (SensorCableDllAdapter.GetLastMeasurementUnsigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, out resultBuffer) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetContinuousMeasurementUnsignedBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetLastMeasurementUnsigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), out resultBuffer));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);
				aMeasurement.Add(addr, (result_local == 0) ? resultBuffer : (ushort)0);
			}

			return result;
		}			
		
		public static bool GetContinuousMeasurementsSignedBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, short[]> aMeasurements)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aMeasurements = new Dictionary<int, short[]>();
			// One 127-slot buffer is shared by every device call; each device's data is copied
			// into its own array before the next call overwrites the buffer.
			short[] resultBuffer = new short[127];
			byte bufferLenght;

			if (SensorCableDllAdapter.GetMeasurementBufferSigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, resultBuffer, out bufferLenght) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetContinuousMeasurementsSignedBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetMeasurementBufferSigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), resultBuffer, out bufferLenght));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);

				short[] returnArray = new short[bufferLenght];
                Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);

				// Devices whose call failed map to null instead of an array.
				aMeasurements.Add(addr, (result_local == 0) ? returnArray : null);
			}

			return result;
		}			
		
		public static bool GetContinuousMeasurementsUnsignedBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, ushort[]> aMeasurements)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aMeasurements = new Dictionary<int, ushort[]>();
			ushort[] resultBuffer= new ushort[127];
			byte bufferLenght;

			if (SensorCableDllAdapter.GetMeasurementBufferUnsigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, resultBuffer, out bufferLenght) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetContinuousMeasurementsUnsignedBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetMeasurementBufferUnsigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), resultBuffer, out bufferLenght));
				
				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);

				ushort[] returnArray = new ushort[bufferLenght];
                Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);

				aMeasurements.Add(addr, (result_local == 0) ? returnArray : null);
			}

			return result;
		}	
		
		public static bool GetExtendedBufferSignedBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, short[]> aMeasurements)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aMeasurements = new Dictionary<int, short[]>();
			short[] resultBuffer = new short[127];
			byte bufferLenght;

			// Extended-buffer counterpart of GetContinuousMeasurementsSignedBroadcast, with the
			// same broadcast-then-direct pattern and null for failed devices.
			if (SensorCableDllAdapter.GetExtendedBufferSigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, resultBuffer, out bufferLenght) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetContinuousMeasurementsSignedBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetExtendedBufferSigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), resultBuffer, out bufferLenght));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);

				short[] returnArray = new short[bufferLenght];
                Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);

				aMeasurements.Add(addr, (result_local == 0) ? returnArray : null);
			}

			return result;
		}			
		
		public static bool GetExtendedBufferUnsignedBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, ushort[]> aMeasurements)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aMeasurements = new Dictionary<int, ushort[]>();
			ushort[] resultBuffer= new ushort[127];
			byte bufferLenght;

			if (SensorCableDllAdapter.GetExtendedBufferUnsigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, resultBuffer, out bufferLenght) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetContinuousMeasurementsUnsignedBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetExtendedBufferUnsigned(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), resultBuffer, out bufferLenght));
				
				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);

				ushort[] returnArray = new ushort[bufferLenght];
                Array.ConstrainedCopy(resultBuffer, 0, returnArray, 0, bufferLenght);

				aMeasurements.Add(addr, (result_local == 0) ? returnArray : null);
			}

			return result;
		}	
		
		public static bool ClearBufferBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// Clears buffers by broadcast, then repeats the clear for each listed device directly,
			// recording each status code.
			if (SensorCableDllAdapter.ClearBuffer(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.ResetTotalizatorBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.ClearBuffer(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr)));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);
			}

			return result;
		}
		
		public static bool SetTotalizatorStatusBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, bool aEnabled )
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// aEnabled is sent as 1 or 0 in the broadcast command.
			if (SensorCableDllAdapter.SetTotalizatorStatus(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, (aEnabled == true) ? (Byte)1 : (Byte)0 ) != 0)
				return false;
			
			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.SetTotalizatorStatusBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.SetTotalizatorStatus(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr), 0));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);
			}

			return result;
		}		
		
		public static bool ResetTotalizatorBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();

			// Resets totalizators by broadcast, then issues a direct reset to each listed address
			// and records its status.
			if (SensorCableDllAdapter.ResetTotalizator(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0) != 0)
				return false;
			
			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.ResetTotalizatorBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.ResetTotalizator(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr)));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);
			}

			return result;
		}
		
		public static bool GetTotalizatorValueBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse, out Dictionary<int, long> aValue)
		{
			bool result = true;
			aDeviceResponse = new Dictionary<int, int>();
			aValue = new Dictionary<int, long>();
			long resultBuffer;

			if (SensorCableDllAdapter.GetTotalizatorValue(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_BROADCAST, 0, out resultBuffer) != 0)
				return false;

			foreach (int addr in aDevicesToGetResponse)
			{
				if (addr < 0 || addr > 254)
					throw new Exception("ShdlcDevice.GetTotalizatorValueBroadcast: one of the device addresses is out of range [0...254].");
				
				int result_local = Convert.ToInt32(SensorCableDllAdapter.GetTotalizatorValue(aConnection.PortHandle, (Byte)SensorCableGenAdrType.ADR_TYPE_DIRECT, Convert.ToByte(addr),out resultBuffer));

				if (result_local != 0)
					result = false;

				aDeviceResponse.Add(addr, result_local);
				// Failed devices get a value of 0, so check aDeviceResponse before trusting a 0.
				aValue.Add(addr, (result_local == 0) ? resultBuffer : (long)0);
			}

			return result;
		}  
		#endregion
		
		#region role implementation
		
		/// <summary>
		/// Never throws: any exception is caught, stored in _error, and null is returned with the
		/// state set to Error.
		/// </summary>
		public double? GetFlow()
		 {			 
			 double? result = null;
			 
			 try
			 {
				 _driverState = DevDriverState.Busy;
				 
				 // The reading's type follows _signed from InitializeFlowReference, and the wait
				 // is Timeout in whole milliseconds.
				 if( _signed )
				 	result = GetContinuousMeasurementSigned((int)Timeout.TotalMilliseconds);
				 else
				 	result = GetContinuousMeasurementUnsigned((int)Timeout.TotalMilliseconds);

				 // Converts raw counts to flow units, e.g. raw 1000 with _offset 0 and
				 // _scaleFactor 0.002 gives 2.0.
				 result = ((result - _offset) * _scaleFactor);
				 
				 _driverState = DevDriverState.Ready;
			 }
			 catch (Exception e)
			 {
				 _error = e;
				 _driverState = DevDriverState.Error;
			 }
			 
			 return result;
		 }
		
		/// <summary>
		/// Declared for the role interface; nothing in this class raises it.
		/// </summary>
		public event DevLogEventDelegate DevLogEvent;
		
		/// <summary>
		/// Stops continuous measurement if it is running, takes one unsigned single-shot reading
		/// and scales it; like GetFlow it returns null and records the error on any exception, and
		/// it does not restart continuous measurement.
		/// </summary>
		public double? GetDifferentialPressure()
		 {			 
			 double? result = null;
			 
			 try
			 {
				 _driverState = DevDriverState.Busy;
				 
				 ushort unused;
				 if( IsContinuousMeasurementEnabled( out unused ) )
				 {
				 	StopContinuousMeasurement();
				 }
				 
				 // Do single shot
				 StartSingleMeasurement();

				 result = GetSingleMeasurementUnsigned((int)Timeout.TotalMilliseconds);
				 // This divides by the device's ScaleFactor read now and subtracts the current
				 // Offset, e.g. raw 3000 with Offset 0 and ScaleFactor 60 gives 50.0; a
				 // ScaleFactor of 0 gives infinity or NaN rather than an exception, since the
				 // arithmetic is in double.
				 result = ((result-Offset)/ScaleFactor);
				 
				 _driverState = DevDriverState.Ready;
			 }
			 catch (Exception e)
			 {
				 _error = e;
				 _driverState = DevDriverState.Error;
			 }
			 
			 return result;
		 }

		/// <summary>
		/// Builds an identifier from the slave address and the base class's Sensor value, e.g.
		/// address 3 gives a string starting with SHDLC:3:.
		/// </summary>
		public string GetDeviceID() 
		{
			return "SHDLC:" + _SlaveAddr + ":" + Sensor;
		}

		public DevDriverState GetDriverState()
		{
			return _driverState;
		}

		public Exception GetError()
		{
			return _error;
		}
		
		/// <summary>
		/// Stops continuous measurement if it is running; unlike the role methods, any failure here
		/// propagates to the caller.
		/// </summary>
		public void Dispose()
		{
		   ushort unused;
		   if( IsContinuousMeasurementEnabled( out unused ) )
		   {
		   	StopContinuousMeasurement();
		   }
		}

		/// <summary>
		/// Switches the sensor into temperature mode for one signed single-shot reading and always
		/// switches back to flow mode with continuous measurement restarted at interval 0, even if
		/// it was off before; errors are recorded and null is returned.
		/// </summary>
		public double? GetTemperature()
		 {
			 double? result = null;
			 
			 try
			 {
				 _driverState = DevDriverState.Busy;
				 
				 ushort unused;
				 if (IsContinuousMeasurementEnabled(out unused))
				 {
				 	StopContinuousMeasurement();
				 }

				 // Wait until sensor is not busy anymore!
				 DateTime startTime = DateTime.Now;
				 // Spins on SensorBusy with no sleep until it clears or Timeout elapses; the
				 // timeout throws and is recorded by the outer catch.
				 while (SensorBusy)
				 {
					if ((DateTime.Now - startTime) > Timeout)
						throw new SensorCableException("Timeout while waiting for sensor to stop continuous measurement");
				 }
				 
				 // Read temperature
				 MeasurementType = MeasureType.Temperature;
				 try
				 {
				 	StartSingleMeasurement();
				 	// Uses a fixed 100 ms wait instead of Timeout.
				 	result = GetSingleMeasurementSigned(100);
				 }
				 finally
				 {
				 	// Return to normal mode
				 	MeasurementType = MeasureType.Flow;
				 	// If restoring the mode or restarting throws, that exception replaces any from
				 	// the reading and is the one stored in _error.
				 	StartContinuousMeasurement(0);
				 }
				 
				 _driverState = DevDriverState.Ready;
			 }
			 catch (Exception e)
			 {
				 _error = e;
				 _driverState = DevDriverState.Error;
			 }
			 
			 return result;
		 }

		/// <summary>
		/// Same stop, wait and restart sequence as GetTemperature around the subclass's
		/// ReadChipSerialNumber; the serial comes back as a decimal string, or null on failure.
		/// </summary>
		public string GetSerialNumber()
		 {
			 string result = null;
			 
			 try
			 {
				 _driverState = DevDriverState.Busy;
				 
				 ushort unused;
				 if( IsContinuousMeasurementEnabled( out unused ) )
				 {
				 	StopContinuousMeasurement();
				 }
				 
				 // Wait until sensor is not busy anymore!
				 DateTime startTime = DateTime.Now;
				 while (SensorBusy)
				 {
					if ((DateTime.Now - startTime) > Timeout)
						throw new SensorCableException("Timeout while waiting for sensor to stop continuous measurement");
				 }
				 
				 try
				 {
				 	// Read chip Serial number
				 	result = ReadChipSerialNumber().ToString();
				 }
				 finally
				 {
				 	// Return to normal mode
				 	StartContinuousMeasurement(0);
				 }
				 
				 _driverState = DevDriverState.Ready;
			 }
			 catch (Exception e)
			 {
				 _error = e;
				 _driverState = DevDriverState.Error;
			 }

			 return result;
		 }

		/// <summary>
		/// Prepares the object for GetFlow: sets a 500 ms Timeout, resets the device, reads the
		/// data format, derives the scale factor and offset, and starts continuous measurement.
		/// </summary>
		public void InitializeFlowReference()
		{
			Timeout = TimeSpan.FromMilliseconds(500);
			this.Reset();
			
			bool measurementDataUnsigned = false;
			bool linearization = true;
			
			try
			{
				// At power up, it is mandatory to wait 250 ms after reset, powerup or wake-up.
				System.Threading.Thread.Sleep(1000);

				// If either read throws ShdlcException the defaults stay, signed data with
				// linearization on, which makes _signed true; other exception types propagate.
				measurementDataUnsigned = IsMeasurementDataUnsigned;
				linearization = Linearization;
			}
			catch (ShdlcException)
			{
				// ignore control exception and keep default
			}
		
			// Signed reads are used only for signed data with linearization on; e.g. signed data
			// with linearization off gives _signed false.
			_signed = !measurementDataUnsigned && linearization;
			
			Melmevan.Calc.FlowUnit flowUnit = Melmevan.Calc.FlowUnit.Parse(FlowUnitCode);
			// The unit's conversion factor is divided by the device scale factor, e.g. a factor of
			// 1 with ScaleFactor 500 gives 0.002 per raw count; these reads sit outside the try,
			// so their failures propagate.
			_scaleFactor = flowUnit.GetConversionFactor() / this.ScaleFactor;
			// Offset is captured once here, so GetFlow does not see a different override value
			// until this runs again.
			_offset = this.Offset;
			
			// Starts the continuous measurement that GetFlow reads from.
			StartContinuousMeasurement(0);
		}
		
		/// <summary>
		/// Read a part of the eeprom.
		/// </summary>
		/// <param name="startAddress">The start address in the eeprom of the data to read</param>
		/// <param name="nbOfWords">The number of 16 bit words to read</param>
		/// <returns>The content of the EEPROM in numberOfWords unsigned 16 bits words wide array.</returns>
		public virtual ushort[] ReadEeprom(ushort startAddress, ushort nbOfWords)
		{
			// nbOfWords of 0 returns an empty array; each word is one device call through the
			// single-word ReadEeprom, and addresses wrap past 65535 through the ushort cast.
			ushort[] data = new ushort[nbOfWords];
			
			for (int i = 0; i < nbOfWords; ++i)
			{
				data[i] = ReadEeprom((ushort)(startAddress + i));
			}
			
			return data;
		}
		
		#endregion

		// this the helper interface class used as wrapper to give acces to additional protected methods
		// additional to SensorCableDevice class.
		void ISensorCableFlowSensor.Reset()
		{
			this.Reset();
		}

		/// <summary>
		/// These readers return the adapter's raw status instead of throwing, so the caller decides
		/// how to treat each code; the single-shot readers take no address-type argument, while the
		/// last-value readers pass 0.
		/// </summary>
		private uint ReadSingleMeasurementSigned(out short measureResult)
		{
			return SensorCableDllAdapter.GetSingleMeasurementSigned(_Connection.PortHandle, _SlaveAddr, out measureResult);
		}

		private uint ReadSingleMeasurementUnsigned(out ushort measureResult)
		{
			return SensorCableDllAdapter.GetSingleMeasurementUnsigned(_Connection.PortHandle, _SlaveAddr, out measureResult);
		}

		private uint ReadLastMeasurementSigned(out short measureResult)
		{
			return SensorCableDllAdapter.GetLastMeasurementSigned(_Connection.PortHandle, 0, _SlaveAddr, out measureResult);
		}

		private uint ReadLastMeasurementUnsigned(out ushort measureResult)
		{
			return SensorCableDllAdapter.GetLastMeasurementUnsigned(_Connection.PortHandle, 0, _SlaveAddr, out measureResult);
		}

		private uint ReadLastMeasurementWithoutClearSigned(out short measureResult)
		{
			return SensorCableDllAdapter.GetLastMeasurementWithoutClearSigned(_Connection.PortHandle, 0, _SlaveAddr, out measureResult);
		}

		private uint ReadLastMeasurementWithoutClearUnsigned(out ushort measureResult)
		{
			return SensorCableDllAdapter.GetLastMeasurementWithoutClearUnsigned(_Connection.PortHandle, 0, _SlaveAddr, out measureResult);
		}
	}
}
