/*
 * Register selectors numbered 0 to 6 in declaration order, sent as a byte.
 */
namespace Melmevan.SHDLC.SensorCable
{
	public enum TitanRegister : byte
	{
		UserRegister,
		AdvUserRegister,
		ReadOnlyRegister1,
		ReadOnlyRegister2,
		IdRegister,
		HiddenRegister1,
		HiddenRegister2
	}
}
