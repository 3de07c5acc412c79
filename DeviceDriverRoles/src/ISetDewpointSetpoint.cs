/*
 * Device role that sets the dewpoint setpoint from a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetDewpointSetpoint : IDeviceRole
    {
        void SetDewpointSetpoint(double aDewpointSetpoint);
    }
}
