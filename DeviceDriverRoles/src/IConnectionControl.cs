/*
 * Opens and closes a connection; unlike most roles here, it is not an IDeviceRole.
 */
namespace DeviceDriverRoles
{
    public interface IConnectionControl
    {
        void Open();
        void Close();
    }
}
