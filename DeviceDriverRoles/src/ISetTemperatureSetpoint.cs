/*
 * Device role that sets the temperature setpoint; IHumidityGenerator inherits it.
 */
namespace DeviceDriverRoles
{
    public interface ISetTemperatureSetpoint : IDeviceRole
    {
        void SetTemperatureSetpoint(double aTemperature);
    }
}
