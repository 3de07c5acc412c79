/*
 * Device role that returns the frost point as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetFrostPoint : IDeviceRole
    {
        double? GetFrostPoint();
    }
}
