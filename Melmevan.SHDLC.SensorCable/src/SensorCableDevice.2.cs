namespace Melmevan.SHDLC.SensorCable
{
}
