/*
 * Device role that sets saturation temperature from a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetSaturationTemperature : IDeviceRole
    {
        void SetSaturationTemperature(double aTemperature);
    }
}
