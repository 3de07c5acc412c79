/*
 * Device role that sets a lamp to one LampColor value.
 */
namespace DeviceDriverRoles
{
    public interface ILamp : IDeviceRole
    {
        void SetColor(LampColor color);
    }
}
