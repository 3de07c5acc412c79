/*
 * Device role that sets a temperature value given as a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetTemperature : IDeviceRole
    {
        void SetTemperature(double aTemperature);
    }
}
