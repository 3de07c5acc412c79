/*
 * Device role that sets a pressure value given as a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetPressure : IDeviceRole
    {
        void SetPressure(double aPressure);
    }
}
