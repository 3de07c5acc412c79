/*
 * Device role that returns resistance as a nullable float.
 */
namespace DeviceDriverRoles
{
    public interface IGetResistance : IDeviceRole
    {
        float? GetResistance();
    }
}
