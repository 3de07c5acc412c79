/*
 * Device role that returns relative humidity as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetRelativeHumidity : IDeviceRole
    {
        double? GetRelativeHumidity();
    }    
}
