/*
 * Device role that reads electrical current as a nullable float.
 */
namespace DeviceDriverRoles
{
    public interface IGetCurrent : IDeviceRole
    {
        float? GetCurrent();
    }
}
