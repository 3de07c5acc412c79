/*
 * Returns temperature deviation as a nullable double; it is not derived from IDeviceRole.
 */
namespace DeviceDriverRoles
{
    public interface IGetTemperatureDeviation
    {
        double? GetTemperatureDeviation();
    }
}
