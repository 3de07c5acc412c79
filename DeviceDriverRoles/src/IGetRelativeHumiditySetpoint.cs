/*
 * Device role that returns the relative humidity setpoint as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetRelativeHumiditySetpoint : IDeviceRole
    {
        double? GetRelativeHumiditySetpoint();
    }
}
