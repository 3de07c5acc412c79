/*
 * Device role that sets relative humidity from a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetRelativeHumidity : IDeviceRole
    {
        void SetRelativeHumidity(double aRelativeHumidity);
    }   
}
