/*
 * Extends the flow-sensor contract with Titan access: factory-settings blocks addressed by
 * calibration field and set number, register and EEPROM writes checked by read-back, default
 * register values kept in EEPROM, and heater, calibration-field and part-name properties. It uses
 * the HeaterMode enum nested in SensorCableTitan.
 */
namespace Melmevan.SHDLC.SensorCable
{
	public interface ISensorCableTitan : ISensorCableFlowSensor
	{
		#region Factory Settings
		ushort[] ReadFactorySettings(int calibFieldNumber, int factorySettingsNumber);
		void WriteAndVerifyFactorySettings(ushort[] data, int calibFieldNumber, int factorySettingsNumber);
		#endregion

		#region Registers
		void WriteAndVerifyRegister(TitanRegister register, ushort data);
		void WriteAndVerifyEeprom(ushort addr, ushort data);
		void WriteAndVerifyDefaultRegister(TitanRegister register, ushort data);
		ushort ReadDefaultRegister(TitanRegister register);
		SensorCableTitan.HeaterMode HeaterModus { get; set; }
		ushort ReadRegister(TitanRegister register);
		void WriteRegister(TitanRegister register, ushort data);
		#endregion

		#region Properties

		string SensorPartName { get; }
		byte CalibField { get; set; }
		byte FactorySettings { get; set; }
		#endregion

		ushort ReadChipStatus();
	}
}
