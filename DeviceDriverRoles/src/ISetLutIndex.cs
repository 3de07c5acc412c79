/*
 * Device role that passes one byte to the device as lutIndex.
 */
namespace DeviceDriverRoles
{
    public interface ISetLutIndex : IDeviceRole
    {
        void SetLutIndex(byte lutIndex);
    }
}
