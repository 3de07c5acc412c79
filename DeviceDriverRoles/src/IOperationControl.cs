/*
 * Device role that starts and stops the device's operation.
 */
namespace DeviceDriverRoles
{
    public interface IOperationControl : IDeviceRole
    {
        void Start();
        void Stop();
    }
}
