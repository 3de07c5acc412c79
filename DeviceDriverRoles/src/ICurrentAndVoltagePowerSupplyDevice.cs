/*
 * Power supply role that adds a voltage limit, current and voltage measure ranges, and direct
 * current setting to IPowerSupplyDevice.
 */
namespace DeviceDriverRoles
{
    public interface ICurrentAndVoltagePowerSupplyDevice : IPowerSupplyDevice, ISetVoltage, IDeviceRole, ISetCurrentLimit, IGetVoltageAndCurrent, IGetVoltage, IGetCurrent, System.IDisposable, ISetCurrent
    {
        void SetVoltageLimit(float voltage);
        void SetCurrentMeasureRange(float current);
        void SetVoltageMeasureRange(float voltage);
    }
}
