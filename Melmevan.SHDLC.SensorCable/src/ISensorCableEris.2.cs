namespace Melmevan.SHDLC.SensorCable
{
	public interface ISensorCableEris : ISensorCableFlowSensor
	{
		string SensorPartName { get; }
	}
}
