/*
 * Device role that returns absolute pressure as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetAbsolutePressure : IDeviceRole
    {
        double? GetAbsolutePressure();
    }   
}
