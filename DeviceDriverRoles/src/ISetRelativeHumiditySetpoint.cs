/*
 * Device role that sets the relative humidity setpoint; IHumidityGenerator inherits it.
 */
namespace DeviceDriverRoles
{
    public interface ISetRelativeHumiditySetpoint : IDeviceRole
    {
        void SetRelativeHumiditySetpoint(double aRelativeHumidity);
    }    
}
