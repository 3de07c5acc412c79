/*
 * Device role that sets an output current given as a float.
 */
namespace DeviceDriverRoles
{
    public interface ISetCurrent : IDeviceRole
    {
        void SetCurrent(float current);
    }
}
