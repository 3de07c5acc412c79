/*
 * Sets the saturation temperature setpoint; unlike its neighbours, it is not an IDeviceRole.
 */
namespace DeviceDriverRoles
{
    public interface ISetSaturationTemperatureSetpoint
    {
        void SetSaturationTemperatureSetpoint(double aTemperature);
    }
}
