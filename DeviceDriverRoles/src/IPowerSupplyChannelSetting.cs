/*
 * Per-channel power supply settings: the channel number, voltage setpoint, minimum and maximum
 * voltage and current limits, and a read-only maximum deviation from the setpoint.
 */
namespace DeviceDriverRoles
{
    public interface IPowerSupplyChannelSetting
    {
        int ChannelNumber { get; set; }
        float VoltageSetPoint { get; set; }
        float VoltageMaxLimit { get; set; }
        float VoltageMinLimit { get; set; }
        float CurrentMaxLimit { get; set; }
        float CurrentMinLimit { get; set; }
        float VoltageMaxDeviationFromSetPoint { get; }
    }
}
