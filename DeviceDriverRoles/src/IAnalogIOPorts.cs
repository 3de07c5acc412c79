/*
 * Analog channel access: nullable reads, voltage writes, and all readings keyed by int channel.
 */
using System.Collections.Generic;

namespace DeviceDriverRoles
{
    public interface IAnalogIOPorts : IDeviceRole
    {
        float? ReadIOPort(short channel);
        void WriteIOPort(short channel, float voltage);
        Dictionary<int, float> ReadAllChannels();
    }
}
