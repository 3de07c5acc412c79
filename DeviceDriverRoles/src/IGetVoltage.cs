/*
 * Device role that returns a voltage reading as a nullable float.
 */
namespace DeviceDriverRoles
{
    public interface IGetVoltage : IDeviceRole
    {
        float? GetVoltage();
    }
}
