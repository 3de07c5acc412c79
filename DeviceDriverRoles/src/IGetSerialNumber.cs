/*
 * Device role that returns the device's serial number as a string.
 */
namespace DeviceDriverRoles
{
    public interface IGetSerialNumber : IDeviceRole
    {
        string GetSerialNumber();
    }
}
