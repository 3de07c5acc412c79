/*
 * Register numbers 0 to 19 for an Atlas sensor, sent as one byte. They mostly come in numbered
 * pairs of user, advanced, read-only, hidden and factory-settings registers.
 */
namespace Melmevan.SHDLC.SensorCable
{
	public enum AtlasRegister : byte
	{
		UserRegister1 = 0,
		UserRegister2 = 1,
		AdvUserRegister1 = 2,
		AdvUserRegister2 = 3,
		ReadOnlyRegister1 = 4,
		ReadOnlyRegister2 = 5,
		HiddenRegister1 = 6,
		HiddenRegister2 = 7,
		FlowFactorySettings1 = 8,
		FlowFactorySettings2 = 9,
		TempFactorySettings1 = 10,
		TempFactorySettings2 = 11,
		XpdRegister = 12,
		CtrlRegister = 13,
		FlowRegister = 14,
		TempRegister = 15,
		D2FCorrectionRegister = 16,
		RelHumidityRegister = 17,
		MeasureStatusRegister = 18,
		IdRegister = 19
	}
}
