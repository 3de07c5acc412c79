/*
 * Device role that sets differential pressure from a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetDifferentialPressure : IDeviceRole
    {
        void SetDifferentialPressure(double pressure);
    }
}
