/*
 * Device role that opens and closes a valve through two calls.
 */
namespace DeviceDriverRoles
{
    public interface IValve : IDeviceRole
    {
        void Open();
        void Close();
    }
}
