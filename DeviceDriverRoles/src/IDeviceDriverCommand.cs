/*
 * Declares a parameterless command delegate and IDeviceRole, the common base of most roles: device
 * ID, state, last error and log event.
 */
using System;

namespace DeviceDriverRoles
{
    public delegate void DeviceDriverCommandDelegate();
    public interface IDeviceRole
    {
        string GetDeviceID();

        DevDriverState GetDriverState();

        Exception GetError();

        event DevLogEventDelegate DevLogEvent;

    }
}
