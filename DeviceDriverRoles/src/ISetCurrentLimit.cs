/*
 * Device role that sets a current limit given as a float.
 */
namespace DeviceDriverRoles
{
    public interface ISetCurrentLimit : IDeviceRole
    {
        void SetCurrentLimit(float current);
    }
}
