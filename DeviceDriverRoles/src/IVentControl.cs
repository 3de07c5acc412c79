/*
 * Device role that switches venting on and off through two calls.
 */
namespace DeviceDriverRoles
{
    public interface IVentControl : IDeviceRole
    {
        void VentOn();
        void VentOff();
    }
}
