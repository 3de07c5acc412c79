/*
 * Device role that returns a flow reading as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetFlow : IDeviceRole
    {
        double? GetFlow();
    }
}
