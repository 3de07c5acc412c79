/*
 * Ports are created from a bit range as inputs or outputs, then read or written as long values.
 */
namespace DeviceDriverRoles
{
    public interface IDigitalIOPorts : IDeviceRole
    {
        void CreateOutputPort(short firstBit, short lastBit);
        void CreateInputPort(short firstBit, short lastBit);
        
        void WriteIOPort(short port, long val);
        long ReadIOPort(short port);
    }
}
