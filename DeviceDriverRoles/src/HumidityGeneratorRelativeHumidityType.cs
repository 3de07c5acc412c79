/*
 * Two relative humidity kinds; RelativeHumidityAtPc is zero, so it is the default.
 */
namespace DeviceDriverRoles
{
    public enum HumidityGeneratorRelativeHumidityType
    {
        RelativeHumidityAtPc = 0,
        RelativeHumidityAtPcTc = 1
    }
}
