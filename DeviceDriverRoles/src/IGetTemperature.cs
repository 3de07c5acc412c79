/*
 * Device role that returns a temperature reading as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetTemperature : IDeviceRole
    {
        double? GetTemperature();
    }
}
