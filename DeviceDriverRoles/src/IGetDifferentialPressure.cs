/*
 * Device role that returns differential pressure as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetDifferentialPressure : IDeviceRole
    {
        double? GetDifferentialPressure();
    }
}
