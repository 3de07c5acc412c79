/*
 * Device role that sets an output voltage given as a float.
 */
namespace DeviceDriverRoles
{
    public interface ISetVoltage : IDeviceRole
    {
        void SetVoltage(float voltage);
    }
}
