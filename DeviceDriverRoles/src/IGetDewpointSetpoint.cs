/*
 * Device role that returns the dewpoint setpoint as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetDewpointSetpoint : IDeviceRole
    {
        double? GetDewpointSetpoint();
    }   
}
