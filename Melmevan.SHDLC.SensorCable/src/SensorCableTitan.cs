/*
 * Drives a Titan flow sensor on top of SensorCableFlowSensor. The calibration-field,
 * factory-settings, heater and bus-mode properties call the matching driver get or set and pass
 * the code to ThrowIfError. EEPROM helpers compute word addresses as field number × 0x300 plus a
 * fixed offset. The write-and-verify methods write a word, read it back and throw on a mismatch.
 * SetLutIndex must stop measurement, wait for the sensor to go idle, switch the field and
 * recompute the scale factor before it restarts continuous measurement.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Melmevan.SHDLC.SensorCable
{
	public class SensorCableTitan : SensorCableFlowSensor, ISensorCableTitan
	{
		#region HeaterMode enum

		/// <summary>
		/// The byte value is what SetHeaterMode receives. A byte read back outside 0 to 2 still
		/// casts without error.
		/// </summary>
		public enum HeaterMode : byte
		{
			AlwaysOff = 0,
			AlwaysOn = 1,
			OnlyOnForMeasurement = 2
		}

		#endregion

		/// <summary>
		/// EEPROM word addresses holding each register's default value, all below 0x300 and
		/// therefore inside field 0. IdRegister has no entry, so the default-register methods throw
		/// KeyNotFoundException for it.
		/// </summary>
		private readonly Dictionary<TitanRegister, ushort> DEFAULT_REGISTER_ADDRESSES =
			new Dictionary<TitanRegister, ushort>
			{
				{ TitanRegister.UserRegister,       0x02C0 },
				{ TitanRegister.AdvUserRegister,    0x02C1 },
				{ TitanRegister.ReadOnlyRegister1,  0x02C2 },
				{ TitanRegister.ReadOnlyRegister2,  0x02E0 },
				{ TitanRegister.HiddenRegister1,    0x02E1 },
				{ TitanRegister.HiddenRegister2,    0x02E2 }
			};

		/// <summary>
		/// The type is written only when it differs, so an already matching Titan is not
		/// reconfigured.
		/// </summary>
		public SensorCableTitan(ShdlcConnection aConnection, int aSlaveAddr)
			: base(aConnection, aSlaveAddr)
		{
			if (Sensor != SensorType.Titan)
				Sensor = SensorType.Titan;
		}

		public byte CalibField
		{
			get
			{
				byte result;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetCalibField(_Connection.PortHandle,
				                                                                      _SlaveAddr, out result));
				return result;
			}
			set
			{
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetCalibField(_Connection.PortHandle,
				                                                                      _SlaveAddr, value));
			}
		}

		public byte FactorySettings
		{
			get
			{
				byte result;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetFactorySettings(
					                                 _Connection.PortHandle, _SlaveAddr, out result));
				return result;
			}
			set
			{
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetFactorySettings(
					                                 _Connection.PortHandle, _SlaveAddr, value));
			}
		}

		public HeaterMode HeaterModus
		{
			get
			{
				byte result;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetHeaterMode(_Connection.PortHandle,
				                                                                      _SlaveAddr, out result));
				return (HeaterMode)result;
			}
			set
			{
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetHeaterMode(_Connection.PortHandle,
					                                 _SlaveAddr, (byte)value));
			}
		}

		public string SensorPartName
		{
			get
			{
				// The capacity and the size argument are both 256, so the driver is never told it
				// has more room than the builder holds.
				var sb = new StringBuilder(256);
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorPartName(
					                                 _Connection.PortHandle, _SlaveAddr, sb, 256));
				return sb.ToString();
			}
		}

		public bool MasterHoldDisabled
		{
			get
			{
				byte result;
				SensorCableException.ThrowIfError(SensorCableDllAdapter.GetBusMode(_Connection.PortHandle,
				                                                                   _SlaveAddr, out result));
				return result != 0;
			}
			set
			{
				SensorCableException.ThrowIfError(SensorCableDllAdapter.SetBusMode(
					                                 _Connection.PortHandle, _SlaveAddr,
					                                 value ? (byte)1 : (byte)0));
			}
		}

		/// <summary>
		/// Reads the flow offset word of the active field from EEPROM. For field 2 that is 0x2BE +
		/// 2 × 0x300 = 0x8BE. CalibField is fetched from the device on every get.
		/// </summary>
		public override ushort Offset
		{
			get
			{
				var lut = CalibField;
				var address = (ushort)(ADDRESS_OFFSET_FLOW + lut * SIZE_CALIBRATION_FIELD);
				return ReadEeprom(address, 1)[0];
			}
		}

		/// <summary>
		/// TitanRegister values follow declaration order, so IdRegister is sent as 4 and
		/// HiddenRegister1 as 5.
		/// </summary>
		public ushort ReadRegister(TitanRegister register)
		{
			return ReadRegister((byte)register);
		}

		public void WriteRegister(TitanRegister register, ushort data)
		{
			WriteRegister((byte)register, data);
		}

		public void StartAutoDetectionMeasurement(ushort aTriggerLimit, uint aMeasurementDurationMs, byte aPowerMode,
		                                          ushort aSearchIntervalMs, byte aSearchResolution,
		                                          ushort aMeasurementIntervalMs, byte aMeasurementResolution,
		                                          ushort aPulseConfirmationPeriodMs)
		{
			SensorCableException.ThrowIfError(
				SensorCableDllAdapter.StartAutoDetectionMeasurement(
					_Connection.PortHandle, _SlaveAddr, aTriggerLimit, aMeasurementDurationMs, aPowerMode,
					aSearchIntervalMs, aSearchResolution, aMeasurementIntervalMs, aMeasurementResolution,
					aPulseConfirmationPeriodMs));
		}

		public void StartStandardAutoDetectionMeasurement(ushort aTriggerLimit, uint aMeasurementDurationMs)
		{
			SensorCableException.ThrowIfError(
				SensorCableDllAdapter.StartStandardAutoDetectionMeasurement(
					_Connection.PortHandle, _SlaveAddr, aTriggerLimit, aMeasurementDurationMs));
		}

		public ushort[] GetAdvancedMeasurementConfigurations()
		{
			// A fresh 19-word array is allocated on each call and filled by the driver.
			var configuration = new ushort[19];
			SensorCableException.ThrowIfError(
				SensorCableDllAdapter.GetAdvancedMeasurementConfigurations(_Connection.PortHandle, _SlaveAddr,
				                                                           configuration));
			return configuration;
		}

		public void SetAdvancedMeasurementConfigurations(ushort[] aConfiguration)
		{
			// Validated before the driver call because the array carries no length and must match
			// the 19 words the getter uses.
			if (aConfiguration == null || aConfiguration.Length != 19)
				throw new ArgumentException("Configuration must have a length of 19");
			SensorCableException.ThrowIfError(
				SensorCableDllAdapter.SetAdvancedMeasurementConfigurations(_Connection.PortHandle, _SlaveAddr,
				                                                           aConfiguration));
		}

		#region EEPROM

		/// <summary>
		/// Word addresses below 0x300 lie in field 0. They are shifted by field ×
		/// SIZE_CALIBRATION_FIELD wherever a method works on another field.
		/// </summary>
		private const ushort FIELD_LENGTH = 0x300;
		private const ushort HEALTH_WORD_ADDRESS = 0x2FF;
		private const ushort SIGNED_SELECTOR = 0x2B8;
		private const ushort BOUNDARY_VALUES_TEMP = 0x2B9;
		private const ushort CALIBRATION_NUMBER_ADDRESS = 0x2F8;
		private const ushort SCALE_FACTOR_FLOW_ADDRESS = 0x2B6;
		private const ushort SCALE_FACTOR_TEMP_ADDRESS = 0x2BD;
		private const ushort FLOW_UNIT_ADDRESS = 0x2B7;
		private const ushort CHIP_STATUS_ADDRESS = 0x2FA;
		private const ushort ERP_NUMBER_ADDRESS = 0x2F2;
		private const ushort ARTICLE_CODE_ADDRESS = 0x2E8;
		private const ushort ARTICLE_CODE_LENGTH = 0x0A;
		private const ushort ADDRESS_CHIP_ID = 0x2E4;
		private const ushort FACTORY_SETTINGS_ADDRESS = 0x2A0;
		private const ushort FACTORY_SETTINGS_LENGTH = 0x04;
		private const ushort FACTORY_SETTINGS_FLOW_OFFSET = 0x00;
		private const ushort FACTORY_SETTINGS_TEMP_OFFSET = 0x02;
		private const int SIZE_CALIBRATION_FIELD = 0x300;
		private const int ADDRESS_OFFSET_FLOW = 0x2BE;

		#region Factory Settings

		public ushort[] ReadFactorySettings(int calibFieldNumber, int factorySettingsNumber)
		{
			// Sets lie four words apart, but only three words are read. Field 1, set 2 gives 0x300
			// + 0x2A0 + 8 = 0x5A8, so words 0x5A8 to 0x5AA are read. The int sum is cast to ushort
			// and must stay below 0x10000.
			var address =
				SIZE_CALIBRATION_FIELD * calibFieldNumber + FACTORY_SETTINGS_ADDRESS + factorySettingsNumber * 4;
			var settings = ReadEeprom((ushort)address, 3);
			return settings;
		}

		public void WriteAndVerifyFactorySettings(ushort[] data, int calibFieldNumber, int factorySettingsNumber)
		{
			// Exactly three words are accepted, matching ReadFactorySettings. A null array fails
			// on Length before anything is written.
			if (data.Length != 3)
				throw new Exception("Factory settings data should consist of 3 words.");

			var address =
				SIZE_CALIBRATION_FIELD * calibFieldNumber + FACTORY_SETTINGS_ADDRESS + factorySettingsNumber * 4;

			// Each word is written and verified on its own, so a mismatch throws after the earlier
			// words are already stored.
			for (ushort i = 0; i < 3; i++)
				WriteAndVerifyEeprom((ushort)(address + i), data[i]);
		}

		#endregion

		#region Registers
		public void WriteAndVerifyRegister(TitanRegister register, ushort data)
		{
			WriteRegister(register, data);

			var returnData = ReadRegister(register);

			if (returnData != data)
				throw new Exception("Writing to register failed");
		}

		public void WriteAndVerifyEeprom(ushort addr, ushort data)
		{
			WriteEeprom(addr, data);

			var returnData = ReadEeprom(addr);

			if (returnData != data)
				throw new Exception("Writing to EEPROM failed");
		}

		/// <summary>
		/// Writes only the stored default, not the live register, and does not read it back.
		/// </summary>
		public void WriteDefaultRegister(TitanRegister register, ushort data)
		{
			WriteEeprom(DEFAULT_REGISTER_ADDRESSES[register], data);
		}

		public void WriteAndVerifyDefaultRegister(TitanRegister register, ushort data)
		{
			WriteAndVerifyEeprom(DEFAULT_REGISTER_ADDRESSES[register], data);
		}

		public ushort ReadDefaultRegister(TitanRegister register)
		{
			return ReadEeprom(DEFAULT_REGISTER_ADDRESSES[register]);
		}

		#endregion

		public ushort ReadChipStatus()
		{
			return ReadEeprom(CHIP_STATUS_ADDRESS);
		}

		public override ulong ReadChipSerialNumber()
		{
			// Reads 8 / 2 = 4 words from 0x2E4 and joins them with the most significant word
			// first. The words 0x0001, 0x0002, 0x0003, 0x0004 give 0x0001000200030004.
			var data = ReadEeprom(ADDRESS_CHIP_ID, (ushort)(sizeof(ulong) / sizeof(ushort)));
			var sn = ((ulong)data[0] << 48) | ((ulong)data[1] << 32) | ((ulong)data[2] << 16) | data[3];

			return sn;
		}

		public override void SetLutIndex(byte lutIndex)
		{
			// Spins with Sleep(0) until SensorBusy clears. There is no timeout, so a sensor that
			// stays busy blocks here.
			StopContinuousMeasurement();
			while (SensorBusy)
				Thread.Sleep(0);

			// The field is switched only while idle. FlowUnitCode and ScaleFactor are read after
			// the switch, so _scaleFactor is recomputed before measurement restarts.
			CalibField = lutIndex;

			var flowUnit = Melmevan.Calc.FlowUnit.Parse(FlowUnitCode);
			_scaleFactor = flowUnit.GetConversionFactor() / ScaleFactor;

			StartContinuousMeasurement(0);
		}

		public override ushort[] ReadWholeEeprom()
		{
			// Reads 0x1000 = 4096 words from address 0, which spans more than five 0x300-word
			// fields.
			return ReadEeprom(0x00, 0x1000);
		}

		public override ushort[] ReadEeprom(ushort startAddress, ushort nbOfWords)
		{
			// Firmware newer than 1.5 reads the whole block in one MemReadData16 call with memory
			// type 2. Older firmware falls back to the base implementation.
			if (!IsFirmwareOnDeviceNewerThan(1, 5))
				return base.ReadEeprom(startAddress, nbOfWords);

			var data = new ushort[nbOfWords];
			SensorCableException.ThrowIfError(SensorCableDllAdapter.MemReadData16(_Connection.PortHandle,
				                                                                  _SlaveAddr,
				                                                                  2,
				                                                                  startAddress, nbOfWords,
				                                                                  data));
			return data;
		}

		#endregion

		/// <summary>
		/// Maps the interface's Reset onto the inherited Reset.
		/// </summary>
		void ISensorCableFlowSensor.Reset() => Reset();
	}
}
