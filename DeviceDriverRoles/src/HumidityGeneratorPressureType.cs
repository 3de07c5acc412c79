/*
 * Pressure kind selector; SaturationPressure is zero, so it is the default.
 */
namespace DeviceDriverRoles
{
    public enum HumidityGeneratorPressureType
    {
        SaturationPressure = 0,
        ChamberPressure = 1
    }
}
