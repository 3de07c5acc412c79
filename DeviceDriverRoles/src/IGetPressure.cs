/*
 * Device role that returns a pressure reading as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetPressure : IDeviceRole
    {
        double? GetPressure();
    }   
}
