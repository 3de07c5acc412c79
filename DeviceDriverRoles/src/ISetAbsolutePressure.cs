/*
 * Device role that sets absolute pressure from a double.
 */
namespace DeviceDriverRoles
{
    public interface ISetAbsolutePressure : IDeviceRole
    {
        void SetAbsolutePressure(double aPressure);
    }   
}
