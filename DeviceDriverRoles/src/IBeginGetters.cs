/*
 * Device role that starts an operation with BeginInvoke and stops it with Cancel.
 */
namespace DeviceDriverRoles
{
    public interface IBeginGetters : IDeviceRole
    {
        void BeginInvoke();
        void Cancel();
    }
}
