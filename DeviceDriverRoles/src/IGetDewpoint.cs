/*
 * Device role that reports the measured dewpoint as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetDewpoint : IDeviceRole
    {
        double? GetDewpoint();
    }   
}
