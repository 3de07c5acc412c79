/*
 * Device role that sets flow from a double; IHumidityGenerator inherits it.
 */
namespace DeviceDriverRoles
{
    public interface ISetFlow : IDeviceRole
    {
        void SetFlow(double flow);
    }
}
