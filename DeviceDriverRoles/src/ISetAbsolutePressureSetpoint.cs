/*
 * Device role that sets the absolute pressure setpoint as a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetAbsolutePressureSetpoint : IDeviceRole
    {
        void SetAbsolutePressureSetpoint(double pressure);
    }
}
