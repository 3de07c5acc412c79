/*
 * Device role that returns the temperature setpoint as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetTemperatureSetpoint : IDeviceRole
    {
        double? GetTemperatureSetpoint();
    }
}
