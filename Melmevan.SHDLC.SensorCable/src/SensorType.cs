/*
 * Sensor families. The device constructors set Titan, Elara or Yushan.
 */
namespace Melmevan.SHDLC.SensorCable
{
	public enum SensorType : byte
	{
		Titan = 0,
		Elara = 1,
		Atlas = 2,
		Eris = 3,
		Yushan = 4,
		SHT35 = 5,
		SDP3x = 6
	}
}
